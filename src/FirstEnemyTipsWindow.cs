/*
 * Shows a stack of clickable tips, one for each enemy's first appearance, as children of a grid
 * layout on this object. A FirstEnemyTips message is registered in Start and removed in OnDestroy.
 * Each message creates a tip instance at the top of the child list and loads its sprite by the
 * received picture name, which is also written to the GameObject's name so clicks and lookups can
 * find it. Update removes the bottom child once deleteTime seconds have built up, and clicking a
 * tip removes it and opens the enemy info window.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FirstEnemyTipsWindow : MonoBehaviour, IMsgReceiver
{
    public GameObject prefab;
    /// <summary>
    /// Number of tips shown before the oldest is dropped; with 3, a fourth tip first removes the
    /// bottom child.
    /// </summary>
    public int maxCount = 3;
    /// <summary>
    /// Seconds that dealta must reach before Update removes one tip.
    /// </summary>
    public float deleteTime = 10;

    /// <summary>
    /// Time since the last removal; only the UnDisplayOne overloads reset it, adding a tip does
    /// not, so tips leave one per deleteTime seconds, oldest first, rather than each living exactly
    /// deleteTime seconds.
    /// </summary>
    private float dealta;
    /// <summary>
    /// Tips shown and tip instances created; removals lower both together, and OnFirstEnemyTips
    /// compares them to decide whether a new instance is needed.
    /// </summary>
    private int currUsedCount;
    private int childCount;

    /// <summary>
    /// Refilled by OnHideUI and OnDisplayUI just before use.
    /// </summary>
    private Image[] images;
    private Text[] texts;
    private Button[] buttons;

    /// <summary>
    /// White with zero alpha, the fade-out target for images and texts.
    /// </summary>
    Color transpar = new Color(1, 1, 1, 0);

    private void Awake()
    {
        CheckResolution();
    }

    void Start()
    {
        ReceiveMessage();
    }

    private void Update()
    {
        // Time only builds up while a tip is shown, so an empty window removes nothing.
        if (currUsedCount != 0)
        {
            dealta += Time.deltaTime;
            if (dealta >= deleteTime)
            {
                // Removes the last child; new tips are inserted first, so the last is the oldest.
                UnDisplayOne();
            }
        }
    }

    private void OnDestroy()
    {
        UnReceiveMessage();
    }

    public void SetActive(bool b)
    {
        this.gameObject.SetActive(b);
    }

    void OnSpClick()
    {
        // The clicked tip is the selected object; its name was set to the picture name when shown
        // and here picks the sprite from the EnemyPicture folder.
        GameObject go = EventSystem.current.currentSelectedGameObject;
        string pictureName = go.name;
        Sprite sprite = Resources.Load<Sprite>("Sprite/EnemyPicture/" + pictureName);
        // Removes this exact tip by name rather than the oldest.
        UnDisplayOne(go.name);
        EnemyInfoWindow.Inistance.SetContent(pictureName, sprite);
    }

    #region FirstEnemyTipsWindow

    //当敌人首次出现时，向此窗口提示信息
    private void OnFirstEnemyTips(params object[] paramList)
    {
        string pictureName = (string)paramList[0];
        // Drops the oldest tip when full; with maxCount 3 and three shown, this runs before the
        // fourth is added.
        if (currUsedCount > maxCount - 1)//如果画面中的提示资料的数量大于最大数量
        {
            UnDisplayOne();//最前面的ui数据就会被隐藏
        }
        if (childCount == currUsedCount)//如果画面中的提示资料使用的数量与子物体数量相同
        {
            GetOneMore();//就需要添加一个
        }
        // GetOneMore inserts the new instance as first sibling, so index 0 is the tip to fill.
        GameObject go = transform.GetChild(0).gameObject;//开始设置内容
        go.name = pictureName;
        Sprite sprite = Resources.Load<Sprite>("Sprite/EnemyTips/" + pictureName);
        go.GetComponent<Image>().sprite = sprite;
        go.SetActive(true);
        currUsedCount++;
    }

    #endregion

    #region 各种方法

    IEnumerator AutoDestroyOne(GameObject go)
    {
        yield return Yielders.GetWaitForSeconds(deleteTime);
        if (go != null)
        {
            UnDisplayOne(go);
        }
    }

    void GetOneMore()
    {
        // Scaled to 0.8 and placed first, so the newest tip leads the grid and the oldest ends
        // last; the click handler reads the selected object, so one listener serves every tip.
        GameObject item = Instantiate(prefab, transform);
        item.transform.localScale = Vector3.one * 0.8f;
        item.transform.SetAsFirstSibling();
        item.GetComponent<Button>().onClick.AddListener(OnSpClick);
        childCount++;
    }

    private void UnDisplayOne(GameObject go = null)
    {
        // With no argument the last child, the oldest tip, is removed; Destroy takes effect at the
        // end of the frame, while the counters change at once.
        if (go == null)
            go = transform.GetChild(transform.childCount - 1).gameObject;
        Destroy(go);
        currUsedCount--;
        childCount--;
        dealta = 0;
    }
    private void UnDisplayOne(string enemyName)
    {
        // Finds a direct child by the name given when the tip was shown.
        GameObject go = transform.Find(enemyName).gameObject;
        Destroy(go);
        currUsedCount--;
        childCount--;
        dealta = 0;
    }

    #region 对显示和隐藏进

    private void OnHideUI(params object[] paramList)
    {
        // Without includeInactive only active components are collected, including those on this
        // object itself.
        images = transform.GetComponentsInChildren<Image>();
        texts = transform.GetComponentsInChildren<Text>();
        buttons = transform.GetComponentsInChildren<Button>();

        // A true first argument hides at once; otherwise everything fades over 0.5 seconds.
        if (paramList.Length > 0)
        {
            bool b = (bool)paramList[0];
            if (b == true)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].enabled = false;
                }
                for (int i = 0; i < images.Length; i++)
                {
                    images[i].color = transpar;
                }
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i].color = transpar;
                }
                // Sets the same end scale the animated path reaches, so showing later scales back
                // from 1.2.
                transform.localScale = Vector3.one * 1.2f;
                gameObject.SetActive(false);
                return;
            }
        }
        float time = 0.5f;
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].enabled = false;
        }
        for (int i = 0; i < images.Length; i++)
        {
            // SetUpdate(true) runs the tween on unscaled time, so it still plays while the game is
            // paused.
            images[i].DOColor(transpar, time).SetUpdate(true);
        }
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].DOColor(transpar, time).SetUpdate(true);
        }
        // The window is deactivated only after the scale tween ends.
        transform.DOScale(1.2f, time).SetUpdate(true).OnComplete(()=> {
            transform.gameObject.SetActive(false);
        });
    }

    private void OnDisplayUI(params object[] paramList)
    {
        float time = 0.5f;

        images = transform.GetComponentsInChildren<Image>(true);
        texts = transform.GetComponentsInChildren<Text>(true);
        buttons = transform.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < images.Length; i++)
        {
            // Kills a running fade so a hide tween cannot keep pulling the color to transparent.
            if (DOTween.IsTweening(images[i]))
            {
                images[i].DOKill(false);
            }
            images[i].DOColor(Color.white, time).SetUpdate(true);
        }
        for (int i = 0; i < texts.Length; i++)
        {
            if (DOTween.IsTweening(texts[i]))
            {
                texts[i].DOKill(false);
            }
            texts[i].DOColor(Color.white, time).SetUpdate(true);
        }
        // Completing the scale tween runs its OnComplete, which may deactivate the window; the
        // later SetActive(true) undoes that.
        if (DOTween.IsTweening(transform))
        {
            transform.DOComplete(false);
        }
        // Buttons come back only when scaling to 1 finishes, so tips cannot be clicked
        // mid-animation.
        transform.DOScale(1, time).SetUpdate(true).OnComplete(()=> 
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].enabled = true;
            }
        });
        // The object is activated after the tweens are set up. GetComponentsInChildren is called
        // with includeInactive, so components are collected even while the window is inactive.
        transform.gameObject.SetActive(true);
    }
    #endregion

    #region 图片调适以适合不同分辨率

    //图片调适以适合不同分辨率
    private void CheckResolution()
    {
        int width = Screen.width;
        int height = Screen.height;
        // The cast avoids integer division; 2340x1080 gives 2.17 and takes this branch, while
        // 1920x1080 gives 1.78 and does not.
        if((float)width/height >= 1.8f)
        {
            GridLayoutGroup gridLayout = transform.GetComponent<GridLayoutGroup>();
            Vector2 newCell = gridLayout.cellSize;
            // Cells shrink to 75%, vertical spacing halves, and the grid moves 50 right and 13
            // down.
            newCell.x *= 0.75f;
            newCell.y *= 0.75f;
            gridLayout.cellSize = newCell;

            Vector2 newSpacing = gridLayout.spacing;
            newSpacing.y *= 0.5f;
            gridLayout.spacing = newSpacing;

            RectTransform rect = transform.GetComponent<RectTransform>();
            Vector3 newPos = rect.localPosition;
            newPos.x += 50;
            newPos.y -= 13;
            rect.localPosition = newPos;
        }
    }
    #endregion

    #endregion

    #region 消息广播器

    void ReceiveMessage()
    {
        // The message's first parameter must be the picture name string.
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.FirstEnemyTips, new QMsgDispatcher.VoidDelegate.WithParams(OnFirstEnemyTips));
    }

    void UnReceiveMessage()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.FirstEnemyTips);
    }

    #endregion
}
