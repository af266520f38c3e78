/*
 * Shows comic chapters panel by panel: each child of this object is a chapter, and each chapter's
 * children are images revealed in turn. DisplayComic localizes all texts, then fades each image to
 * white while easing it down into place; a mouse click during the reveal finishes the chapter at
 * once. Both paths end in GetNextButton, which shows the skip button and advances parentIndex.
 * OnNext then starts the next chapter or, after the last one, sets the target scene and loads
 * LoadingScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using DG.Tweening;

public class AutoComic : MonoBehaviour
{
    public float interval = 1f;
    public float displayTime =1f;
    public int YOffest =15;

    public AnimationCurve curve;

    public Button skipButton;

    public RectTransform background;
    

    private int parentIndex = 0;
    private Transform[] childArray;
    private Image[] imageArray;
    private int currIndex;

    private bool running = false;
    private Transform currParent; 

    private string currScene;

    void Awake()
    {
        CheckResolution();
    }

    void Start()
    {
        AudioController.Instance.BGMPlay(AudioName.BGM_Comic, 1, true);

        currScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        currParent = transform.GetChild(parentIndex);
        // Started by name so that OnClick can stop it with StopCoroutine("DisplayComic"), which
        // only finds coroutines started by name.
        StartCoroutine("DisplayComic", currParent);
        skipButton.onClick.AddListener(OnNext);
    }

    private void OnNext()
    {
        // GetNextButton has already advanced parentIndex, so reaching childCount means the last
        // chapter is done. The ComicOfEnd scene continues to WorldMap, and any other scene
        // continues to Level0.
        if (parentIndex >= transform.childCount)
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0, false, 1);
            if (currScene == "ComicOfEnd")
            {
                MonitorData.Instance.SetLoadScene(SceneName.WorldMap, SceneName.ComicOfEnd);
            }
            else
            {
                MonitorData.Instance.SetLoadScene(SceneName.Level0, SceneName.ComicOfBegin);
            }
            UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
            return;
        }

        //播放下一章
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0, false, 1);
        currParent.gameObject.SetActive(false);
        currParent = transform.GetChild(parentIndex);
        StartCoroutine("DisplayComic", currParent);
    }

    private IEnumerator DisplayComic(Transform parent)
    {
        // Texts are collected before everything is deactivated, because GetComponentsInChildren
        // skips inactive objects by default. Index 0 of trans is this object itself, so the loop
        // below starts at 1.
        Text[] texts = transform.GetComponentsInChildren<Text>();
        Transform[] trans = transform.GetComponentsInChildren<Transform>();
        for (int i = 1; i < trans.Length; i++)
        {
            trans[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < texts.Length; i++)
        {
            string canvasName = texts[i].transform.parent.parent.name;
            string childName = texts[i].transform.parent.name;
            string textName = texts[i].transform.name;
            // The key is scene, canvas, child and text names joined by underscores, with the scene
            // name first.
            LTLocalization.GetText(texts[i], string.Format("{3}_{0}_{1}_{2}", canvasName, childName, textName, currScene), false);
            texts[i].gameObject.SetActive(true);
            yield return null;
        }

        background.SetAsFirstSibling();

        running = true;
        currIndex = 0;
        skipButton.gameObject.SetActive(false);
        parent.gameObject.SetActive(true);
        childArray = new Transform[parent.childCount];
        imageArray = new Image[parent.childCount];

        // Children are stored in reverse, so the last child is revealed first. Example with three
        // children: child 2 goes to slot 0, child 1 to slot 1 and child 0 to slot 2.
        for (int i = childArray.Length - 1; i >= 0; i--)
        {
            int index = childArray.Length - 1 - i;
            childArray[index] = parent.GetChild(i);
            imageArray[index] = childArray[index].GetComponent<Image>();
        }

        for (int i = 0; i < childArray.Length; i++)
        {
            Image image = imageArray[currIndex];
            Transform tr = childArray[currIndex];
            float oriY = tr.localPosition.y;
            imageArray[currIndex].gameObject.SetActive(true);
            // The panel starts YOffest units higher and tweens back to its original local Y along
            // curve.
            tr.Translate(0, YOffest, 0);
            currIndex++;

            cot = DOTween.To(() => image.color, x => image.color = x, Color.white, displayTime);
            trt = tr.DOLocalMoveY(oriY, displayTime).SetEase(curve);


            yield return Wait(displayTime, interval);
        }

        running = false;
        GetNextButton();
    }

    private Tweener cot, trt;
    /// <summary>
    /// Ignores clicks on the skip button. Otherwise it stops the reveal, completes both tweens and
    /// shows every remaining panel fully white; panels not yet reached were never offset, so they
    /// appear in place.
    /// </summary>
    private void OnClick()
    {
        if (EventSystem.current.currentSelectedGameObject == skipButton.gameObject)
        {
            return;
        }

        running = false;

        StopCoroutine("DisplayComic");

        if (cot != null)
        {
            cot.Complete();
        }

        if (trt != null)
        {
            trt.Complete();
        }
        for (int i = 0; i < childArray.Length; i++)
        {
            if (!childArray[i].gameObject.activeInHierarchy)
            {
                childArray[i].gameObject.SetActive(true);
                imageArray[i].color = Color.white;
            }
        }

        GetNextButton();

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0, false, 1);
    }

    private void GetNextButton()
    {
        skipButton.gameObject.SetActive(true);
        parentIndex++;
    }

    
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && running)
        {
            OnClick();
        }
    }


    /// <summary>
    /// Waits displayTime, then sums frame deltas until interval has passed.
    /// </summary>
    private IEnumerator Wait(float displayTime, float interval)
    {
        yield return Yielders.GetWaitForSeconds(displayTime);
        float dealtTime = 0f;
        while (true)
        {
            if (dealtTime < interval)
            {
                dealtTime += Time.deltaTime;
                yield return null;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// 检查屏幕分辨率
    /// </summary>
    private void CheckResolution()
    {
        float width = Screen.width;
        float height = Screen.height;
        float ratio = width / height;

        // Aspect ratios of 1.4 or narrower, such as 1024×768 at 1.33, shrink Canvas/Auto to 0.75;
        // 16:9 at 1.78 is left unchanged.
        if(ratio <= 1.4f)
        {
            Transform normalParent = GameObject.Find("Canvas").transform;
            GameObject auto = normalParent.Find("Auto").gameObject;

            auto.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        }
    }
}
