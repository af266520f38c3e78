/*
 * Runs the hero's two-slot skill bar: it shows the skill icons and cooldowns, lets the player aim
 * and cast each skill, and shows a tooltip for the pressed slot. Init fills the id and slot-index
 * tables from up to two skill configs, sets the icons, and binds each slot's press to a handler
 * chosen by skill type and pointer type. Every handler reads currIndex, currSkill, currData and
 * currGo, which SetGo sets from the pressed slot's name, so SetGo must already have run for that
 * slot. A handler checks the hero's state, registers pointer-move and cast callbacks with
 * InputManager, and shows the aiming area. The cast callback fires a valid pointer through
 * UseHeroSkill, then OverSkill removes every callback and clears the shared pressed flag.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameUISkillWindow : MonoBehaviour, IMsgReceiver, IMsgSender
{
    //单例
    public static GameUISkillWindow instance;

    //绝对坐标
    //在prefab中赋值
    public RectTransform RightBottom;

    //角色技能栏
    public GameObject ItemParent;
    public Image skill1Image, skill2Image; //技能图标image占位
    public SkillItem item1; //技能图标的点击响应脚本
    public SkillItem item2;

    /// <summary>
    /// The masks get the same sprite as the icons, and SetCoolDown drives their fillAmount to show
    /// cooldown progress.
    /// </summary>
    public Image skill1Mask, skill2Mask;
    public Text skill1CoolDownText; //技能栏冷却倒数文字
    public Text skill2CoolDownText;
    /// <summary>
    /// Found in Init as the "CoolDown" child of the icon's parent, and only when the slot has data,
    /// so SetCoolDown must only be called for a filled slot.
    /// </summary>
    GameObject skill1CD; //冷却时间外框
    GameObject skill2CD; //冷却时间外框

    public Text TipsTitleText;
    public Text TipsText;

    public RectTransform TipsRect;
    public CanvasGroup TipsCG;

    public GameObject area;

    /// <summary>
    /// When true, the cast callbacks skip casting but still run OverSkill, so aiming ends without a
    /// cast.
    /// </summary>
    public bool onCancelArea;

    /// <summary>
    /// Keyed by skill id. Init fills all four tables together, so adding the same Skill_Id for both
    /// slots throws on Add.
    /// </summary>
    Dictionary<int, SkillDataConfig> idToDataDict;
    Dictionary<int, SkillDescrConfig> idToDescrDict;
    /// <summary>
    /// Slot index (1 or 2) to skill id; SetGo reads it, and its inverse is kept alongside.
    /// </summary>
    Dictionary<int, int> indexToIdDict;
    Dictionary<int, int> idToIndexDict;

    protected PlayerControl samScr;
    protected Combat samCom;
    protected SkillMoudle skillManager;

    protected GameObject PassEffect1;
    protected GameObject PassEffect2;

    /// <summary>
    /// Set when aiming starts and cleared by OverSkill, or one second later in press mode. While it
    /// is set, SetGo and the three press handlers do nothing.
    /// </summary>
    protected bool pressed;
    protected bool isCasting;
    protected GameObject SelectEffectGo;
    /// <summary>
    /// Cached local position of the selection highlight; only its x is overwritten, so the
    /// highlight follows the pressed slot while keeping its own y and z.
    /// </summary>
    private Vector3 V3;
    public bool isDisplay = true;

    private int currIndex;
    protected SkillDataConfig currData;
    protected SkillDescrConfig currSkill;
    protected GameObject currGo;
    protected bool formPress;

    protected bool coolDownIng;

    void Awake()
    {
        instance = this;
        // Runs at Awake, so the bar's scale matches the screen ratio at startup and is not updated
        // later.
        CheckResolution();
    }

    public virtual void Init(Combat samCom, PlayerControl samScr, SkillMoudle skillManager, SkillDescrConfig Skill1Descr, SkillDataConfig skill1data, SkillDescrConfig Skill2Descr, SkillDataConfig skill2data, System.Action ac)
    {
        // The callback still runs so the caller can continue, but nothing is set up and the lookup
        // tables stay null.
        if (skillManager == null)
        {
            ac?.Invoke();
            return;
        }

        this.samScr = samScr;
        this.samCom = samCom;
        this.skillManager = skillManager;

        // The first child of ItemParent is used as the selection highlight.
        SelectEffectGo = ItemParent.transform.GetChild(0).gameObject;
        V3 = SelectEffectGo.transform.localPosition;
        idToDataDict = new Dictionary<int, SkillDataConfig>();
        idToDescrDict = new Dictionary<int, SkillDescrConfig>();
        indexToIdDict = new Dictionary<int, int>();
        idToIndexDict = new Dictionary<int, int>();

        if (skill1data != null)
        {
            idToDataDict.Add(skill1data.Skill_Id, skill1data);
            // The descr entry is keyed by its own Skill_Id while the index tables use the data's
            // id, and SetGo looks both up with one id, so the two ids must match.
            idToDescrDict.Add(Skill1Descr.Skill_Id, Skill1Descr);
            indexToIdDict.Add(1, skill1data.Skill_Id);
            idToIndexDict.Add(skill1data.Skill_Id, 1);

            Sprite sp = Resources.Load<Sprite>("Sprite/SkillPicture/" + Skill1Descr.Skill_SkillIcon);
            skill1Image.sprite = sp;
            skill1Mask.sprite = sp;
            skill1CD = skill1Image.transform.parent.Find("CoolDown").gameObject;

            // Skills of type 1 get a cast handler picked by pointer type. Any other type only
            // shows its tooltip and gets a hidden pass effect under its slot.
            if (Skill1Descr.Skill_SkillType == 1)
            {
                if (Skill1Descr.Skill_PointerType == SkillPointerType.Press)
                {
                    InputManager.Instance.AddUINormalAction(InputType.Fire1Down, skill1Image.transform.parent.gameObject, OnPressSkillBtn);
                }
                else if (Skill1Descr.Skill_PointerType == SkillPointerType.Click)
                {
                    InputManager.Instance.AddUINormalAction(InputType.Fire1Down, skill1Image.transform.parent.gameObject, OnClickSkillBtn);
                }
                else
                {
                    // Any other pointer type goes to OnSkillBtn, which also follows the player's
                    // Drag or Click control setting.
                    InputManager.Instance.AddUINormalAction(InputType.Fire1Down, skill1Image.transform.parent.gameObject, OnSkillBtn);
                }
            }
            else
            {
                InputManager.Instance.AddUINormalAction(InputType.Fire1Down, skill1Image.transform.parent.gameObject, DisplaySkillInfo);
                GameObject PassEffect = Resources.Load<GameObject>("Prefabs/Effect/Pass");
                PassEffect1 = Instantiate(PassEffect, item1.transform, false);
                // Strips Unity's "(Clone)" suffix so the instance carries the prefab's name.
                PassEffect1.name = PassEffect1.name.Replace("(Clone)", string.Empty);
                PassEffect1.SetActive(false);
            }
        }
        else
        {
            item1.gameObject.SetActive(false);
            // With no first skill, slot 2 takes slot 1's position so the bar has no gap.
            item2.transform.localPosition = item1.transform.localPosition;
        }

        if (skill2data != null)
        {
            idToDataDict.Add(skill2data.Skill_Id, skill2data);
            idToDescrDict.Add(Skill2Descr.Skill_Id, Skill2Descr);
            indexToIdDict.Add(2, skill2data.Skill_Id);
            idToIndexDict.Add(skill2data.Skill_Id, 2);

            Sprite sp = Resources.Load<Sprite>("Sprite/SkillPicture/" + Skill2Descr.Skill_SkillIcon);
            skill2Image.sprite = sp;
            skill2Mask.sprite = sp;
            skill2CD = skill2Image.transform.parent.Find("CoolDown").gameObject;

            if (Skill2Descr.Skill_SkillType == 1)
            {

                if (Skill2Descr.Skill_PointerType == SkillPointerType.Press)
                {
                    InputManager.Instance.AddUINormalAction(InputType.Fire1Down, skill2Image.transform.parent.gameObject, OnPressSkillBtn);
                }
                else if (Skill2Descr.Skill_PointerType == SkillPointerType.Click)
                {
                    InputManager.Instance.AddUINormalAction(InputType.Fire1Down, skill2Image.transform.parent.gameObject, OnClickSkillBtn);
                }
                else
                {
                    InputManager.Instance.AddUINormalAction(InputType.Fire1Down, skill2Image.transform.parent.gameObject, OnSkillBtn);
                }
            }
            else
            {
                InputManager.Instance.AddUINormalAction(InputType.Fire1Down, skill2Image.transform.parent.gameObject, DisplaySkillInfo);
                GameObject PassEffect = Resources.Load<GameObject>("Prefabs/Effect/Pass");
                PassEffect2 = Instantiate(PassEffect, item2.transform, false);
                PassEffect2.name = PassEffect2.name.Replace("(Clone)", string.Empty);
                PassEffect2.SetActive(false);
            }
        }
        else
        {
            item2.gameObject.SetActive(false);
        }

        // Registered only after the tables are built; OnDestroy unregisters the same messages.
        ReceiveMsg();

        ac?.Invoke();
    }

    void OnDestroy()
    {
        UnReceiveMsg();
    }

    public void SetActive(bool b)
    {
        // The bitwise & evaluates both bools, so the bar shows only when b and isDisplay are both
        // true.
        ItemParent.SetActive(b & isDisplay);
    }

    public void SetGo(GameObject go, bool coolDownIng)
    {
        // While a skill is being aimed, pressing another slot cannot replace the current skill.
        if (pressed) return;

        // Any name other than Skill1 or Skill2 keeps the previous currIndex, so the earlier slot's
        // configs are loaded again with the new go.
        switch (go.name)
        {
            case "Skill1":
                // A slot with no data returns before any state changes, leaving the previous
                // selection in place.
                if (!indexToIdDict.ContainsKey(1))
                    return;
                currIndex = 1;
                break;
            case "Skill2":
                if (!indexToIdDict.ContainsKey(2))
                    return;
                currIndex = 2;
                break;
        }

        this.coolDownIng = coolDownIng;

        currGo = go;
        currSkill = idToDescrDict[indexToIdDict[currIndex]];
        currData = idToDataDict[indexToIdDict[currIndex]];
    }

    /// <summary>
    /// Only passive slots created a pass effect in Init, so only those light up. OnExitGame hides
    /// them again.
    /// </summary>
    public void DisplayPassEffect()
    {
        if (PassEffect1 != null)
            PassEffect1.SetActive(true);
        if (PassEffect2 != null)
            PassEffect2.SetActive(true);
    }

    void OnExitGame(params object[] paramList)
    {
        if (PassEffect1 != null)
            PassEffect1.SetActive(false);
        if (PassEffect2 != null)
            PassEffect2.SetActive(false);
    }

    #region 点击释放技能

    protected virtual void OnSkillBtn(PointerEventData eventData)
    {
        // The tooltip opens on every press, even when the checks below refuse the cast.
        DisplaySkillInfo(eventData);

        if (coolDownIng || pressed) return;
        // Unlike the press and click handlers, this one also requires the level to be running.
        if (samScr.InUnControlState() || samScr.State == CharacterState.Skill || samScr.State == CharacterState.Dead || TimeScaler.Instance.Speed == 0 || !LevelManager.instance.IsRunning) return;
        if (!CheckCanUseHeroSkill())
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true, 0f, false, 1f);
            return;
        }

        // From here on, every Mouse input moves the aiming arrow until OverSkill removes
        // MovePointer.
        InputManager.Instance.AddNormalAction(InputType.Mouse, MovePointer);

        ControlType controlType = XmlOperation.GetControlType();
        // Drag casts when the press is released. Click waits for a press on the area object, whose
        // instance id is given to InputManager, and ClickForCastSkill then casts on the following
        // release. Empty takes the Fire1Up slot with no effect until OverSkill removes it.
        if (controlType == ControlType.Drag)
        {
            InputManager.Instance.IgnoreUIOnceInAction = true;
            InputManager.Instance.AddPriorityAction(InputType.Fire1Up, CastSkill, false);
            InputManager.Instance.AddPriorityAction(InputType.Fire1HoldUp, CastSkill, false);
        }
        else if (controlType == ControlType.Click)
        {
            InputManager.Instance.SpecialUIInstanceID = area.GetInstanceID();
            InputManager.Instance.IgnoreUIOnceInAction = true;
            InputManager.Instance.AddPriorityAction(InputType.Fire1Down, ClickForCastSkill, false);
            InputManager.Instance.AddPriorityAction(InputType.Fire1Up, Empty, false);
        }

        area.SetActive(true);
        skillManager.ReadyMovePointer(currSkill.Skill_PointerType, currSkill.Skill_Id);
        formPress = false;
        pressed = true;
        // Moves the highlight under the pressed slot.
        V3.x = currGo.transform.localPosition.x;
        SelectEffectGo.transform.localPosition = V3;
        SelectEffectGo.SetActive(true);
    }

    #endregion

    #region 长按释放技能

    protected virtual void OnPressSkillBtn(PointerEventData eventData)
    {
        DisplaySkillInfo(eventData);

        if (coolDownIng || pressed) return;
        if (samScr.InUnControlState() || samScr.State == CharacterState.Skill || samScr.State == CharacterState.Dead || TimeScaler.Instance.Speed == 0) return;
        // This gate uses CheckInCD, while the others use CheckCanUseHeroSkill. CastSkillForC
        // checks CheckCanUseHeroSkill again when the press is released.
        if (!CheckInCD())
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true, 0f, false, 1f);
            return;
        }

        ControlType controlType = XmlOperation.GetControlType();

        InputManager.Instance.AddNormalAction(InputType.Mouse, MovePointer);
        InputManager.Instance.IgnoreUIOnceInAction = true;
        InputManager.Instance.AddPriorityAction(InputType.Fire1Up, CastSkillForC, false);
        // Press mode always casts on release and ignores the control-type setting.
        InputManager.Instance.AddPriorityAction(InputType.Fire1HoldUp, CastSkillForC, false);

        area.SetActive(true);
        skillManager.ReadyMovePointer(currSkill.Skill_PointerType, currSkill.Skill_Id);
        formPress = false;
        pressed = true;
        // pressed turns false one second later even if the player is still aiming; OverSkill also
        // clears it.
        StartCoroutine(YieldForPressed());
        V3.x = currGo.transform.localPosition.x;
        SelectEffectGo.transform.localPosition = V3;
        SelectEffectGo.SetActive(true);
    }

    #endregion

    #region 点击代入技能

    protected virtual void OnClickSkillBtn(PointerEventData eventData)
    {
        DisplaySkillInfo(eventData);

        if (coolDownIng || pressed) return;
        if (samScr.InUnControlState() || samScr.State == CharacterState.Skill || samScr.State == CharacterState.Dead || TimeScaler.Instance.Speed == 0) return;
        if (!CheckCanUseHeroSkill())
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true, 0f, false, 1f);
            return;
        }

        InputManager.Instance.AddNormalAction(InputType.Mouse, MovePointer);
        InputManager.Instance.IgnoreUIOnceInAction = true;
        // Click-mode skills also cast on release regardless of the control setting, but they use
        // CastSkill, which has no usability check at release.
        InputManager.Instance.AddPriorityAction(InputType.Fire1Up, CastSkill, false);
        InputManager.Instance.AddPriorityAction(InputType.Fire1HoldUp, CastSkill, false);

        area.SetActive(true);
        skillManager.ReadyMovePointer(currSkill.Skill_PointerType, currSkill.Skill_Id);
        formPress = false;
        pressed = true;
        V3.x = currGo.transform.localPosition.x;
        SelectEffectGo.transform.localPosition = V3;
        SelectEffectGo.SetActive(true);
    }
    #endregion

    #region 技能效果

    //判断是否能够使用技能
    protected bool CheckCanUseHeroSkill()
    {
        // Passes the slot index (1 or 2), not the skill id.
        return skillManager.CheckCanUseSkill(currIndex);
    }

    protected bool CheckInCD()
    {
        return skillManager.CheckInCD(currIndex);
    }

    protected IEnumerator YieldForPressed()
    {
        yield return Yielders.GetWaitForSeconds(1);
        pressed = false;
    }

    #endregion

    #region 技能详细信息显示

    protected void DisplaySkillInfo(PointerEventData eventData)
    {
        #region  显示提示信息
        SetItemTipsContent();

        // Both release kinds close the tooltip, and ItemOnHoldUp removes both handlers on the
        // first release.
        InputManager.Instance.AddSpecialAction(InputType.Fire1HoldUp, ItemOnHoldUp);
        InputManager.Instance.AddSpecialAction(InputType.Fire1Up, ItemOnHoldUp);
        #endregion
    }

    void OnOtherTipsOpened(params object[] paramList)
    {
        // The sender puts its instance id first (see SetItemTipsContent). A window ignores its own
        // message and any tooltip that is already hidden.
        int srcInstanceId = (int)paramList[0];

        if (srcInstanceId == GetInstanceID()) return;
        if (TipsCG.alpha == 0f) return;

        SetFadeAnimation(0);
    }

    void ItemOnHoldUp(PointerEventData eventData)
    {
        SetFadeAnimation(0);
        InputManager.Instance.RemoveSpecialAction(InputType.Fire1HoldUp, ItemOnHoldUp);
        InputManager.Instance.RemoveSpecialAction(InputType.Fire1Up, ItemOnHoldUp);
    }

    void SetItemTipsContent()
    {
        LTLocalization.GetText(TipsTitleText, currSkill.Skill_NameKey);
        // The description's numbers are computed from the hero's maximum attack.
        LTLocalization.SetText(TipsText, GetSkillDescr(currData, currSkill, samCom.AttackMax));

        // The box fits both texts plus 50 units of padding; for example, a 30-high title and a
        // 120-high body give a height of 200.
        float tmpHeight = TipsTitleText.preferredHeight + TipsText.preferredHeight + 50;
        var tmpSizeDelta = TipsRect.sizeDelta;
        tmpSizeDelta.y = tmpHeight;
        TipsRect.sizeDelta = tmpSizeDelta;

        SetFadeAnimation(1);

        // Tells other tooltip windows to fade out, so only one stays visible.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.InfoTipsOpend, GetInstanceID());
    }

    void SetFadeAnimation(float targetValue)
    {
        // If a fade is midway, alpha differs from both ends. For example, when a fade-in at 0.4
        // gets a request for 0, DOComplete snaps it to 1 and a new fade then runs from 1 to 0.
        if (TipsCG.alpha == targetValue)
            return;

        if (DOTween.IsTweening(TipsCG))
        {
            TipsCG.DOComplete();
        }
        // SetUpdate(true) makes the tween ignore Time.timeScale, so the tooltip still fades while
        // the game is paused.
        TipsCG.DOFade(targetValue, MonitorData.Instance.UIChangeDuration).SetUpdate(true);
    }

    string GetSkillDescr(SkillDataConfig data, SkillDescrConfig descr, float samDamage)
    {
        ItemName itemName = descr.Skill_ItemName;

        string descrText = LTLocalization.GetText(descr.Skill_BattleDescrKey);

        // Both power values come from the given damage and replace the placeholders in the
        // localized text.
        float value1 = data.GetSkillPower1(samDamage);
        float value2 = data.GetSkillPower2(samDamage);

        descrText = SkillDescrHolder.GetDescrWithValue(itemName, descrText, value1, value2);

        return descrText;
    }

    #endregion

    #region 传入技能使用函数引用

    public virtual void CastSkill(PointerEventData eventData)
    {
        if (!onCancelArea)
        {
            Vector3 start;
            Vector3 end;
            // IsValidPointer gives the pointer's start and end, and MoveArrow gives the target
            // position passed to UseHeroSkill.
            if (skillManager.IsValidPointer(out start, out end, currSkill.Skill_PointerType))
            {
                Vector3 pos = skillManager.MoveArrow(currSkill.Skill_PointerType);
                samScr.UseHeroSkill(pos, currSkill.Skill_Id, start, end, currData);
            }
        }

        // Runs whether or not a cast happened, so aiming always ends on release.
        OverSkill();
    }

    protected virtual void ClickForCastSkill(PointerEventData eventData)
    {
        // The first tap in the area only arms the cast; the cast itself happens when that tap is
        // released.
        InputManager.Instance.IgnoreUIOnceInAction = true;
        InputManager.Instance.AddPriorityAction(InputType.Fire1Up, CastSkill, false);
        InputManager.Instance.AddPriorityAction(InputType.Fire1HoldUp, CastSkill, false);
    }

    protected virtual void CastSkillForC(PointerEventData eventData)
    {
        // Despite its name, this holds CheckCanUseHeroSkill's result, taken at the moment of
        // release.
        bool inCD = CheckCanUseHeroSkill();

        if (!onCancelArea && inCD)
        {
            Vector3 start;
            Vector3 end;
            if (skillManager.IsValidPointer(out start, out end, currSkill.Skill_PointerType))
            {
                Vector3 pos = skillManager.MoveArrow(currSkill.Skill_PointerType);
                samScr.UseHeroSkill(pos, currSkill.Skill_Id, start, end, currData);
            }
            else
            {
                Debug.Log("not Vaild");
            }
        }

        OverSkill();
    }

    protected virtual void Empty(PointerEventData eventData)
    {

    }

    #endregion

    /// <summary>
    /// Removes every callback that any handler or mode may have added, so it works no matter which
    /// path started the aim. Being public, it can also cancel aiming from outside.
    /// </summary>
    public void OverSkill()
    {
        InputManager.Instance.RemovePriorityAction(InputType.Fire1Down, ClickForCastSkill);
        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, Empty);
        InputManager.Instance.RemoveNormalAction(InputType.Mouse, MovePointer);
        InputManager.Instance.RemovePriorityAction(InputType.Fire1HoldUp, CastSkill);
        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, CastSkill);
        InputManager.Instance.RemovePriorityAction(InputType.Fire1HoldUp, CastSkillForC);
        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, CastSkillForC);
        InputManager.Instance.EventData = null;
        InputManager.Instance.CurrentSelectedGameObject = null;
        InputManager.Instance.IgnoreUIOnceInAction = false;
        pressed = false;
        skillManager.IsSkilling = false;
        // currSkill is null until SetGo has run, so no pointer is closed before then.
        if (currSkill != null)
            skillManager.ClosePointer(currSkill.Skill_PointerType);
        area.SetActive(false);
        if (SelectEffectGo.activeInHierarchy)
            SelectEffectGo.SetActive(false);
    }

    public void SetCoolDown(int UIIndex, float fillAmount, int sec)
    {
        Image img = null;
        GameObject cdGo = null;
        Text cdText = null;

        // Any UIIndex other than 1 is treated as slot 2.
        if (UIIndex == 1)
        {
            img = skill1Mask;
            cdGo = skill1CD;
            cdText = skill1CoolDownText;
        }
        else
        {
            img = skill2Mask;
            cdGo = skill2CD;
            cdText = skill2CoolDownText;
        }

        // Exact comparisons: 0 marks the end of a cooldown and hides the mask and number, while
        // exactly 1 marks its start and shows them. Values in between only change the fill and the
        // number.
        if (fillAmount == 0)
        {
            img.enabled = false;
            cdText.gameObject.SetActive(false);
            cdGo.SetActive(true);
        }
        else if (fillAmount == 1f)
        {
            img.enabled = true;
            cdText.gameObject.SetActive(true);
        }

        img.fillAmount = fillAmount;
        // Shows the seconds left rounded up by one; for example, sec 0 displays "1" and sec 4
        // displays "5".
        cdText.text = (sec + 1).ToString();
    }

    protected void MovePointer()
    {
        // Called on every Mouse input while aiming, so the arrow tracks the cursor.
        skillManager.MoveArrow(currSkill.Skill_PointerType);
    }

    ItemName IdToItemName(int id)
    {
        // Ids 1 to 8 map to SkillA to SkillH; any other id gives Skill0.
        switch (id)
        {
            case 1:
                return ItemName.SkillA;
            case 2:
                return ItemName.SkillB;
            case 3:
                return ItemName.SkillC;
            case 4:
                return ItemName.SkillD;
            case 5:
                return ItemName.SkillE;
            case 6:
                return ItemName.SkillF;
            case 7:
                return ItemName.SkillG;
            case 8:
                return ItemName.SkillH;
            default:
                return ItemName.Skill0;
        }
    }

    void CheckResolution()
    {
        float rate, width, height;

        width = Screen.width;
        height = Screen.height;

        rate = width / height;

        // For example, 1920x1080 gives a ratio of about 1.78 and a scale of 0.82, 4:3 gives 1.33
        // and 0.62, and ratios above 2 keep the prefab's scale.
        if (rate <= 1.4f)
        {
            RightBottom.localScale = new Vector3(0.62f, 0.62f, 1);
        }
        else if (rate <= 1.78f)
        {
            RightBottom.localScale = new Vector3(0.82f, 0.82f, 1);
        }
        else if (rate <= 2)
        {
            RightBottom.localScale = new Vector3(0.93f, 0.93f, 1);
        }
    }

    #region 收发消息

    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.ExitGame, OnExitGame);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.InfoTipsOpend, OnOtherTipsOpened);
    }

    /// <summary>
    /// Virtual so subclasses can unregister their own extra messages as well.
    /// </summary>
    protected virtual void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.ExitGame);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.InfoTipsOpend);
    }

    #endregion

}
