/*
 * Drives the build bar in the lower left. Init fills the icon slots from saved selection data,
 * records trap items in collections the caller passes in, registers message handlers and then runs
 * a callback. A tips panel shows a build's title, attack and rate or charge level, and a
 * description, sized to its text and faded through a CanvasGroup. It opens from a
 * DisplayBuildIconInfo message while the pointer is held, or from the tower selection for a fixed
 * time, and each opening broadcasts this instance's ID so other panels fade out. Awake stores the
 * static instance and scales the bar for the screen aspect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIBuildWindow : MonoBehaviour, IPointerDownHandler, IMsgSender, IMsgReceiver
{
    /// <summary>
    /// Set in Awake; with several windows, the last one to wake is kept.
    /// </summary>
    public static GameUIBuildWindow instance;

    public Transform LeftBottom;
    public Transform ItemParent;

    /// <summary>
    /// Combined with the argument of SetActive, so false keeps the bar hidden whatever is asked.
    /// </summary>
    public bool isDisplay = true;

    public RectTransform TipsRect;//整体内容
    public Text TipsTitleText;//子窗口显示的信息
    public Text TipsText;//子窗口显示的信息

    public CanvasGroup TipsCG;//用来对显示和隐藏进行动画效果

    public Image ATKImage;
    public Image SPImage;
    public Text ATKText;
    public Text SPText;
    public Text ChargeInfoText;//子窗口显示的信息

    public Material greyMat;

    /// <summary>
    /// Child 0 of ItemParent, handed to every BuildIcon as its selection highlight.
    /// </summary>
    protected GameObject SelectEffectGo;

    protected ObjectRange objRange;//游戏场景中有显示建造范围的
    protected Transform SamTr;

    #region 各种方法

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    protected void Awake()
    {
        instance = this;
        CheckResolution();
    }

    public void Init(Dictionary<ItemName, int> dict, List<ItemName> list, Combat samCombat, PlayerControl samScr, BuildManager bm, System.Action ac)
    {
        SamTr = samScr.transform;
        GetBuildIconGoList(dict, list, samCombat, samScr, bm);
        // Messages are registered here rather than in Awake, so handlers run only after the icons
        // are set up; OnDestroy unregisters either way.
        ReceiveMsg();
        if (ac != null)
            ac();
    }

    protected void OnDestroy()
    {
        UnReceiveMsg();
    }

    public void SetActive(bool b)
    {
        LeftBottom.gameObject.SetActive(b&&isDisplay);
    }

    protected virtual void GetBuildIconGoList(Dictionary<ItemName, int> dict, List<ItemName> list, Combat samCombat, PlayerControl samScr, BuildManager bm)
    {
        // Keys are not read; slots follow the order in which the dictionary yields its values.
        Dictionary<ItemName, string> buildDic = XmlOperation.LoadSeletionBuildInfo();//从磁盘加载选中的Build的信息

        int idx = 1;
        // Slot 0 is the highlight, so icons start at index 1 and the nth value fills child n;
        // ItemParent needs a child for every value, or GetChild throws.
        SelectEffectGo = ItemParent.GetChild(0).gameObject;
        foreach (var iTem in buildDic.Values)
        {
            // A value of "Null" marks an empty slot, whose child is hidden.
            if (iTem != "Null")
            {
                LabType type = BuildManager.Instance.GetBuildTypeWithName(iTem);
                // Enum.Parse throws if the name is not an ItemName member.
                ItemName itemName = (ItemName)System.Enum.Parse(typeof(ItemName), iTem);
                if (type == LabType.TrapItem)//如果是捕兽夹,记录
                {
                    // Trap items are recorded with a count of 0; Dictionary.Add throws if the same
                    // trap appears twice.
                    dict.Add(itemName, 0);
                    list.Add(itemName);
                }
                Transform child = ItemParent.GetChild(idx);
                BuildIcon buildIcon = child.GetComponent<BuildIcon>();
                buildIcon.Init(iTem, itemName, type, greyMat, samCombat, samScr, bm, SelectEffectGo.transform);//初始化模块
            }
            else
            {
                Transform child = ItemParent.GetChild(idx);
                child.gameObject.SetActive(false);
            }
            idx++;
        }
    }

    protected void OnBuldIconClick(params object[] paramList)
    {
        // The first message parameter is the build name; tips from an icon press always show level
        // 1 data.
        theHoldName = (string)paramList[0];

        SetItemTipsContent(1);
        // Both the hold release and the plain release hide the tips; ItemOnHoldUp removes both
        // handlers, so each press adds and removes them once.
        InputManager.Instance.AddSpecialAction(InputType.Fire1HoldUp, ItemOnHoldUp);
        InputManager.Instance.AddSpecialAction(InputType.Fire1Up, ItemOnHoldUp);
    }

    /// <summary>
    /// Build name read by SetItemTipsContent; both entry points set it before calling.
    /// </summary>
    string theHoldName = string.Empty;
    public void GetTipsContentFormTowerSeletion(string targetName, float duration, int lv, float atk)
    {
        theHoldName = targetName;
        SetItemTipsContent(lv, atk);
        // The tips fade out duration seconds later, whatever the input does.
        StartCoroutine(DisplayDuration(duration));
    }

    protected IEnumerator DisplayDuration(float duration)
    {
        yield return Yielders.GetWaitForSeconds(duration);
        SetFadeAnimation(0);
    }

    protected void ItemOnHoldUp(PointerEventData eventData)//抬起时隐藏子窗口
    {
        SetFadeAnimation(0);
        InputManager.Instance.RemoveSpecialAction(InputType.Fire1HoldUp, ItemOnHoldUp);
        InputManager.Instance.RemoveSpecialAction(InputType.Fire1Up, ItemOnHoldUp);
    }

    protected void SetItemTipsContent(int lv, float atkValue = 0)//Build的描述
    {
        // Throws if theHoldName is not an ItemName member.
        ItemName iname = (ItemName)System.Enum.Parse(typeof(ItemName), theHoldName);
        LTLocalization.GetText(TipsTitleText, "Build_" + theHoldName, false);

        BuildLvDataHolder dataholder = JsonOperation.ReadBuildLvData();
        BuildLvConfig config = dataholder.GetData(iname);

        LabType type = config.Type;
        if (type == LabType.TowerItem)//如果是炮台
        {
            string Attack = string.Empty;
            string rate = string.Empty;
            // Levels other than 1 to 3 leave both strings empty.
            switch (lv)
            {
                case 1:
                    Attack = config.Attack1.ToString();
                    rate = (config.Rate1).ToString();
                    break;
                case 2:
                    Attack = config.Attack2.ToString();
                    rate = (config.Rate2).ToString();
                    break;
                case 3:
                    Attack = config.Attack3.ToString();
                    rate = (config.Rate3).ToString();
                    break;
            }
            ATKText.gameObject.SetActive(true);
            SPText.gameObject.SetActive(true);
            ATKImage.gameObject.SetActive(true);
            SPImage.gameObject.SetActive(true);
            // atkValue 0 means the configured attack is shown; any other value is truncated, so
            // 37.8 shows as 37.
            LTLocalization.SetText(ATKText, atkValue == 0 ? Attack : ((int)atkValue).ToString());
            LTLocalization.SetText(SPText, rate);//小图标写死即可
            ChargeInfoText.gameObject.SetActive(false);
        }
        else//如果是捕兽夹
        {
            // Every type other than TowerItem takes this path, not only traps, and shows the
            // charge grade text instead of attack and rate.
            ATKText.gameObject.SetActive(false);
            SPText.gameObject.SetActive(false);
            ATKImage.gameObject.SetActive(false);
            SPImage.gameObject.SetActive(false);
            ChargeInfoText.gameObject.SetActive(true);//显示充能信息
            LTLocalization.GetText(ChargeInfoText, "Common_TrapChargeLv" + config.ChargeGrade, false);
        }
        string descr = dataholder.GetDescr(iname, lv);

        float height = 0;
        if (descr != string.Empty)
        {
            LTLocalization.SetText(TipsText, descr);
            // Panel height is the text heights plus 50 of padding: a title of 30 and a description
            // of 60 give 140. preferredHeight reflects the text just set.
            height = TipsTitleText.preferredHeight + TipsText.preferredHeight + 50;
        }
        else
        {
            LTLocalization.SetText(TipsText, string.Empty);
            height = TipsTitleText.preferredHeight + 50;
        }
        Vector2 newSize = TipsRect.sizeDelta;//先计算背景长度应该有多长
        newSize.y = height;
        TipsRect.sizeDelta = newSize;

        SetFadeAnimation(1);//进行动画

        // Receiving panels compare this ID with their own, so this panel ignores its own broadcast
        // while others fade out.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.InfoTipsOpend, GetInstanceID());//通知其他提示窗口已打开
    }

    private void OnOtherTipsOpened(params object[] paramList)
    {
        int id = (int)paramList[0];
        if (id != GetInstanceID())
        {
            // Fades only when visible, so a hidden panel starts no tween.
            if (TipsCG.alpha != 0)
            {
                SetFadeAnimation(0);
            }
        }
    }

    protected void SetFadeAnimation(float targetValue)
    {
        // Does nothing when the panel is already at the target alpha.
        if (TipsCG.alpha == targetValue)
            return;
        if (DOTween.IsTweening(TipsCG))
            DOTween.Complete(TipsCG);
        // Runs on unscaled time, so it plays while the game is paused.
        TipsCG.DOFade(targetValue, MonitorData.Instance.UIChangeDuration).SetUpdate(true);
    }

    //获取名字返回类型
    public LabType GetBuildTypeWithName(string buildName)
    {
        // Any name not listed, including a misspelled one, falls through to EnergyItem.
        switch (buildName)
        {
            case "AlphaLaserGun":
            case "FreezeLaser":
            case "GhostRadar":
            case "HeavyLaser":
            case "Highshot":
            case "SuperLaserGun":
            case "SuperMotorfan":
            case "VirusShooter":
            case "ShockNovaMachine":
            case "FrostCreater":
                return LabType.TowerItem;

            case "Caltrops":
            case "CorpseFlower":
            case "FireHot":
            case "Jack":
            case "Perfume":
            case "Portal":
            case "ScarecrowI":
            case "Teddy":
                return LabType.TrapItem;

            default:
                return LabType.EnergyItem;
        }
    }

    protected void AllowedClick()
    {
        // Broadcasts AllowedClick with 0 as its only parameter.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.AllowedClick, 0);
    }

    #endregion

    #region 消息广播器

    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.ClearBuildSelect, OnBuildOver);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BuildBoken, OnBuildOver);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.DisplayBuildIconInfo, OnBuldIconClick);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.InfoTipsOpend, OnOtherTipsOpened);
    }

    private void OnBuildOver(params object[] paramList)//建造完成或者取消时隐藏
    {
        // Serves both ClearBuildSelect and BuildBoken, hiding the shared highlight when either
        // arrives.
        if (SelectEffectGo.activeInHierarchy)
        {
            SelectEffectGo.SetActive(false);
        }
    }

    protected void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.ClearBuildSelect);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BuildBoken);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.DisplayBuildIconInfo);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.InfoTipsOpend);
    }

    #endregion

    #region 图片调适以适合不同分辨率

    /// <summary>
    /// 图片调适以适合不同分辨率
    /// </summary>
    protected void CheckResolution()
    {
        float width = Screen.width;
        float height = Screen.height;
        float aspect = width / height;
        Vector3 scale;
        // Bands by aspect: 4:3 (1.33) gives 0.62, 16:9 (1.78) gives 0.82, 2:1 gives 0.93, and
        // anything wider keeps the scale set in the scene.
        if (aspect <= 1.4f)
        {
            scale = new Vector3(0.62f, 0.62f, 1f);
            LeftBottom.localScale = scale;
        }
        else if (aspect <= 1.78f)
        {
            scale = new Vector3(0.82f, 0.82f, 1f);
            LeftBottom.localScale = scale;
        }
        else if (aspect <= 2f)
        {
            scale = new Vector3(0.93f, 0.93f, 1f);
            LeftBottom.localScale = scale;
        }
    }
    #endregion
}
