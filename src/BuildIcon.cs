/*
 * Drives one build-bar icon for a tower or a trap, which greys out when the item cannot be
 * afforded and announces a valid pick to the rest of the game. Init must run first: it subscribes
 * to global messages, picks the layout for the lab type, and registers the click action with
 * InputManager. Energy and charge messages swap the images between the grey material and the
 * default one. Click messages toggle a block flag. A press reaches OnBuildIconClick through
 * InputManager, which checks game state before sending BuildIconClick. OnDestroy drops the message
 * subscriptions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class BuildIcon : MonoBehaviour, IMsgSender, IMsgReceiver, IPointerDownHandler {

    public LabType labType;

    public ItemName itemName;

    protected BuildManager buildManager;

    protected Material greyMat;

    protected List<Image> imageList;

    protected Text costText;

    protected Text chargeCountText;

    protected Image chargeValueImage;

    /// <summary>
    /// Set by UnAllowedClick and cleared by AllowedClick, but only for key ids 0 and 2; while true,
    /// clicks never send BuildIconClick.
    /// </summary>
    protected bool unAllowedClick;

    /// <summary>
    /// Both cost fields get the same config value in Init. theCost drives affordability checks and
    /// charge counting, while cost drives the fill fraction and the grey threshold for traps.
    /// </summary>
    protected int cost;

    protected int theCost;

    protected int currCount;

    protected PlayerControl samScr;

    protected Combat samCom;

    protected GameObject effectGo;

    protected Transform selectEffectTr;

    /// <summary>
    /// Position for the selection marker: its own y and z, with x copied from this icon so the
    /// marker sits under it.
    /// </summary>
    protected Vector3 V3;

    public void Init(string iconName, ItemName item, LabType type, Material mat, Combat samCombat, PlayerControl samScrc, BuildManager bm, Transform selectEffect) {
        // Subscribes before any other setup, so the icon reacts to energy and charge broadcasts
        // from the first frame.
        ReceiveMessage();
        greyMat = mat;
        samScr = samScrc;
        samCom = samCombat;
        this.buildManager = bm;
        labType = type;
        gameObject.name = iconName;
        itemName = item;
        Image icon = transform.Find("Icon").GetComponent<Image>();
        // This default sprite stays for traps; towers replace it below with the "_1" variant.
        icon.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + iconName);
        BuildLvConfig data = JsonOperation.ReadBuildLvData(iconName);
        // Every image in this list is greyed or restored together; the tower case adds its cost
        // frame.
        imageList = new List<Image>() {
            transform.GetComponent<Image>(),
            icon
        };
        switch (type) {
            case LabType.TowerItem:
                icon.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + iconName + "_1");
                Transform valueTr = transform.Find("EnegryParent");
                valueTr.gameObject.SetActive(true);
                costText = valueTr.Find("Cost").GetComponent<Text>();
                cost = data.Cost1;
                theCost = data.Cost1;
                LTLocalization.SetText(costText, theCost.ToString());
                imageList.Add(valueTr.transform.Find("Frame").GetComponent<Image>());
                break;
            case LabType.TrapItem:
                icon.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + iconName);
                Transform valTr = transform.Find("ChargeParent");
                valTr.gameObject.SetActive(true);
                chargeValueImage = valTr.Find("ChargeValue").GetComponent<Image>();
                chargeCountText = valTr.Find("ChargeCount").GetComponent<Text>();
                cost = data.Charge1;
                theCost = data.Charge1;
                effectGo = valTr.Find("CoolDown").gameObject;
                break;
        }
        // Sets the starting look from the current level state, because no change message may
        // arrive before the player sees the icon.
        if (!CheckCanBuild()) {
            SetGreyColor();
        }
        this.selectEffectTr = selectEffect;
        V3 = selectEffectTr.localPosition;
        V3.x = transform.localPosition.x;
        AddClickAction();
    }

    protected void OnDestroy() {
        UnReceiveMessage();
    }

    public void OnPointerDown(PointerEventData eventData) {
        InputManager.Instance.CurrentSelectedGameObject = gameObject;
        InputManager.Instance.EventData = eventData;
    }

    protected virtual void OnBuildIconClick(PointerEventData eventData) {
        // Each condition must pass: clicks not blocked, no build in progress, affordable, player
        // health not zero, no move object active, player in control, and the level running or in
        // guidance.
        if (!unAllowedClick && !buildManager.IsBuilding && CheckCanBuild() && samCom.Health != 0 && !buildManager.MoveGoIsActive() && !samScr.InUnControlState() && 
            (LevelManager.instance.IsRunning || LevelManager.instance.IsGuidance)) {
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BuildIconClick, name, itemName, labType, cost);
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0, false, 1);
            selectEffectTr.transform.localPosition = V3;
            selectEffectTr.gameObject.SetActive(true);
            // Moves the icon to the end of its parent's children so it draws above the other
            // icons.
            transform.SetAsLastSibling();
        }
        // Sent on every press, even a rejected one, so the info panel still shows the item.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.DisplayBuildIconInfo, name, 1);
    }

    public void AddClickAction() {
        InputManager.Instance.AddUINormalAction(InputType.Fire1Down, gameObject, OnBuildIconClick);
    }

    protected bool CheckCanBuild() {
        return LevelManager.instance.CheckCanBuild(theCost, itemName, labType);
    }

    /// <summary>
    /// Tower icons only: the first parameter is the current energy. For example, theCost 50 and
    /// energy 30 turn the icon grey.
    /// </summary>
    protected void OnEnergyChange(object[] paramList) {
        if (labType != LabType.TowerItem) return;
        int value = (int)paramList[0];
        if (theCost > value) SetGreyColor();
        else SetNormalColor();
    }

    /// <summary>
    /// Trap icons only, and only when the message's item matches this icon; the second parameter is
    /// the accumulated charge.
    /// </summary>
    protected void OnChargeChange(object[] paramList) {
        if (labType != LabType.TrapItem) return;
        ItemName item = (ItemName)paramList[0];
        if (item != itemName) return;
        int value = (int)paramList[1];
        SetChargePerecnt(value);
    }

    protected void SetGreyColor() {
        for (int i = 0; i < imageList.Count; i++) {
            imageList[i].material = greyMat;
        }
    }

    protected void SetNormalColor() {
        for (int i = 0; i < imageList.Count; i++) {
            // A null material makes each Image fall back to the default UI material.
            imageList[i].material = null;
        }
    }

    protected virtual void SetChargePerecnt(int chargeValue) {
        // 百分数
        int chargeCount = chargeValue / theCost;
        // With theCost and cost both 100 and a charge of 250, this gives 2 charges and a remainder
        // of 50, so the fill is 0.5 and the count text reads 2. theCost must be nonzero for these
        // integer divisions.
        int chargeV = chargeValue % theCost;
        float chargePercent = (float)chargeV / (float)cost;
        chargeValueImage.fillAmount = chargePercent;
        LTLocalization.SetText(chargeCountText, chargeCount.ToString());
        if (cost > chargeValue) {
            SetGreyColor();
        } else {
            SetNormalColor();
            // The CoolDown effect plays only when the whole-charge count rises, for example from 1
            // to 2, not when it falls or stays the same.
            if (chargeCount > currCount) {
                effectGo.SetActive(true);
            }
            currCount = chargeCount;
        }

    }

    protected void OnUnAllowedClick(object[] paramList) {
        int keyId = (int)paramList[0];
        if (keyId == 0 || keyId == 2) {
            unAllowedClick = true;
        }
    }

    protected void OnAllowedClick(object[] paramList) {
        int keyId = (int)paramList[0];
        if (keyId == 0 || keyId == 2) {
            unAllowedClick = false;
        }
    }

    void ReceiveMessage() {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.EnergyChange, new QMsgDispatcher.VoidDelegate.WithParams(OnEnergyChange));
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.ChargeChange, new QMsgDispatcher.VoidDelegate.WithParams(OnChargeChange));
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.AllowedClick, new QMsgDispatcher.VoidDelegate.WithParams(OnAllowedClick));
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.UnAllowedClick, new QMsgDispatcher.VoidDelegate.WithParams(OnUnAllowedClick));
    }

    void UnReceiveMessage() {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.EnergyChange);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.ChargeChange);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.AllowedClick);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.UnAllowedClick);
    }

}
