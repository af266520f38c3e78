/*
 * Drives a cloud save panel: the player picks upload, download or delete, then confirms with the
 * accept button. Accept sends the request through SDKInterface, tagged with this component's
 * instance ID. Results come back as global messages, which are registered only while the object is
 * enabled, and each handler drops messages that carry another instance ID. Upload and download
 * results are tracked per file in savedFileResultsDic; once all five files have answered, CheckDic
 * shows success or failure, writes downloaded files only if every file succeeded, and then reloads
 * data and the scene. While a request is pending, the freeze flag and disabled buttons block all
 * input, including closing.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class CloudOperationPanel : MonoBehaviour, IMsgReceiver
{
    /// <summary>
    /// Which action the accept button will run; Null means nothing is chosen yet, and accept then
    /// shows a hint instead of sending.
    /// </summary>
    enum CloudType
    {
        Null,
        Up,
        Down,
        Delete,
    }
    /// <summary>
    /// Set once Init has wired the listeners, so reopening the panel does not add them a second
    /// time.
    /// </summary>
    private bool inited = false;
    /// <summary>
    /// True from Open until a close starts; the click handlers and Escape ignore input while it is
    /// false.
    /// </summary>
    private bool opening = false;
    /// <summary>
    /// True between FreezeStart and FreezeOver, while a cloud request is outstanding; CheckDic also
    /// ignores results unless it is set.
    /// </summary>
    private bool freeze = false;
    [Range(0,2)]
    public float curveDuration = 0.25f;
    public GameObject window;
    public AnimationCurve curve;
    public Button closeBtn;
    public Button UpBtn;
    public Button DownBtn;
    public Button DeleteBtn;
    public Button AcceptBtn;
    public Text UpText;
    public Text DownText;
    public Text DeleteText;
    public Text AcceptText;
    public GameObject TipsGo;
    public CanvasGroup TipsCg;
    public Text TipsText;
    public GameObject selectUp;
    public GameObject selectDown;
    /// <summary>
    /// Invoked after the close slide has finished, just before the object is deactivated.
    /// </summary>
    private System.Action OnWindowClose;
    /// <summary>
    /// The tip fade sequence, kept so that a new tip can stop the previous one.
    /// </summary>
    private Sequence seq;
    /// <summary>
    /// One entry per cloud file, keyed by the file name that result messages carry back; a name
    /// that is not a key here makes the indexer throw KeyNotFoundException.
    /// </summary>
    private Dictionary<string, retData> savedFileResultsDic = new Dictionary<string, retData>();
    /// <summary>
    /// Downloaded file text by file name, held in memory until the whole download batch has been
    /// judged.
    /// </summary>
    private Dictionary<string, string> downloadedContentsDic = new Dictionary<string, string>();
    private CloudType currType = CloudType.Null;
    /// <summary>
    /// Chooses the upload or download wording and whether CheckDic writes files; delete leaves it
    /// unchanged because delete results do not go through CheckDic.
    /// </summary>
    private bool isUpload = true;
    /// <summary>
    /// These five keys must match the file names the SDK reports, since CheckDic waits for every
    /// key to be answered before it judges the batch.
    /// </summary>
    void InitDic()
    {
        savedFileResultsDic.Add("SaveData.xml", new retData() { hasRecieved = false, result = false });
        savedFileResultsDic.Add("LevelData.xml", new retData() { hasRecieved = false, result = false });
        savedFileResultsDic.Add("MonitorData.xml", new retData() { hasRecieved = false, result = false });
        savedFileResultsDic.Add("MonitorData2.xml", new retData() { hasRecieved = false, result = false });
        savedFileResultsDic.Add("SettingData.xml", new retData() { hasRecieved = false, result = false });
    }
    /// <summary>
    /// Clears the per-file flags and any held downloads so one request's results cannot carry into
    /// the next.
    /// </summary>
    void ResetDic()
    {
        foreach (var item in savedFileResultsDic.Values)
        {
            item.hasRecieved = false;
            item.result = false;
        }
        downloadedContentsDic.Clear();
    }
    /// <summary>
    /// Judges a batch only while frozen and only once every file has answered. Example: if four
    /// files report success and the fifth fails, nothing is written and the failure tip is shown.
    /// </summary>
    void CheckDic()
    {
        if (!freeze) return;
        foreach (var item in savedFileResultsDic.Values)
        {
            if (!item.hasRecieved) return;
        }

        bool result = true;

        foreach (var item in savedFileResultsDic.Values)
        {
            if (!item.result) { result = false; break; }
        }

        if (result)
        {
            if (isUpload)
            {
                DisplayTips(LTLocalization.GetText("Cloud_UploadSuccess"));
            }
            else
            {
                // Files are written only here, after every file succeeded, each to
                // XmlOperation.dataOutXmlPath plus its file name, so a partly failed download
                // leaves the local files as they were.
                foreach (var item in downloadedContentsDic)
                {
                    File.WriteAllText(XmlOperation.dataOutXmlPath + item.Key, item.Value);
                }
                DisplayTips(LTLocalization.GetText("Cloud_DownloadSuccess"));
            }

            // Reloading starts only after success; the coroutine waits one second so the success
            // tip can be seen before the scene changes.
            StartCoroutine(YieldReLoadXML());
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
            FreezeOver();
        }
        else
        {
            if (isUpload)
            {
                DisplayTips(LTLocalization.GetText("Cloud_UploadFailed"));
            }
            else
            {
                DisplayTips(LTLocalization.GetText("Cloud_DownloadFailed"));
            }

            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
            FreezeOver();
        }

    }

    /// <summary>
    /// Runs once, from the first Open: localizes the labels, wires the buttons, hides the tip and
    /// fills the file table.
    /// </summary>
    void Init()
    {
        LTLocalization.GetText(UpText, "Cloud_Upload");
        LTLocalization.GetText(DownText, "Cloud_Download");
        LTLocalization.GetText(DeleteText, "Cloud_Delete");
        LTLocalization.GetText(AcceptText, "Common_OK");
        closeBtn.onClick.AddListener(OnCloseClick);
        UpBtn.onClick.AddListener(OnUploadClick);
        DownBtn.onClick.AddListener(OnDownloadClick);
        DeleteBtn.onClick.AddListener(OnDeleteClick);
        AcceptBtn.onClick.AddListener(OnAcceptClick);
        TipsCg.alpha = 0;

        InitDic();
    }

    /// <summary>
    /// Shows the panel with nothing selected and the tip hidden, slides the window to local y 0 and
    /// unfreezes input.
    /// </summary>
    public void Open()
    {
        if (!inited)
        {
            Init();
            inited = true;
        }

        TipsCg.alpha = 0;
        currType = CloudType.Null;
        SetSelected();

        // Moves the panel to the end of its siblings so it draws above the other UI under the same
        // parent.
        transform.SetAsLastSibling();
        window.transform.DOLocalMoveY(0, curveDuration).SetEase(curve);
        gameObject.SetActive(true);
        opening = true;
        freeze = false;
        // Switches the shop's effect off while this panel is shown, but only when a shop is
        // active.
        if (Shop.instance != null && Shop.instance.gameObject.activeInHierarchy)
        {
            Shop.instance.SetEffect(false);
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    public void SetCloseAction(System.Action ac)
    {
        OnWindowClose = ac;
    }

    /// <summary>
    /// Highlights the upload or download button passed in; any other transform, including the
    /// delete button or null, hides both highlights.
    /// </summary>
    void SetSelected(Transform parent = null)
    {
        if (parent == UpBtn.transform)
        {
            selectDown.SetActive(false);
            selectUp.SetActive(true);
        }
        else if (parent == DownBtn.transform)
        {
            selectDown.SetActive(true);
            selectUp.SetActive(false);
        }
        else
        {
            selectDown.SetActive(false);
            selectUp.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces any running tip with the new text and sizes the tip box to fit it.
    /// </summary>
    void DisplayTips(string content)
    {
        if (seq == null)
        {
            seq = DOTween.Sequence();
        }

        if (seq.IsPlaying())
        {
            seq.Kill();
        }

        TipsCg.alpha = 0;

        LTLocalization.SetText(TipsText, content);
        float width = TipsText.preferredWidth;
        RectTransform rect = TipsGo.GetComponent<RectTransform>();
        // Adds 150 units of padding to the text's preferred width; for example, text 300 wide
        // gives a box 450 wide.
        width += 150;
        var vec = rect.sizeDelta;
        vec.x = width;
        rect.sizeDelta = vec;


        seq = DOTween.Sequence();
        // Fades in over UIChangeDuration, holds for one second, then fades out over the same
        // duration.
        seq.Append(TipsCg.DOFade(1, MonitorData.Instance.UIChangeDuration)).AppendInterval(1).Append(TipsCg.DOFade(0, MonitorData.Instance.UIChangeDuration));
    }

    void OnAcceptClick()
    {
        if (!opening || freeze)
        {
            return;
        }

        if (currType == CloudType.Null)
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
            DisplayTips(LTLocalization.GetText("Cloud_Tips1"));
            return;
        }

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);

        switch (currType)
        {
            case CloudType.Up:                
                isUpload = true;
                // The instance ID travels with the request so that only this panel acts on the
                // matching Finish message.
                SDKInterface.Instance().UploadData(GetInstanceID());
                break;
            case CloudType.Down:
                isUpload = false;
                SDKInterface.Instance().DownloadData(GetInstanceID());
                break;
            case CloudType.Delete:
                SDKInterface.Instance().DeleteData(GetInstanceID());
                break;
        }
        // Freezing blocks every button until a result handler calls FreezeOver, and ResetDic
        // clears the previous batch's results.
        FreezeStart();
        ResetDic();
    }

    /// <summary>
    /// Only records the choice and shows a hint; the delete request is sent when accept is pressed.
    /// </summary>
    void OnDeleteClick()
    {
        if (!opening || freeze)
        {
            return;
        }
        currType = CloudType.Delete;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0f, true);
        SetSelected(DeleteBtn.transform);
        DisplayTips(LTLocalization.GetText("Cloud_Tips2"));
    }

    /// <summary>
    /// Waits one second, reloads the setting data and then the rest of the XML, waits one frame,
    /// and loads LoadingScene with the world map set as the target.
    /// </summary>
    IEnumerator YieldReLoadXML()
    {
        yield return Yielders.GetWaitForSeconds(1);
        XmlOperation.FirstLoadSettingData();
        XmlOperation.StartLoad();
        yield return null;

        MonitorData.Instance.SetLoadScene(SceneName.WorldMap, SceneName.WorldMap);
        AudioController.Instance.ResetBGM();
        SceneManager.LoadScene("LoadingScene");
    }
    void OnDownloadClick()
    {
        if (!opening || freeze)
        {
            return;
        }
        currType = CloudType.Down;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0f, true);
        SetSelected(DownBtn.transform);
        DisplayTips(LTLocalization.GetText("Cloud_Tips2"));
    }

    void OnUploadClick()
    {
        if (!opening || freeze)
        {
            return;
        }

        currType = CloudType.Up;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0f, true);
        SetSelected(UpBtn.transform);
        DisplayTips(LTLocalization.GetText("Cloud_Tips2"));
    }

    /// <summary>
    /// Slides the window up to local y 1300, then runs the close action and deactivates the object;
    /// opening is cleared at once so clicks during the slide are ignored.
    /// </summary>
    void OnCloseClick()
    {
        if (!opening || freeze)
        {
            return;
        }

        opening = false;
        window.transform.DOLocalMoveY(1300, curveDuration).SetEase(curve).OnComplete(() =>
        {
            if (OnWindowClose != null)
            {
                OnWindowClose();
            }
            gameObject.SetActive(false);
        });
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
    }

    /// <summary>
    /// Handles the delete result message: index 0 is the requesting instance ID, and index 1 is a
    /// string parsed with bool.Parse, so it must read true or false.
    /// </summary>
    void OnDeleteFinish(params object[] paramList)
    {
        int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;

        string retStr = (string)paramList[1];
        bool isSuccess = bool.Parse(retStr);

        if (isSuccess)
        {
            DisplayTips(LTLocalization.GetText("Cloud_DeleteSuccess"));
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        }
        else
        {
            DisplayTips(LTLocalization.GetText("Cloud_DeleteFailed"));
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
        }

        FreezeOver();
    }

    /// <summary>
    /// Handles one file's download result; the batch is only judged once CheckDic sees that all
    /// five files have answered.
    /// </summary>
    void OnDownLoadDataFinfish(params object[] paramList)
    {
        int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;
        string retStr = (string)paramList[1];

        Debug.LogFormat("下载文档回调文本：{0}",retStr);
        // Payload format: success flag, file name and, on download success, the file contents,
        // separated by eight '$'. RemoveEmptyEntries drops empty contents, so an empty downloaded
        // file leaves fewer than three parts and is read as empty text.
        string[] retContents = retStr.Split(new string[] { "$$$$$$$$" }, System.StringSplitOptions.RemoveEmptyEntries);

        bool isSuccess = bool.Parse(retContents[0]);
        string funcName = retContents[1];
        savedFileResultsDic[funcName].hasRecieved = true;
        savedFileResultsDic[funcName].result = isSuccess;

        if (isSuccess)
        {
            string str = retContents.Length > 2 ? retContents[2] : string.Empty;

            // Kept until the whole batch is known to have succeeded; CheckDic writes the files then.
            downloadedContentsDic[funcName] = str;
        }

        CheckDic();
    }

    /// <summary>
    /// Handles one file's upload result in the same way as a download, but keeps no content.
    /// </summary>
    void OnUploadDataFinfish(params object[] paramList)
    {
        int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;
        string retStr = (string)paramList[1];

        Debug.LogFormat("上传文档回调文本：{0}", retStr);
        string[] retContents = retStr.Split(new string[] { "$$$$$$$$" }, System.StringSplitOptions.RemoveEmptyEntries);

        bool isSuccess = bool.Parse(retContents[0]);
        string funcName = retContents[1];
        savedFileResultsDic[funcName].hasRecieved = true;
        savedFileResultsDic[funcName].result = isSuccess;

        CheckDic();
    }

    /// <summary>
    /// Disables every button, including close, so the panel cannot be closed or deactivated while a
    /// result is pending.
    /// </summary>
    void FreezeStart()
    {
        freeze = true;
        DeleteBtn.interactable = false;
        UpBtn.interactable = false;
        DownBtn.interactable = false;
        AcceptBtn.interactable = false;
        closeBtn.interactable = false;
    }

    void FreezeOver()
    {
        freeze = false;
        DeleteBtn.interactable = true;
        UpBtn.interactable = true;
        DownBtn.interactable = true;
        AcceptBtn.interactable = true;
        closeBtn.interactable = true;
    }

    /// <summary>
    /// Escape closes the panel only when it is open and not waiting on a request.
    /// </summary>
    private void Update()
    {
        if (opening && !freeze && Input.GetKeyDown(KeyCode.Escape))
        {
            OnCloseClick();
        }
    }

    /// <summary>
    /// Message handlers exist only while the object is enabled, so results sent while the panel is
    /// inactive are not received; freezing keeps the panel active during a request.
    /// </summary>
    void OnEnable()
    {
        RegisterMsg();
    }

    void OnDisable()
    {
        UnRegisterMsg();
    }

    /// <summary>
    /// Per-file result state: whether that file's message has arrived and whether it reported
    /// success.
    /// </summary>
    class retData
    {
        public bool hasRecieved;
        public bool result;
        
    }

    void RegisterMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.UploadDataFinish, OnUploadDataFinfish);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.DownloadDataFinish, OnDownLoadDataFinfish);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.DeleteDataFinish, OnDeleteFinish);
    }

    void UnRegisterMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.UploadDataFinish);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.DownloadDataFinish);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.DeleteDataFinish);
    }

}
