/*
 * Snaps a ScrollRect to evenly spaced pages. Update rebuilds the page positions from the content's
 * active children. Once paging has begun, it eases the normalized scroll position toward the
 * target page each frame and fires OnChangeFinish on arrival. SetPage jumps to a page by index. A
 * drag longer than dragLimit moves one page in its direction and fires OnPageChanged with a sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollPage : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public bool IsHorizontal = true;    // true=横向滚动 , false=纵向滚动
    private ScrollRect rect;            //滚动组件
    public int currentPageIndex = 0;    // 当前页码

    private float targetValue;          //目标值
    private List<float> pages = new List<float>();  //页数集合

    public float smooting = 4f;         //速度
    public float dragLimit = 60f;       //锁定页面的拖动值，超过这个值才进行反向锁定 （ 抽奖请设置为 0）

    private bool isDrag = false;        //锁定拖动
    /// <summary>
    /// Set by the first SetPage or drag; until then Update does not move the scroll position.
    /// </summary>
    private bool begin;
    /// <summary>
    /// True from a page change until the position comes within 0.01 of the target.
    /// </summary>
    private bool inChanging = false;

    /// <summary>
    /// Seconds after Start during which Update does nothing.
    /// </summary>
    private float delay = 0.1f;         //延迟锁定
    private Vector3 DragStartPoint;     //拖动开始的位置

    private AudioName ErrorAudioName = AudioName.UI_Game_ShopItemCantUse;
    private AudioName DragAudioName = AudioName.BuildLearnWindow_Display0;

    public Action<int/*allpageCount*/, int/*newIndex*/> OnPageChanged;       //换页事件
    public Action<int/*allpageCount*/, int/*currentIndex*/> OnChangeFinish;          //换页事件完成

    private float startime;

    void Start()
    {
        rect = transform.GetComponent<ScrollRect>();

        startime = Time.time;

        if (!IsHorizontal)
        {
            currentPageIndex = rect.content.childCount;//垂直抽奖，竖直从下往上看，默认索引是最后
        }
    }

    void Update()
    {
        //强制延迟
        if (Time.time < startime + delay) return;
        //更新页数
        UpdatePages();

        // 如果页面发生变化进行平滑过渡
        if (begin && !isDrag && pages.Count > 0)
        {
            if (IsHorizontal)
            {
                // Each frame moves by deltaTime*smooting of the remaining distance. At 60 fps with
                // 4 that is about 6.7%, so the motion slows as it nears the target.
                rect.horizontalNormalizedPosition = Mathf.Lerp(rect.horizontalNormalizedPosition, targetValue, Time.deltaTime * smooting);
            }
            else
            {
                rect.verticalNormalizedPosition = Mathf.Lerp(rect.verticalNormalizedPosition, targetValue, Time.deltaTime * smooting);
            }

            if (inChanging)
            {
                if (IsHorizontal)
                {
                    // The finish event fires once, when the position first comes within 0.01 of
                    // the target.
                    if (Math.Abs(rect.horizontalNormalizedPosition - targetValue) < 0.01f)
                    {
                        inChanging = false;
                        if (OnChangeFinish != null)
                        {
                            OnChangeFinish(pages.Count, currentPageIndex);
                        }
                    }
                }
                else
                {
                    if (Math.Abs(rect.verticalNormalizedPosition - targetValue) < 0.01f)
                    {
                        inChanging = false;
                        if (OnChangeFinish != null)
                        {
                            OnChangeFinish(pages.Count, currentPageIndex);
                        }
                    }
                }
            }


        }

    }

    //设置页码
    public void SetPage(int x)
    {
        if (!begin)//若第一次滑动，直接换页 不执行平滑过渡
        {
            begin = true;
        }

        // x must lie between 0 and the active page count minus one, since pages is indexed
        // directly.
        currentPageIndex = x;
        targetValue = pages[x];
        inChanging = true;
        if (OnPageChanged != null)
        {
            OnPageChanged(pages.Count, currentPageIndex);
        }

    }

    //开始拖动
    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        DragStartPoint = Input.mousePosition;
        if (!begin)//若第一次滑动，直接换页 不执行平滑过渡
        {
            begin = true;
        }
    }
    //拖动结束
    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        //过滤页面锁定
        var dragEndPoint = Input.mousePosition;
        // Distance in screen pixels between the mouse at drag start and drag end. Shorter drags
        // keep the old target, and Update eases back to it.
        float dragDistance = Vector3.Distance(DragStartPoint, dragEndPoint);
        if (dragDistance < dragLimit)
        {
            return;
        }
        //获取当前拖动方向
        bool reachNextPage;
        if (IsHorizontal)
        {
            // Moving the pointer left, or down when vertical, goes to the next page.
            reachNextPage = (dragEndPoint.x - DragStartPoint.x < 0);
        }
        else
        {
            reachNextPage = (dragEndPoint.y - DragStartPoint.y < 0);
        }
        if (reachNextPage)
        {
            if (currentPageIndex < (pages.Count - 1))
            {
                currentPageIndex++;
                targetValue = pages[currentPageIndex];
                // Sounds play only for real drags; UpdatePages calls this with null eventData.
                if (eventData != null) AudioController.Instance.SoundPlay(DragAudioName, transform, volume: 0.5f);
                if (OnPageChanged != null) OnPageChanged(pages.Count, currentPageIndex);
                inChanging = true;
            }
            else
            {
                // Dragging past the first or last page only plays the error sound.
                if (eventData != null)
                    AudioController.Instance.SoundPlay(ErrorAudioName, transform);
            }
        }
        else
        {
            if (currentPageIndex > 0)
            {
                currentPageIndex--;
                targetValue = pages[currentPageIndex];
                if (eventData != null) AudioController.Instance.SoundPlay(DragAudioName, transform, volume: 0.5f);
                if (OnPageChanged != null) OnPageChanged(pages.Count, currentPageIndex);
                inChanging = true;
            }
            else
            {
                if (eventData != null)
                    AudioController.Instance.SoundPlay(ErrorAudioName, transform);
            }
        }
    }

    // 更新页数
    void UpdatePages()
    {
        // Only active children count. With 3 the positions are 0, 0.5 and 1; with one it is just
        // 0.
        int cnt = rect.content.childCount;
        int icnt = 0;
        for (int i = 0; i < cnt; i++)
        {
            if (rect.content.GetChild(i).gameObject.activeSelf)
            {
                icnt++;
            }
        }
        cnt = icnt;
        if (pages.Count != cnt)
        {
            // With no active children the old positions are kept.
            if (cnt != 0)
            {
                pages.Clear();
                for (int i = 0; i < cnt; i++)
                {
                    float r = 0;
                    if (cnt != 1)
                    {
                        r = (float)i / ((float)cnt - 1);
                    }
                    pages.Add(r);
                }
            }
            // When the page count changes, the end-drag step runs again silently. It recomputes
            // the target from the current mouse position and the last drag start, and moves a page
            // only if they are at least dragLimit apart.
            OnEndDrag(null);
        }
    }
}
