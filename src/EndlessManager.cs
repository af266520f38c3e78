/*
 * Runs an upgrade shop for tower bases, towers and the hero. Init must run first: it loads cost
 * tables from Resources, instantiates both selection panels under the canvas, and registers build
 * callbacks so new towers and traps get the current tower buff. Opening a panel stores the target,
 * type and cost in shared fields and registers input callbacks, which the hide handlers
 * unregister. Confirming sends the hero through GotoEndlessOperation with a callback that applies
 * the change, advances the level or count and broadcasts EndlessOperationFinish with the stored
 * cost.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class EndlessManager : MonoBehaviour,IMsgSender {

    public static EndlessManager instance;

    public Transform towerBaseParent;
    public Transform canvas;

    public GameObject UpgradePrefab;
    public GameObject lockerPrefab;

    public CanvasGroup tipsParentCg;
    public Transform itemTipsParent;
    public Text TipsText;

    private EndlessUpgradeHolder upgradeHolder;
    private EndlessTowerBaseHolder towerBaseHolder;


    //选择面板
    private UpgradeSelection Upgrade;
    //选择面板
    private LockerSelection locker;

    //sam的脚本
    private PlayerControl samScr;

    //当前操作
    private int currType;
    /// <summary>
    /// Cost of the operation on screen, computed when a panel opens and sent with
    /// EndlessOperationFinish once the operation completes.
    /// </summary>
    private int currCost;
    private Transform currTarget;

    /// <summary>
    /// Levels index the cost and value tables, while the values accumulate the per-level
    /// increments: the hero's goes to SetHeroInfoWithEndless, the towers' to every build's attack
    /// buff.
    /// </summary>
    private int currSamLv;
    private float currSamValue;

    private int currTowerLv;
    private float currTowerValue;

    /// <summary>
    /// Number of tower bases unlocked so far; it indexes the locker cost table, so each unlock
    /// moves the next one to the next cost entry.
    /// </summary>
    private int currTowerBaseCount;

    private Sequence tipsTweener;
    void Awake()
    {
        instance = this;
    }

    public void Init(PlayerControl samScr)
    {
        this.samScr = samScr;

        upgradeHolder = Resources.Load<EndlessUpgradeHolder>("LevelConfigs/level99/UpgradeData");
        // After both tables load, the loop below disables the collider of each slot with exactly
        // two children, a slot still holding its locker, until UnlockAc enables it again.
        towerBaseHolder = Resources.Load<EndlessTowerBaseHolder>("LevelConfigs/level99/TowerBaseCostData");

        //证明是在每个子节点有两个孩子的塔基坑
        for(int i=0;i<towerBaseParent.childCount;i++)
            if(towerBaseParent.GetChild(i).childCount == 2)
                towerBaseParent.GetChild(i).GetComponent<BoxCollider>().enabled = false;
        //生成UpgradeSelection
        GameObject go= GameObject.Instantiate(UpgradePrefab, canvas, false);
        Upgrade = go.GetComponent<UpgradeSelection>();
        Upgrade.Init(canvas);

        //生成LockerSelection
        go = GameObject.Instantiate(lockerPrefab, canvas, false);
        locker = go.GetComponent<LockerSelection>();
        locker.Init(canvas);

        //创建时注册build回调方法，当新建塔时会调用该回调
        BuildManager.Instance.SetEndlessOperation(new TowerControllerOperation(TowerCreatedAc), new TrapControllerOperation(TrapCreatedAc));

        InitText();

        tipsTweener = DOTween.Sequence();
        // Fade in, hold, fade out; SetAutoKill(false) plus Pause keeps the sequence alive so the
        // info handlers can Restart it each time.
        tipsTweener.Append(tipsParentCg.DOFade(1, MonitorData.Instance.UIChangeDuration)).AppendInterval(MonitorData.Instance.UITipsDuration).Append(tipsParentCg.DOFade(0, MonitorData.Instance.UIChangeDuration)).SetAutoKill(false).Pause();
    }

    private void InitText()
    {
        // Child 0 is left as it is; every later child of the tips parent is hidden and the shared
        // TipsText shown.
        for (int i = 1, length = itemTipsParent.childCount; i < length; i++)
            itemTipsParent.GetChild(i).gameObject.SetActive(false);
        TipsText.gameObject.SetActive(true);
    }

    public void ClickEndlessOperation(Transform target)
    {
        // Targets are told apart by GameObject name: a transform named TowerBaseLocker opens the
        // unlock panel, anything else the upgrade panel.
        if (target.name == "TowerBaseLocker")
        {
            GetLockerSelection(target);
        }
        else
        {
            GetUpgradeSelection(target);
        }
    }

    //生成lockerSelection
    private void GetLockerSelection(Transform target)
    {

        //获取到面板并使可见
        locker.gameObject.SetActive(true);

        // 保存当前操作对象
        currTarget = target;

        // The cost depends only on how many bases are already unlocked, not on which base was
        // clicked.
        currCost = towerBaseHolder.GetCost(currTowerBaseCount);
        //设置目标
        locker.SetTarget(target,currCost);

        //注册点击升级面板的回调
        InputManager.Instance.AddUINormalAction(InputType.Fire1Up, locker.LvUpBtn.gameObject, LockerUnlockAc);
        //注册显示信息的回调
        InputManager.Instance.AddUINormalAction(InputType.Fire1Up, locker.InformationBtn.gameObject, LockerInfoAc);
        //注册任何位置点击的回调用于隐藏LockerSelection
        InputManager.Instance.AddPriorityAction(InputType.Fire1Up, HideLockerSeletion, true);

        // Opening a panel stops any running tip and hides it at once by zeroing the canvas group
        // alpha.
        tipsTweener.Pause();
        tipsParentCg.alpha = 0;
    }

    // 生成UpgradeSelection
    private void GetUpgradeSelection(Transform target)
    {
        //获取到面板并使可见
        Upgrade.gameObject.SetActive(true);

        // 保存当前操作对象
        currTarget = target;

        string name = target.name;

        // Only the name Sam counts as the hero; any other name is a tower, and all towers share
        // one level and one cost.
        if (name == "Sam")
        {//Sam
            currType = 0;
            currCost = upgradeHolder.GetSamCost(currSamLv);
            Upgrade.SetTarget(target,currType,currSamLv,currCost);
        }
        else
        {//Tower
            currType = 1;
            currCost = upgradeHolder.GetTowerCost(currTowerLv);
            Upgrade.SetTarget(target, currType, currTowerLv,currCost);
        }

        //注册点击升级面板的回调
        InputManager.Instance.AddUINormalAction(InputType.Fire1Up, Upgrade.LvUpBtn.gameObject,UpgradeAc);
        //注册显示信息的回调
        InputManager.Instance.AddUINormalAction(InputType.Fire1Up, Upgrade.InformationBtn.gameObject, UpgradeInfoAc);
        //注册任何位置点击的回调用于隐藏UpgradeSelection
        InputManager.Instance.AddPriorityAction(InputType.Fire1Up, HideUpgradeSeletion, true);

        tipsTweener.Pause();
        tipsParentCg.alpha = 0;
    }


    private void UpgradeInfoAc(PointerEventData eventData)
    {
        HideUpgradeSeletion(eventData);
        //撤销注册
        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, HideUpgradeSeletion);

        if (currType==1)
        { //文本随等级而增加                            
            string key = "Game_EndlessTurretAttackUp";
            key = LTLocalization.GetText(key);
            // nextValue is the increment the next level adds and currTowerValue the total so far;
            // "p0" formats them as whole percents with spaces stripped, so 0.1 shows as 10%.
            var nextValue = upgradeHolder.GetTowerValue(currTowerLv);//0.1
            key = string.Format(key, nextValue.ToString("p0").Replace(" ", string.Empty), currTowerValue.ToString("p0").Replace(" ", string.Empty));
            LTLocalization.SetText(TipsText, key);
            tipsTweener.Restart(true);
        }
        else if (currType == 0)
        { //文本随等级而增加                            
            string key = "Game_EndlessSamAttackUp";
            key = LTLocalization.GetText(key);
            var nextValue = upgradeHolder.GetSamValue(currSamLv);//0.1
            key = string.Format(key, nextValue.ToString("p0").Replace(" ", string.Empty), currSamValue.ToString("p0").Replace(" ", string.Empty));
            LTLocalization.SetText(TipsText, key);
            tipsTweener.Restart(true);
        }
    }
    private void LockerInfoAc(PointerEventData eventData)
    {
        HideLockerSeletion(eventData);
        //撤销注册
        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, HideLockerSeletion);

        string key = "Game_EndlessUnlockTowerBase";
        key = LTLocalization.GetText(key);
        LTLocalization.SetText(TipsText, key);
        tipsTweener.Restart(true);

    }

    private void UpgradeAc(PointerEventData eventData)
    {
        HideUpgradeSeletion(eventData);
        //撤销注册点击任何位置点击的回调用于隐藏UpgradeSelection（放这里上层调用时因为上层调回也是发生在第一句才能注销）
        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, HideUpgradeSeletion);

        if (currType == 1)
        {//TowerUp
            // The level and value change only inside the callback handed to GotoEndlessOperation
            // together with the target, not here.
            samScr.GotoEndlessOperation(TowerUpAc, currTarget);
        }
        else if (currType == 0)
        {//SamUp
            samScr.GotoEndlessOperation(SamUpAc, currTarget);
        }
    }

    private void LockerUnlockAc(PointerEventData eventData)
    {
        HideLockerSeletion(eventData);
        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, HideLockerSeletion);
        samScr.GotoEndlessOperation(UnlockAc, currTarget);

    }

    //Sam升级回调
    private void SamUpAc()
    {
        // The increment is read at the current level before the level advances; at level 0 with a
        // table entry of 0.1 the value goes from 0 to 0.1 and the level to 1.
        currSamValue+= upgradeHolder.GetSamValue(currSamLv);//0.1
        samScr.SetHeroInfoWithEndless(currSamValue);
        currSamLv++;

        QMsgDispatcher.SendGlobalMsg(this, MsgName.EndlessOperationFinish, currCost);
    }
    //Tower升级回调
    private void TowerUpAc()
    {
        currTowerValue += upgradeHolder.GetTowerValue(currTowerLv);//0.1
        currTowerLv++;
        //用所有的进行升级
        BuildManager.Instance.BuffAllBuild(this.GetInstanceID(), currTowerValue);

        QMsgDispatcher.SendGlobalMsg(this, MsgName.EndlessOperationFinish, currCost);

    }

    private void TowerCreatedAc(TowerControl tc)
    {
        // Towers and traps built later get the same accumulated value, under this manager's
        // instance id, the key that BuffAllBuild also uses.
        tc.SetAtkBuff(this.GetInstanceID(), currTowerValue);
    }

    private void TrapCreatedAc(TrapControl tr)
    {
        tr.SetAtkBuff(this.GetInstanceID(), currTowerValue);
    }

    //解锁塔基坑回调
    //对塔基坑进行处理，应该先使其碰撞体可用，然后清除子节点
    private void UnlockAc()
    {
        //tp是父亲节点
        var tp = currTarget.parent;
        var nb = tp.GetComponent<BoxCollider>();
        //碰撞体可用
        nb.enabled = true;
        //清除子节点
        Destroy(currTarget.gameObject);

        // Counting the unlock makes the next GetLockerSelection read the next cost entry.
        currTowerBaseCount++;

        QMsgDispatcher.SendGlobalMsg(this, MsgName.EndlessOperationFinish, currCost);
    }

    //隐藏选择面板
    private void HideUpgradeSeletion(PointerEventData eventData)
    {
        // Runs both from a click anywhere, as the priority action, and from the panel's own
        // buttons, so each run removes all three registrations.
        Upgrade.gameObject.SetActive(false);

        InputManager.Instance.RemoveUINormalAction(InputType.Fire1Up, Upgrade.LvUpBtn.gameObject);
        InputManager.Instance.RemoveUINormalAction(InputType.Fire1Up, Upgrade.InformationBtn.gameObject);

        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, HideUpgradeSeletion);
    }

    //隐藏选择面板
    private void HideLockerSeletion(PointerEventData eventData)
    {
        // Mirrors HideUpgradeSeletion for the locker panel: hides it and removes both button
        // callbacks and the priority action.
        locker.gameObject.SetActive(false);

        InputManager.Instance.RemoveUINormalAction(InputType.Fire1Up, locker.LvUpBtn.gameObject);
        InputManager.Instance.RemoveUINormalAction(InputType.Fire1Up, locker.InformationBtn.gameObject);

        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, HideLockerSeletion);

    }
}
