/*
 * Tracks achievement progress during one level and unlocks achievements as gameplay events arrive
 * on MonitorData.Instance. Init loads saved progress from XML and the target values from JSON,
 * seeds the ten counting achievements into AchiValue, reads the difficulty and then subscribes
 * handlers, but only for achievements whose saved progress is still below the target. Counting
 * handlers raise a counter and unlock when it reaches the target, while one-shot handlers unlock
 * on their first matching event. On unlock a handler saves progress, adds a red-tip entry, shows a
 * tip through DisplayTips and calls RemoveAction with itself. When the component is destroyed, the
 * counters are written back in one batch, except HumansGoodFriends, which is removed first.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Implements IMsgSender so DisplayTips can pass this component as the sender of the global
/// DisplayTips message.
/// </summary>
public class AchievementEvent : MonoBehaviour, IMsgSender{
    /// <summary>
    /// A snapshot of saved progress taken once in Init. The handlers write progress through
    /// XmlOperation and never update this dictionary, so every registration check compares against
    /// progress from before the current level.
    /// </summary>
    Dictionary<AchievementName, int> achievementXMLData;//XML获取已有成就进度信息
    /// <summary>
    /// Holds the per-achievement target in .value and the tip text pattern in .content. One-shot
    /// handlers save .value itself as the progress, and the counting handlers compare their
    /// counters against it.
    /// </summary>
    Dictionary<AchievementName, AchievementData> achievementJsonData;//Json获取已有成就信息
    /// <summary>
    /// Set once in Init. Each Level*Action branches on it to subscribe at most one of the
    /// StageMaster, ChallengeMaster and CasualMaster achievements for that level.
    /// </summary>
    GameDifficulty diff;//当前游戏难度
    /// <summary>
    /// Holds live counters for the ten counting achievements. GetValue seeds them from saved
    /// progress, the handlers change them during play, and OnSummarizeLevel saves what remains when
    /// the component is destroyed.
    /// </summary>
    Dictionary<AchievementName, int> AchiValue;//数值型缓存内容，通过静态数据结合统计数字实现推送功能
    /// <summary>
    /// Must run before any gameplay events are expected, because nothing is subscribed until
    /// RegisterAchievementEvent is called at the end of it. The order of the steps is fixed by what
    /// each step reads from the ones before it.
    /// </summary>
    public void Init(System.Action callBack) {
        /**
         * 成就页面初始化完成后，需执行该方法
         */
        achievementXMLData = XmlOperation.LoadAchievementData();//读取成就信息
        // The false argument is passed straight to JsonOperation. DisplayTips calls the same
        // reader with the same argument each time it builds a tip.
        achievementJsonData = JsonOperation.ReadAchievementContentJson(false);
        // Reads achievementXMLData, so it must come after the XML load. If any of the ten keys is
        // missing from the loaded data, the Dictionary indexer throws KeyNotFoundException, and
        // Init stops before anything is subscribed.
        GetValue();
        // Stored before registration because every Level*Action chooses its master achievement
        // from diff.
        diff = MonitorData.Instance.difficulty;//获得当前游戏难度
        // Subscriptions pile up on the shared MonitorData instance, so calling Init twice on the
        // same component would add every eligible handler twice.
        RegisterAchievementEvent();//注册事件
        // The callback runs only after all subscriptions are in place. A null callback is simply
        // skipped.
        if (callBack != null) {
            callBack();
        }

    }
    /// <summary>
    /// Unity calls this when the component or its GameObject is destroyed. It relies on GetValue
    /// having filled AchiValue during Init.
    /// </summary>
    private void OnDestroy() {
        // Saves whatever the counters reached this session, including counters that never hit
        // their target. For example, 2 of 5 treasures saved here lets the next level continue from
        // 2.
        OnSummarizeLevel();
    }

    /// <summary>
    /// 注册事件
    /// </summary>
    public void RegisterAchievementEvent() {
        // The common achievements are registered first and apply whatever the level.
        CommonAction();

        // CurrLevel is zero-based and maps one to one onto the LevelNAction methods, so CurrLevel
        // 4 runs Level5Action. A value outside 0 to 13 matches no case, and only the common
        // achievements are tracked.
        switch (LevelManager.instance.CurrLevel) {
            case 0:
                Level1Action();
            break;
        case 1:
            Level2Action();
            break;
        case 2:
            Level3Action();
            break;
        case 3:
            Level4Action();
            break;
        case 4:
            Level5Action();
            break;
        case 5:
            Level6Action();
            break;
        case 6:
            Level7Action();
            break;
        case 7:
            Level8Action();
            break;
        case 8:
            Level9Action();
            break;
        case 9:
            Level10Action();
            break;
        case 10:
            Level11Action();
            break;
        case 11:
            Level12Action();
            break;
        case 12:
            Level13Action();
            break;
        case 13:
            Level14Action();
            break;
        }
    }

    /// <summary>
    /// 获得数值型数据原始值
    /// </summary>
    void GetValue() {
        // Builds a new dictionary on each call, so Add never meets a duplicate key. Only these ten
        // achievements count events over time, and every other achievement is one-shot and never
        // enters AchiValue.
        AchiValue = new Dictionary<AchievementName, int>();
        // Each entry starts at the saved progress. For example, saved 3 with a target of 5 means
        // two more treasure events complete the achievement.
        AchiValue.Add(AchievementName.TheKingofTreasureHunter, achievementXMLData[AchievementName.TheKingofTreasureHunter]);
        AchiValue.Add(AchievementName.WhoIsTheTroubleMaker, achievementXMLData[AchievementName.WhoIsTheTroubleMaker]);
        AchiValue.Add(AchievementName.HumansGoodFriends, achievementXMLData[AchievementName.HumansGoodFriends]);
        AchiValue.Add(AchievementName.TurretExpert, achievementXMLData[AchievementName.TurretExpert]);
        AchiValue.Add(AchievementName.Ted, achievementXMLData[AchievementName.Ted]);
        AchiValue.Add(AchievementName.PoisonousPerfume, achievementXMLData[AchievementName.PoisonousPerfume]);
        AchiValue.Add(AchievementName.BeCarefulWithJack, achievementXMLData[AchievementName.BeCarefulWithJack]);
        AchiValue.Add(AchievementName.TakeYouHome, achievementXMLData[AchievementName.TakeYouHome]);
        AchiValue.Add(AchievementName.TheStrongScarecrow, achievementXMLData[AchievementName.TheStrongScarecrow]);
        AchiValue.Add(AchievementName.FreezeTheGhost, achievementXMLData[AchievementName.FreezeTheGhost]);
    }
    /// <summary>
    /// 结算数值型数值
    /// </summary>
    void OnSummarizeLevel() {
        // Removing HumansGoodFriends means the batch save below writes only the other nine
        // counters. Its progress is saved only by the single-entry call in
        // OnGoodFriendsOfHumanBeings when the counter reaches the target, and after this line
        // AchiValue no longer contains that key.
        AchiValue.Remove(AchievementName.HumansGoodFriends);
        // Uses the dictionary overload of SaveAchievementDataXML, unlike the handlers, which save
        // one name and one value.
        XmlOperation.SaveAchievementDataXML(AchiValue);
    }

    /// <summary>
    /// 通用成就注册
    /// </summary>
    void CommonAction() {
        // Every check in this method has the same form: subscribe only while saved progress is
        // strictly below the JSON target. For example, saved 1 with target 1 adds no handler,
        // while saved 0 adds one.
        if (achievementXMLData[AchievementName.TheHeroAppear] < achievementJsonData[AchievementName.TheHeroAppear].value) {
            // KillEnemy passes the killer, the killed object and extra parameters, and
            // OnHeroAppeared looks only at the killer.
            MonitorData.Instance.AddAction(MonitorDataEventType.KillEnemy, OnHeroAppeared);
        }
        if (achievementXMLData[AchievementName.TheKingofTreasureHunter] < achievementJsonData[AchievementName.TheKingofTreasureHunter].value) {
            // OnGetTreasure counts GetTreasureBox events in AchiValue and never reads event data.
            MonitorData.Instance.AddAction(MonitorDataEventType.GetTreasureBox, OnGetTreasure);
        }
        if (achievementXMLData[AchievementName.WhoIsTheTroubleMaker] < achievementJsonData[AchievementName.WhoIsTheTroubleMaker].value) {
            // WhoIsNaughty events are counted one per call by OnWhoIsNaughty.
            MonitorData.Instance.AddAction(MonitorDataEventType.WhoIsNaughty, OnWhoIsNaughty);
        }
        if (achievementXMLData[AchievementName.TurretExpert] < achievementJsonData[AchievementName.TurretExpert].value) {
            // TowerSpecialist events trigger a full recount from the lab data rather than an
            // increment.
            MonitorData.Instance.AddAction(MonitorDataEventType.TowerSpecialist, OnTowerSpecialist);
        }
        if (achievementXMLData[AchievementName.Ted] < achievementJsonData[AchievementName.Ted].value) {
            // Ted, PoisonousPerfume, BeCarefulWithJack and TakeYouHome all listen to UseAchiBuild,
            // and each handler filters on the name it receives. Because the four names differ, a
            // single event advances at most one of them.
            MonitorData.Instance.AddAction(MonitorDataEventType.UseAchiBuild, OnTeedyBear);
        }
        if (achievementXMLData[AchievementName.PoisonousPerfume] < achievementJsonData[AchievementName.PoisonousPerfume].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.UseAchiBuild, OnThePerfumeIsToxic);
        }
        if (achievementXMLData[AchievementName.BeCarefulWithJack] < achievementJsonData[AchievementName.BeCarefulWithJack].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.UseAchiBuild, OnLookOutJack);
        }
        if (achievementXMLData[AchievementName.TakeYouHome] < achievementJsonData[AchievementName.TakeYouHome].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.UseAchiBuild, OnWecomeHome);
        }
        if (achievementXMLData[AchievementName.TheStrongScarecrow] < achievementJsonData[AchievementName.TheStrongScarecrow].value) {
            // TheStrongScarecrow events carry an amount that is added to the counter rather than
            // counted once.
            MonitorData.Instance.AddAction(MonitorDataEventType.TheStrongScarecrow, OnTheStrongScarecrow);
        }
        if (achievementXMLData[AchievementName.FreezeTheGhost] < achievementJsonData[AchievementName.FreezeTheGhost].value) {
            // FreezeTheGhost events are counted one per call by OnFreezeTheGhost.
            MonitorData.Instance.AddAction(MonitorDataEventType.FreezeTheGhost, OnFreezeTheGhost);
        }
    }

    /// <summary>
    /// 冻住幽灵 监听
    /// </summary>
    void OnFreezeTheGhost() {
        // The counter rises by exactly one per event, so the equality test below fires once, as it
        // reaches the target.
        AchiValue[AchievementName.FreezeTheGhost]++;
        // For example, saved 4 with target 6: the first event after Init gives 5 and does nothing,
        // and the second gives 6 and unlocks.
        if (AchiValue[AchievementName.FreezeTheGhost] == achievementJsonData[AchievementName.FreezeTheGhost].value) {
            // Saves immediately, so the unlock is stored even if the component is never destroyed
            // normally.
            XmlOperation.SaveAchievementDataXML(AchievementName.FreezeTheGhost, AchiValue[AchievementName.FreezeTheGhost]);
            // Adds a red-tip entry for the Achievement scene, keyed by the achievement's enum name
            // as a string.
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.FreezeTheGhost.ToString());
            // DisplayTips builds the text from the JSON content and loads the matching sprite by
            // the same enum name.
            DisplayTips(AchievementName.FreezeTheGhost);
            // After removal, later freeze events no longer reach this method, and AchiValue keeps
            // the target value for the batch save.
            MonitorData.Instance.RemoveAction(MonitorDataEventType.FreezeTheGhost, OnFreezeTheGhost);
        }
    }
    /// <summary>
    /// 攻击力最强的稻草人 监听
    /// </summary>
    /// <param name="value"></param>
    void OnTheStrongScarecrow(int value) {
        //此处value为成就提供，原始数值在后。
        AchiValue[AchievementName.TheStrongScarecrow] += value;
        // The value is added rather than counted once, so the unlock fires when the sum reaches
        // or passes the target. For example, target 10 with a current sum of 8 unlocks on +2 or
        // on +3.
        if (AchiValue[AchievementName.TheStrongScarecrow] >= achievementJsonData[AchievementName.TheStrongScarecrow].value) {
            // Saves the sum as it stands, which can be above the target: 8 plus 3 with a target of
            // 10 saves 11.
            XmlOperation.SaveAchievementDataXML(AchievementName.TheStrongScarecrow, AchiValue[AchievementName.TheStrongScarecrow]);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.TheStrongScarecrow.ToString());
            DisplayTips(AchievementName.TheStrongScarecrow);
            // The counter keeps the unlocked sum, so OnSummarizeLevel writes the same number again
            // when the component is destroyed.
            MonitorData.Instance.RemoveAction(MonitorDataEventType.TheStrongScarecrow, OnTheStrongScarecrow);
        }
    }
    /// <summary>
    /// 送你回家 监听
    /// </summary>
    /// <param name="theName"></param>
    void OnWecomeHome(string theName) {
        // Every UseAchiBuild event reaches all four building handlers. This one returns unless the
        // name is exactly "Portal", and C# string inequality is an ordinal, case-sensitive
        // comparison.
        if (theName != "Portal") {
            return;
        }
        // Names other than "Portal" leave the counter unchanged.
        AchiValue[AchievementName.TakeYouHome]++;

        // For example, saved 0 with target 3: the third Portal event makes the counter 3 and
        // unlocks.
        if (AchiValue[AchievementName.TakeYouHome] == achievementJsonData[AchievementName.TakeYouHome].value) {
            // The saved value equals the target, so the next Init finds saved progress not below
            // the target and skips this subscription.
            XmlOperation.SaveAchievementDataXML(AchievementName.TakeYouHome, AchiValue[AchievementName.TakeYouHome]);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.TakeYouHome.ToString());
            DisplayTips(AchievementName.TakeYouHome);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.UseMissionBuild, OnWecomeHome);
        }
    }
    /// <summary>
    /// 留意杰克 监听
    /// </summary>
    /// <param name="theName"></param>
    void OnLookOutJack(string theName) {
        // Only "Jack" advances BeCarefulWithJack. Other names return early and are handled by the
        // sibling handlers subscribed to the same event.
        if (theName != "Jack") {
            return;
        }
        // Counts one per matching build event, whatever else the event carries.
        AchiValue[AchievementName.BeCarefulWithJack]++;

        // For example, saved 1 with target 2: the first Jack event after Init completes the
        // achievement.
        if (AchiValue[AchievementName.BeCarefulWithJack] == achievementJsonData[AchievementName.BeCarefulWithJack].value) {
            XmlOperation.SaveAchievementDataXML(AchievementName.BeCarefulWithJack, AchiValue[AchievementName.BeCarefulWithJack]);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.BeCarefulWithJack.ToString());
            DisplayTips(AchievementName.BeCarefulWithJack);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.UseMissionBuild, OnLookOutJack);
        }
    }
    /// <summary>
    /// 香水有毒 监听
    /// </summary>
    /// <param name="theName"></param>
    void OnThePerfumeIsToxic(string theName) {
        // Filters on "Perfume". Anything else returns without touching the counter.
        if (theName != "Perfume") {
            return;
        }
        // The counter starts from the saved progress that GetValue copied in.
        AchiValue[AchievementName.PoisonousPerfume]++;
        
        // Equality is enough here because the counter moves in steps of one. With target 4,
        // exactly the event that makes it 4 unlocks.
        if (AchiValue[AchievementName.PoisonousPerfume] == achievementJsonData[AchievementName.PoisonousPerfume].value) {
            XmlOperation.SaveAchievementDataXML(AchievementName.PoisonousPerfume, AchiValue[AchievementName.PoisonousPerfume]);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.PoisonousPerfume.ToString());
            DisplayTips(AchievementName.PoisonousPerfume);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.UseMissionBuild, OnThePerfumeIsToxic);
        }
    }
    /// <summary>
    /// 泰迪的白日梦 监听
    /// </summary>
    /// <param name="theName"></param>
    void OnTeedyBear(string theName) {
        // Filters on "Teddy", while the counter itself is stored under AchievementName.Ted.
        if (theName != "Teddy") {
            return;
        }
        // Counts one per Teddy build event.
        AchiValue[AchievementName.Ted]++;
        // For example, saved 2 with target 3: the next Teddy event unlocks and saves 3.
        if (AchiValue[AchievementName.Ted] == achievementJsonData[AchievementName.Ted].value) {
            XmlOperation.SaveAchievementDataXML(AchievementName.Ted, AchiValue[AchievementName.Ted]);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.Ted.ToString());
            DisplayTips(AchievementName.Ted);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.UseMissionBuild, OnTeedyBear);
        }
    }
    /// <summary>
    /// 炮台专家 监听
    /// </summary>
    /// <param name="value"></param>
    void OnTowerSpecialist(int value) {
        // The int argument is not used. Each event reloads the lab data from XML and recounts from
        // scratch.
        var data = XmlOperation.LoadLabInfo();
        // The Dictionary indexer throws KeyNotFoundException if the lab data has no TowerItem
        // entry.
        Dictionary<ItemName, int> data2 = data[LabType.TowerItem];
        int num= 0;
        // Counts the tower items whose stored number is above zero. For example, {A: 2, B: 0, C:
        // 1} gives 2.
        foreach (var item in data2.Keys) {
            if (data2[item] > 0) {
                num++;
            }
        }
        // Overwrites the counter instead of adding to it, so the value seeded by GetValue is
        // replaced by the fresh count.
        AchiValue[AchievementName.TurretExpert] = num;
        // Unlocks when the recount equals the target. For example, five items above zero with a
        // target of 5 unlocks.
        if (AchiValue[AchievementName.TurretExpert] == achievementJsonData[AchievementName.TurretExpert].value) {
            XmlOperation.SaveAchievementDataXML(AchievementName.TurretExpert, AchiValue[AchievementName.TurretExpert]);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.TurretExpert.ToString());
            DisplayTips(AchievementName.TurretExpert);
            // Because AchiValue holds the latest recount, the batch save on destroy writes that
            // count even when the target was not reached.
            MonitorData.Instance.RemoveAction(MonitorDataEventType.TowerSpecialist, OnTowerSpecialist);
        }
    }
    /// <summary>
    /// 主角登场 监听
    /// </summary>
    /// <param name="killer"></param>
    /// <param name="beKiller"></param>
    /// <param name="paramsList"></param>
    void OnHeroAppeared(GameObject killer, GameObject beKiller, params object[] paramsList) {
        // Only the killer's GameObject name is checked, and the killed object and paramsList are
        // ignored. A name that differs from "SAM" in any character does not count.
        if (killer.name == "SAM") {//如果击杀者主角
            // Saves a fixed progress of 1 rather than the JSON target, and nothing is counted in
            // AchiValue.
            XmlOperation.SaveAchievementDataXML(AchievementName.TheHeroAppear, 1);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.TheHeroAppear.ToString());
            DisplayTips(AchievementName.TheHeroAppear);
            // Once removed, later KillEnemy events no longer call this method during the session.
            MonitorData.Instance.RemoveAction(MonitorDataEventType.KillEnemy, OnHeroAppeared);
        }
    }
    /// <summary>
    /// 礼包达人 监听
    /// </summary>
    void OnGetTreasure() {
        // Counts every GetTreasureBox event, with no data to filter on.
        AchiValue[AchievementName.TheKingofTreasureHunter]++;
        // For example, saved 9 with target 10: the first box after Init unlocks and saves 10.
        if (AchiValue[AchievementName.TheKingofTreasureHunter] == achievementJsonData[AchievementName.TheKingofTreasureHunter].value) {
            XmlOperation.SaveAchievementDataXML(AchievementName.TheKingofTreasureHunter, AchiValue[AchievementName.TheKingofTreasureHunter]);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.TheKingofTreasureHunter.ToString());
            DisplayTips(AchievementName.TheKingofTreasureHunter);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.GetTreasureBox, OnGetTreasure);
        }
    }
    /// <summary>
    /// 谁是捣蛋鬼 监听
    /// </summary>
    void OnWhoIsNaughty() {
        // Each WhoIsNaughty event adds exactly one.
        AchiValue[AchievementName.WhoIsTheTroubleMaker]++;
        // Unlocks on the event that makes the counter equal to the target, then stops listening.
        if (AchiValue[AchievementName.WhoIsTheTroubleMaker] == achievementJsonData[AchievementName.WhoIsTheTroubleMaker].value) {
            XmlOperation.SaveAchievementDataXML(AchievementName.WhoIsTheTroubleMaker, AchiValue[AchievementName.WhoIsTheTroubleMaker]);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.WhoIsTheTroubleMaker.ToString());
            DisplayTips(AchievementName.WhoIsTheTroubleMaker);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.WhoIsNaughty, OnWhoIsNaughty);
        }
    }

    #region  关卡专属成就 
    /// <summary>
    /// 关卡0专属成就
    /// </summary>
    void Level1Action() {
        // Runs when CurrLevel is 0. Exactly one master achievement can be subscribed, chosen by
        // diff, and a difficulty other than normal, challenge or easy subscribes none.
        if (diff == GameDifficulty.normal) {
            // All three master variants listen on MissionZero, but only the one matching diff is
            // ever added within a session.
            if (achievementXMLData[AchievementName.StageMaster1] < achievementJsonData[AchievementName.StageMaster1].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster1);
            }
        } else if (diff == GameDifficulty.challenge) {
            // Challenge difficulty tracks its own master achievement, with its own saved progress.
            if (achievementXMLData[AchievementName.ChallengeMaster1] < achievementJsonData[AchievementName.ChallengeMaster1].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster1);
            }
        } else if (diff == GameDifficulty.easy) {
            // Easy difficulty likewise has a separate master entry.
            if (achievementXMLData[AchievementName.CasualMaster1] < achievementJsonData[AchievementName.CasualMaster1].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster1);
            }
        }
        // ChestStage1 listens on MissionFirst. Later levels put their own handlers on the same
        // event type, so which achievement a MissionFirst event completes depends on CurrLevel.
        if (achievementXMLData[AchievementName.ChestStage1] < achievementJsonData[AchievementName.ChestStage1].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ChestStage1);
        }
        // FullFirepower is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.FullFirepower] < achievementJsonData[AchievementName.FullFirepower].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, FullFirepower);
        }
    }
    /// <summary>
    /// 第一关宝箱追踪者 监听
    /// </summary>
    void ChestStage1() {
        // One-shot handlers store the JSON target itself as progress. On the next Init, the saved
        // value equals the target and the strict below-target check skips the subscription.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChestStage1, achievementJsonData[AchievementName.ChestStage1].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChestStage1.ToString());
        DisplayTips(AchievementName.ChestStage1);
        // Removal right after the unlock stops a second MissionFirst event in the same session
        // from saving and showing the tip again.
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ChestStage1);
    }
    /// <summary>
    /// 满载火力 监听
    /// </summary>
    void FullFirepower() {
        // The first MissionSecond event completes this achievement, with no condition checked
        // here.
        XmlOperation.SaveAchievementDataXML(AchievementName.FullFirepower, achievementJsonData[AchievementName.FullFirepower].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.FullFirepower.ToString());
        DisplayTips(AchievementName.FullFirepower);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, FullFirepower);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster1() {
        // Completes the normal-difficulty master for the first level on the first MissionZero
        // event.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster1, achievementJsonData[AchievementName.StageMaster1].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster1.ToString());
        DisplayTips(AchievementName.StageMaster1);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster1);
    }
    /// <summary>
    /// 挑战难度下，第一关通关成就
    /// </summary>
    void ChallengeMaster1() {
        // Subscribed only under challenge difficulty, so it fires only in those sessions.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster1, achievementJsonData[AchievementName.ChallengeMaster1].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster1.ToString());
        DisplayTips(AchievementName.ChallengeMaster1);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster1);
    }
    /// <summary>
    /// 简易难度下，第一关通关成就
    /// </summary>
    void CasualMaster1() {
        // Subscribed only under easy difficulty, and it saves that variant's target.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster1, achievementJsonData[AchievementName.CasualMaster1].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster1.ToString());
        DisplayTips(AchievementName.CasualMaster1);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster1);
    }

    #region 第二关
    /// <summary>
    /// 关卡1专属成就
    /// </summary>
    void Level2Action() {
        // Runs when CurrLevel is 1. It follows the same pattern as Level1Action, with this level's
        // master, chest and Ubiquity achievements.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster2] < achievementJsonData[AchievementName.StageMaster2].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster2);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster2] < achievementJsonData[AchievementName.ChallengeMaster2].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster2);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster2] < achievementJsonData[AchievementName.CasualMaster2].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster2);
            }
        }
        // ChestStage2 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ChestStage2] < achievementJsonData[AchievementName.ChestStage2].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ChestStage2);
        }
        // Ubiquity takes the MissionSecond slot for this level.
        if (achievementXMLData[AchievementName.Ubiquity] < achievementJsonData[AchievementName.Ubiquity].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, Ubiquity);
        }
    }
    /// <summary>
    /// 第二关宝箱追踪者 监听
    /// </summary>
    void ChestStage2() {
        // Saves the target as progress, which marks the achievement complete for every later Init.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChestStage2, achievementJsonData[AchievementName.ChestStage2].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChestStage2.ToString());
        DisplayTips(AchievementName.ChestStage2);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ChestStage2);
    }
    /// <summary>
    /// 无孔不入 监听
    /// </summary>
    void Ubiquity() {
        // Fires on the first MissionSecond event and then unsubscribes.
        XmlOperation.SaveAchievementDataXML(AchievementName.Ubiquity, achievementJsonData[AchievementName.Ubiquity].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.Ubiquity.ToString());
        DisplayTips(AchievementName.Ubiquity);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, Ubiquity);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster2() {
        // Normal-difficulty master for the second level, completed by MissionZero.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster2, achievementJsonData[AchievementName.StageMaster2].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster2.ToString());
        DisplayTips(AchievementName.StageMaster2);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster2);
    }
    /// <summary>
    /// 挑战难度下，第二关通关成就
    /// </summary>
    void ChallengeMaster2() {
        // Challenge-difficulty master for the second level, completed by MissionZero.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster2, achievementJsonData[AchievementName.ChallengeMaster2].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster2.ToString());
        DisplayTips(AchievementName.ChallengeMaster2);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster2);
    }
    /// <summary>
    /// 简易难度下，第二关通关成就
    /// </summary>
    void CasualMaster2() {
        // Easy-difficulty master for the second level, completed by MissionZero.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster2, achievementJsonData[AchievementName.CasualMaster2].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster2.ToString());
        DisplayTips(AchievementName.CasualMaster2);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster2);
    }
    #endregion

    #region 第三关
    /// <summary>
    /// 关卡2专属成就
    /// </summary>
    void Level3Action() {
        // Runs when CurrLevel is 2. Besides the usual three slots, it subscribes AlcoholicsBottles
        // on its own DrunkardWineBox event.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster3] < achievementJsonData[AchievementName.StageMaster3].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster3);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster3] < achievementJsonData[AchievementName.ChallengeMaster3].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster3);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster3] < achievementJsonData[AchievementName.CasualMaster3].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster3);
            }
        }
        // This achievement uses a dedicated event type rather than MissionFirst or MissionSecond.
        if (achievementXMLData[AchievementName.AlcoholicsBottles] < achievementJsonData[AchievementName.AlcoholicsBottles].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.DrunkardWineBox, OnDrunkardWineBox);
        }
        // ChestStage3 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ChestStage3] < achievementJsonData[AchievementName.ChestStage3].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ChestStage3);
        }
        // CollectGarbage is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.CollectGarbage] < achievementJsonData[AchievementName.CollectGarbage].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, CollectGarbage);
        }
    }
    /// <summary>
    /// 醉鬼的酒瓶
    /// </summary>
    void OnDrunkardWineBox() {
        // The handler name differs from the achievement it saves: it completes AlcoholicsBottles
        // on the first DrunkardWineBox event.
        XmlOperation.SaveAchievementDataXML(AchievementName.AlcoholicsBottles, achievementJsonData[AchievementName.AlcoholicsBottles].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.AlcoholicsBottles.ToString());
        DisplayTips(AchievementName.AlcoholicsBottles);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.DrunkardWineBox, OnDrunkardWineBox);
    }
    /// <summary>
    /// 第三关宝箱追踪者 监听
    /// </summary>
    void ChestStage3() {
        // Saves the ChestStage3 target and shows its tip on the first MissionFirst event.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChestStage3, achievementJsonData[AchievementName.ChestStage3].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChestStage3.ToString());
        DisplayTips(AchievementName.ChestStage3);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ChestStage3);
    }
    /// <summary>
    /// 收集垃圾
    /// </summary>
    void CollectGarbage() {
        // Completes CollectGarbage on the first MissionSecond event.
        XmlOperation.SaveAchievementDataXML(AchievementName.CollectGarbage, achievementJsonData[AchievementName.CollectGarbage].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CollectGarbage.ToString());
        DisplayTips(AchievementName.CollectGarbage);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, CollectGarbage);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster3() {
        // Normal-difficulty master for the third level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster3, achievementJsonData[AchievementName.StageMaster3].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster3.ToString());
        DisplayTips(AchievementName.StageMaster3);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster3);
    }
    /// <summary>
    /// 挑战难度下，第三关通关成就
    /// </summary>
    void ChallengeMaster3() {
        // Challenge-difficulty master for the third level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster3, achievementJsonData[AchievementName.ChallengeMaster3].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster3.ToString());
        DisplayTips(AchievementName.ChallengeMaster3);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster3);
    }
    /// <summary>
    /// 简易难度下，第三关通关成就
    /// </summary>
    void CasualMaster3() {
        // Easy-difficulty master for the third level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster3, achievementJsonData[AchievementName.CasualMaster3].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster3.ToString());
        DisplayTips(AchievementName.CasualMaster3);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster3);
    }
    #endregion

    #region 第四关
    /// <summary>
    /// 关卡3专属成就
    /// </summary>
    void Level4Action() {
        // Runs when CurrLevel is 3. PathBlocking has its own event, while ThiefStage4 and
        // TheBestPartner use MissionFirst and MissionSecond.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster4] < achievementJsonData[AchievementName.StageMaster4].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster4);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster4] < achievementJsonData[AchievementName.ChallengeMaster4].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster4);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster4] < achievementJsonData[AchievementName.CasualMaster4].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster4);
            }
        }
        // PathToTheBlockade is listened to only in this level.
        if (achievementXMLData[AchievementName.PathBlocking] < achievementJsonData[AchievementName.PathBlocking].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.PathToTheBlockade, OnPathToTheBlockade);
        }
        // ThiefStage4 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ThiefStage4] < achievementJsonData[AchievementName.ThiefStage4].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ThiefStage4);
        }
        // TheBestPartner is handled by OnBestPartner on MissionSecond.
        if (achievementXMLData[AchievementName.TheBestPartner] < achievementJsonData[AchievementName.TheBestPartner].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, OnBestPartner);
        }
    }
    /// <summary>
    /// 第四关起点的小偷 监听
    /// </summary>
    void ThiefStage4() {
        // Completes ThiefStage4 with its JSON target as saved progress.
        XmlOperation.SaveAchievementDataXML(AchievementName.ThiefStage4, achievementJsonData[AchievementName.ThiefStage4].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ThiefStage4.ToString());
        DisplayTips(AchievementName.ThiefStage4);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ThiefStage4);
    }
    /// <summary>
    /// 最佳拍档
    /// </summary>
    void OnBestPartner() {
        // Saves TheBestPartner on the first MissionSecond event of this level.
        XmlOperation.SaveAchievementDataXML(AchievementName.TheBestPartner, achievementJsonData[AchievementName.TheBestPartner].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.TheBestPartner.ToString());
        DisplayTips(AchievementName.TheBestPartner);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, OnBestPartner);
    }
    /// <summary>
    /// 断路者 监听
    /// </summary>
    void OnPathToTheBlockade() {
        // Completes PathBlocking on the first PathToTheBlockade event and removes itself from that
        // event.
        XmlOperation.SaveAchievementDataXML(AchievementName.PathBlocking, achievementJsonData[AchievementName.PathBlocking].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.PathBlocking.ToString());
        DisplayTips(AchievementName.PathBlocking);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.PathToTheBlockade, OnPathToTheBlockade);
    }
    ///<summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster4() {
        // Normal-difficulty master for the fourth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster4, achievementJsonData[AchievementName.StageMaster4].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster4.ToString());
        DisplayTips(AchievementName.StageMaster4);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster4);
    }
    /// <summary>
    /// 挑战难度下，第四关通关成就
    /// </summary>
    void ChallengeMaster4() {
        // Challenge-difficulty master for the fourth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster4, achievementJsonData[AchievementName.ChallengeMaster4].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster4.ToString());
        DisplayTips(AchievementName.ChallengeMaster4);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster4);
    }
    /// <summary>
    /// 简易难度下，第四关通关成就
    /// </summary>
    void CasualMaster4() {
        // Easy-difficulty master for the fourth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster4, achievementJsonData[AchievementName.CasualMaster4].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster4.ToString());
        DisplayTips(AchievementName.CasualMaster4);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster4);
    }
    #endregion

    #region 第五关
    /// <summary>
    /// 关卡4专属成就
    /// </summary>
    void Level5Action() {
        // Runs when CurrLevel is 4. SweepTheGrave is driven by KillBoss with a name filter rather
        // than by a mission slot.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster5] < achievementJsonData[AchievementName.StageMaster5].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster5);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster5] < achievementJsonData[AchievementName.ChallengeMaster5].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster5);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster5] < achievementJsonData[AchievementName.CasualMaster5].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster5);
            }
        }
        // The handler stays subscribed through non-matching boss kills until the right name
        // arrives.
        if (achievementXMLData[AchievementName.SweepTheGrave] < achievementJsonData[AchievementName.SweepTheGrave].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.KillBoss, OnKillWerewolf);
        }
        // ChestStage5 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ChestStage5] < achievementJsonData[AchievementName.ChestStage5].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ChestStage5);
        }
        // AllDone is handled by OnAllDoen on MissionSecond.
        if (achievementXMLData[AchievementName.AllDone] < achievementJsonData[AchievementName.AllDone].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, OnAllDoen);
        }
    }
    /// <summary>
    /// 大扫除 监听 杀死狼人
    /// </summary>
    void OnKillWerewolf(string theName) {
        // KillBoss passes a boss name, and only "Werewolf" completes SweepTheGrave. Any other name
        // leaves the handler subscribed for later kills.
        if(theName == "Werewolf") {
            XmlOperation.SaveAchievementDataXML(AchievementName.SweepTheGrave, achievementJsonData[AchievementName.SweepTheGrave].value);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.SweepTheGrave.ToString());
            DisplayTips(AchievementName.SweepTheGrave);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.KillBoss, OnKillWerewolf);
        }
    }
    /// <summary>
    /// 第五关宝箱追踪者 监听
    /// </summary>
    void ChestStage5() {
        // Completes ChestStage5 on the first MissionFirst event.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChestStage5, achievementJsonData[AchievementName.ChestStage5].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChestStage5.ToString());
        DisplayTips(AchievementName.ChestStage5);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ChestStage5);
    }
    /// <summary>
    /// 完成!监听
    /// </summary>
    void OnAllDoen() {
        // Completes AllDone on the first MissionSecond event.
        XmlOperation.SaveAchievementDataXML(AchievementName.AllDone, achievementJsonData[AchievementName.AllDone].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.AllDone.ToString());
        DisplayTips(AchievementName.AllDone);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, OnAllDoen);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster5() {
        // Normal-difficulty master for the fifth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster5, achievementJsonData[AchievementName.StageMaster5].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster5.ToString());
        DisplayTips(AchievementName.StageMaster5);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster5);
    }
    /// <summary>
    /// 挑战难度下，第五关通关成就
    /// </summary>
    void ChallengeMaster5() {
        // Challenge-difficulty master for the fifth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster5, achievementJsonData[AchievementName.ChallengeMaster5].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster5.ToString());
        DisplayTips(AchievementName.ChallengeMaster5);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster5);
    }
    /// <summary>
    /// 简易难度下，第五关通关成就
    /// </summary>
    void CasualMaster5() {
        // Easy-difficulty master for the fifth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster5, achievementJsonData[AchievementName.CasualMaster5].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster5.ToString());
        DisplayTips(AchievementName.CasualMaster5);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster5);
    }
    #endregion


    #region 第六关
    /// <summary>
    /// 关卡5专属成就
    /// </summary>
    void Level6Action() {
        // Runs when CurrLevel is 5. It is the only level that subscribes a counting achievement,
        // HumansGoodFriends.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster6] < achievementJsonData[AchievementName.StageMaster6].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster6);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster6] < achievementJsonData[AchievementName.ChallengeMaster6].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster6);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster6] < achievementJsonData[AchievementName.CasualMaster6].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster6);
            }
        }
        // The counter comes from AchiValue, which GetValue seeded from saved progress.
        if (achievementXMLData[AchievementName.HumansGoodFriends] < achievementJsonData[AchievementName.HumansGoodFriends].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.GoodFriendsOfHumanBeings, OnGoodFriendsOfHumanBeings);
        }
        // ChestStage6 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ChestStage6] < achievementJsonData[AchievementName.ChestStage6].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ChestStage6);
        }
        // ScarecrowStage6 is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.ScarecrowStage6] < achievementJsonData[AchievementName.ScarecrowStage6].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, ScarecrowStage6);
        }
    }
    /// <summary>
    /// 人类的好伙伴 监听
    /// </summary>
    void OnGoodFriendsOfHumanBeings() {
        // Adds one per GoodFriendsOfHumanBeings event, but only within this level, since no other
        // level subscribes it.
        AchiValue[AchievementName.HumansGoodFriends]++;
        // For example, saved 0 with target 3: three events in this level unlock it.
        if (AchiValue[AchievementName.HumansGoodFriends] == achievementJsonData[AchievementName.HumansGoodFriends].value) {
            // The only place this achievement's progress is written, because OnSummarizeLevel
            // removes its key before the batch save.
            XmlOperation.SaveAchievementDataXML(AchievementName.HumansGoodFriends, AchiValue[AchievementName.HumansGoodFriends]);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.HumansGoodFriends.ToString());
            DisplayTips(AchievementName.HumansGoodFriends);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.GoodFriendsOfHumanBeings, OnGoodFriendsOfHumanBeings);
        }
    }
    /// <summary>
    /// 第六关宝箱追踪者 监听
    /// </summary>
    void ChestStage6() {
        // Completes ChestStage6 on the first MissionFirst event.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChestStage6, achievementJsonData[AchievementName.ChestStage6].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChestStage6.ToString());
        DisplayTips(AchievementName.ChestStage6);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ChestStage6);
    }
    /// <summary>
    /// 冰雪稻草人 监听
    /// </summary>
    void ScarecrowStage6() {
        // Completes ScarecrowStage6 on the first MissionSecond event.
        XmlOperation.SaveAchievementDataXML(AchievementName.ScarecrowStage6, achievementJsonData[AchievementName.ScarecrowStage6].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ScarecrowStage6.ToString());
        DisplayTips(AchievementName.ScarecrowStage6);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, ScarecrowStage6);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster6() {
        // Normal-difficulty master for the sixth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster6, achievementJsonData[AchievementName.StageMaster6].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster6.ToString());
        DisplayTips(AchievementName.StageMaster6);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster6);
    }
    /// <summary>
    /// 挑战难度下，第六关通关成就
    /// </summary>
    void ChallengeMaster6() {
        // Challenge-difficulty master for the sixth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster6, achievementJsonData[AchievementName.ChallengeMaster6].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster6.ToString());
        DisplayTips(AchievementName.ChallengeMaster6);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster6);
    }
    /// <summary>
    /// 简易难度下，第六关通关成就
    /// </summary>
    void CasualMaster6() {
        // Easy-difficulty master for the sixth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster6, achievementJsonData[AchievementName.CasualMaster6].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster6.ToString());
        DisplayTips(AchievementName.CasualMaster6);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster6);
    }
    #endregion

    #region 第七关
    /// <summary>
    /// 关卡6专属成就
    /// </summary>
    void Level7Action() {
        // Runs when CurrLevel is 6. It has only the master slot plus ThiefStage7 and Kaboom.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster7] < achievementJsonData[AchievementName.StageMaster7].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster7);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster7] < achievementJsonData[AchievementName.ChallengeMaster7].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster7);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster7] < achievementJsonData[AchievementName.CasualMaster7].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster7);
            }
        }
        // ThiefStage7 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ThiefStage7] < achievementJsonData[AchievementName.ThiefStage7].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ThiefStage7);
        }
        // Kaboom is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.Kaboom] < achievementJsonData[AchievementName.Kaboom].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, Kaboom);
        }
    }
    /// <summary>
    /// 第七关起点小偷 监听
    /// </summary>
    void ThiefStage7() {
        // Saves ThiefStage7 as complete and shows its tip.
        XmlOperation.SaveAchievementDataXML(AchievementName.ThiefStage7, achievementJsonData[AchievementName.ThiefStage7].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ThiefStage7.ToString());
        DisplayTips(AchievementName.ThiefStage7);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ThiefStage7);
    }

    /// <summary>
    /// 轰轰烈烈 监听
    /// </summary>
    void Kaboom() {
        // Completes Kaboom on the first MissionSecond event.
        XmlOperation.SaveAchievementDataXML(AchievementName.Kaboom, achievementJsonData[AchievementName.Kaboom].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.Kaboom.ToString());
        DisplayTips(AchievementName.Kaboom);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, Kaboom);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster7() {
        // Normal-difficulty master for the seventh level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster7, achievementJsonData[AchievementName.StageMaster7].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster7.ToString());
        DisplayTips(AchievementName.StageMaster7);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster7);
    }
    /// <summary>
    /// 挑战难度下，第七关通关成就
    /// </summary>
    void ChallengeMaster7() {
        // Challenge-difficulty master for the seventh level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster7, achievementJsonData[AchievementName.ChallengeMaster7].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster7.ToString());
        DisplayTips(AchievementName.ChallengeMaster7);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster7);
    }
    /// <summary>
    /// 简易难度下，第七关通关成就
    /// </summary>
    void CasualMaster7() {
        // Easy-difficulty master for the seventh level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster7, achievementJsonData[AchievementName.CasualMaster7].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster7.ToString());
        DisplayTips(AchievementName.CasualMaster7);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster7);
    }
    #endregion

    #region 第八关
    /// <summary>
    /// 关卡7专属成就
    /// </summary>
    void Level8Action() {
        // Runs when CurrLevel is 7, with ChestStage8 on MissionFirst and TedParty on
        // MissionSecond.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster8] < achievementJsonData[AchievementName.StageMaster8].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster8);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster8] < achievementJsonData[AchievementName.ChallengeMaster8].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster8);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster8] < achievementJsonData[AchievementName.CasualMaster8].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster8);
            }
        }
        // ChestStage8 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ChestStage8] < achievementJsonData[AchievementName.ChestStage8].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ChestStage8);
        }       
        // TedParty is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.TedParty] < achievementJsonData[AchievementName.TedParty].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, TedParty);
        }
    }

    /// <summary>
    /// 第八关宝箱追踪者 监听
    /// </summary>
    void ChestStage8() {
        // Completes ChestStage8 on the first MissionFirst event.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChestStage8, achievementJsonData[AchievementName.ChestStage8].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChestStage8.ToString());
        DisplayTips(AchievementName.ChestStage8);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ChestStage8);
    }
    /// <summary>
    /// 泰迪的平静日常
    /// </summary>
    void TedParty() {
        // Completes TedParty on the first MissionSecond event.
        XmlOperation.SaveAchievementDataXML(AchievementName.TedParty, achievementJsonData[AchievementName.TedParty].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.TedParty.ToString());
        DisplayTips(AchievementName.TedParty);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, TedParty);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster8() {
        // Normal-difficulty master for the eighth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster8, achievementJsonData[AchievementName.StageMaster8].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster8.ToString());
        DisplayTips(AchievementName.StageMaster8);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster8);
    }
    /// <summary>
    /// 挑战难度下，第八关通关成就
    /// </summary>
    void ChallengeMaster8() {
        // Challenge-difficulty master for the eighth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster8, achievementJsonData[AchievementName.ChallengeMaster8].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster8.ToString());
        DisplayTips(AchievementName.ChallengeMaster8);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster8);
    }
    /// <summary>
    /// 简易难度下，第八关通关成就
    /// </summary>
    void CasualMaster8() {
        // Easy-difficulty master for the eighth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster8, achievementJsonData[AchievementName.CasualMaster8].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster8.ToString());
        DisplayTips(AchievementName.CasualMaster8);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster8);
    }
    #endregion

    #region 第九关
    /// <summary>
    /// 关卡8专属成就
    /// </summary>
    void Level9Action() {
        // Runs when CurrLevel is 8, with ThiefStage9 on MissionFirst and Surprise on
        // MissionSecond.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster9] < achievementJsonData[AchievementName.StageMaster9].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster9);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster9] < achievementJsonData[AchievementName.ChallengeMaster9].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster9);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster9] < achievementJsonData[AchievementName.CasualMaster9].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster9);
            }
        }
        // ThiefStage9 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ThiefStage9] < achievementJsonData[AchievementName.ThiefStage9].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ThiefStage9);
        }
        // Surprise is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.Surprise] < achievementJsonData[AchievementName.Surprise].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, Surprise);
        }
    }
    /// <summary>
    /// 第九关宝箱追踪者 监听
    /// </summary>
    void ThiefStage9() {
        // Saves ThiefStage9 with its target value.
        XmlOperation.SaveAchievementDataXML(AchievementName.ThiefStage9, achievementJsonData[AchievementName.ThiefStage9].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ThiefStage9.ToString());
        DisplayTips(AchievementName.ThiefStage9);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ThiefStage9);
    }
    /// <summary>
    /// 划过灵魂的方块 监听
    /// </summary>
    void Surprise() {
        // Completes Surprise on the first MissionSecond event.
        XmlOperation.SaveAchievementDataXML(AchievementName.Surprise, achievementJsonData[AchievementName.Surprise].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.Surprise.ToString());
        DisplayTips(AchievementName.Surprise);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, Surprise);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster9() {
        // Normal-difficulty master for the ninth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster9, achievementJsonData[AchievementName.StageMaster9].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster9.ToString());
        DisplayTips(AchievementName.StageMaster9);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster9);
    }
    /// <summary>
    /// 挑战难度下，第九关通关成就
    /// </summary>
    void ChallengeMaster9() {
        // Challenge-difficulty master for the ninth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster9, achievementJsonData[AchievementName.ChallengeMaster9].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster9.ToString());
        DisplayTips(AchievementName.ChallengeMaster9);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster9);
    }
    /// <summary>
    /// 简易难度下，第九关通关成就
    /// </summary>
    void CasualMaster9() {
        // Easy-difficulty master for the ninth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster9, achievementJsonData[AchievementName.CasualMaster9].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster9.ToString());
        DisplayTips(AchievementName.CasualMaster9);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster9);
    }
    #endregion

    #region 第十关
    /// <summary>
    /// 关卡9专属成就
    /// </summary>
    void Level10Action() {
        // Runs when CurrLevel is 9. It adds a boss kill, an energy threshold on MissionEnergy and
        // TedPartyAgain on MissionSecond.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster10] < achievementJsonData[AchievementName.StageMaster10].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster10);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster10] < achievementJsonData[AchievementName.ChallengeMaster10].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster10);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster10] < achievementJsonData[AchievementName.CasualMaster10].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster10);
            }
        }
        // A separate KillBoss handler from the one in Level5Action, matching a different boss
        // name.
        if (achievementXMLData[AchievementName.BeatDracula] < achievementJsonData[AchievementName.BeatDracula].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.KillBoss, OnKillDracula);
        }
        // MissionEnergy passes a number that SoEasy1 compares with the target.
        if (achievementXMLData[AchievementName.SoEasy1] < achievementJsonData[AchievementName.SoEasy1].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionEnergy, SoEasy1);
        }
        // TedPartyAgain is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.TedPartyAgain] < achievementJsonData[AchievementName.TedPartyAgain].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, TedPartyAgain);
        }
    }
    /// <summary>
    /// 击败德古拉
    /// </summary>
    /// <param name="theName"></param>
    void OnKillDracula(string theName) {
        // Only "Dracula" completes BeatDracula. Any other boss name leaves the handler subscribed.
        if(theName == "Dracula") {
            XmlOperation.SaveAchievementDataXML(AchievementName.BeatDracula, achievementJsonData[AchievementName.BeatDracula].value);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.BeatDracula.ToString());
            DisplayTips(AchievementName.BeatDracula);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.KillBoss, OnKillDracula);
        }
    }
    /// <summary>
    /// 轻而易举1
    /// </summary>
    /// <param name="value"></param>
    void SoEasy1(int value) {
        // Compares the event value directly with the target instead of accumulating it. With
        // target 3, a value of 3 or 4 unlocks and a value of 2 does not.
        if(value >= achievementJsonData[AchievementName.SoEasy1].value) {
            XmlOperation.SaveAchievementDataXML(AchievementName.SoEasy1, achievementJsonData[AchievementName.SoEasy1].value);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.SoEasy1.ToString());
            DisplayTips(AchievementName.SoEasy1);
        }
        // Runs whether or not the threshold was met, so only the first MissionEnergy event of the
        // level is judged. A failed value of 2 ends the attempt for this session.
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionEnergy, SoEasy1);
    }
    /// <summary>
    /// 泰迪的寂寞时光
    /// </summary>
    void TedPartyAgain() {
        // Completes TedPartyAgain on the first MissionSecond event.
        XmlOperation.SaveAchievementDataXML(AchievementName.TedPartyAgain, achievementJsonData[AchievementName.TedPartyAgain].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.TedPartyAgain.ToString());
        DisplayTips(AchievementName.TedPartyAgain);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, TedPartyAgain);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster10() {
        // Normal-difficulty master for the tenth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster10, achievementJsonData[AchievementName.StageMaster10].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster10.ToString());
        DisplayTips(AchievementName.StageMaster10);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster10);
    }
    /// <summary>
    /// 挑战难度下，第十关通关成就
    /// </summary>
    void ChallengeMaster10() {
        // Challenge-difficulty master for the tenth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster10, achievementJsonData[AchievementName.ChallengeMaster10].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster10.ToString());
        DisplayTips(AchievementName.ChallengeMaster10);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster10);
    }
    /// <summary>
    /// 简易难度下，第十关通关成就
    /// </summary>
    void CasualMaster10() {
        // Easy-difficulty master for the tenth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster10, achievementJsonData[AchievementName.CasualMaster10].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster10.ToString());
        DisplayTips(AchievementName.CasualMaster10);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster10);
    }
    #endregion

    #region 第十一关
    /// <summary>
    /// 关卡10专属成就
    /// </summary>
    void Level11Action() {
        // Runs when CurrLevel is 10: a boss kill, an energy check and Yummi on MissionSecond.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster11] < achievementJsonData[AchievementName.StageMaster11].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster11);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster11] < achievementJsonData[AchievementName.ChallengeMaster11].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster11);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster11] < achievementJsonData[AchievementName.CasualMaster11].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster11);
            }
        }
        // OnKillKing filters KillBoss events on the name "King".
        if (achievementXMLData[AchievementName.BeatTheKingOfGhosts] < achievementJsonData[AchievementName.BeatTheKingOfGhosts].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.KillBoss, OnKillKing);
        }
        // SoEasy2 judges the first MissionEnergy value against its own target.
        if (achievementXMLData[AchievementName.SoEasy2] < achievementJsonData[AchievementName.SoEasy2].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionEnergy, SoEasy2);
        }
        // Yummi is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.Yummi] < achievementJsonData[AchievementName.Yummi].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, Yummi);
        }
    }
    /// <summary>
    /// 击杀幽灵之王监听
    /// </summary>
    void OnKillKing(string theName) {
        // Only "King" completes BeatTheKingOfGhosts, and other names keep it listening.
        if(theName == "King") {
            XmlOperation.SaveAchievementDataXML(AchievementName.BeatTheKingOfGhosts, achievementJsonData[AchievementName.BeatTheKingOfGhosts].value);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.BeatTheKingOfGhosts.ToString());
            DisplayTips(AchievementName.BeatTheKingOfGhosts);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.KillBoss, OnKillKing);
        }
    }
    /// <summary>
    /// 轻而易举2 监听
    /// </summary>
    void SoEasy2(int value) {
        // A single event decides it: a value at or above the target unlocks, saving the target
        // rather than the value received.
        if (value >= achievementJsonData[AchievementName.SoEasy2].value) {
            XmlOperation.SaveAchievementDataXML(AchievementName.SoEasy2, achievementJsonData[AchievementName.SoEasy2].value);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.SoEasy2.ToString());
            DisplayTips(AchievementName.SoEasy2);
        }
        // Unsubscribes after the first MissionEnergy event, whatever the outcome.
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionEnergy, SoEasy2);
    }
    /// <summary>
    /// Yummi!! 监听
    /// </summary>
    void Yummi() {
        // Completes Yummi on the first MissionSecond event.
        XmlOperation.SaveAchievementDataXML(AchievementName.Yummi, achievementJsonData[AchievementName.Yummi].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.Yummi.ToString());
        DisplayTips(AchievementName.Yummi);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, Yummi);
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster11() {
        // Normal-difficulty master for the eleventh level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster11, achievementJsonData[AchievementName.StageMaster11].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster11.ToString());
        DisplayTips(AchievementName.StageMaster11);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster11);
    }
    /// <summary>
    /// 挑战难度下，第十一关通关成就
    /// </summary>
    void ChallengeMaster11() {
        // Challenge-difficulty master for the eleventh level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster11, achievementJsonData[AchievementName.ChallengeMaster11].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster11.ToString());
        DisplayTips(AchievementName.ChallengeMaster11);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster11);
    }
    /// <summary>
    /// 简易难度下，第十一关通关成就
    /// </summary>
    void CasualMaster11() {
        // Easy-difficulty master for the eleventh level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster11, achievementJsonData[AchievementName.CasualMaster11].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster11.ToString());
        DisplayTips(AchievementName.CasualMaster11);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster11);
    }
    #endregion

    #region 第十二关
    /// <summary>
    /// 关卡11专属成就
    /// </summary>
    void Level12Action() {
        // Runs when CurrLevel is 11, with ThiefStage12 on MissionFirst and SuperPerfume on
        // MissionSecond.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster12] < achievementJsonData[AchievementName.StageMaster12].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster12);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster12] < achievementJsonData[AchievementName.ChallengeMaster12].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster12);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster12] < achievementJsonData[AchievementName.CasualMaster12].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster12);
            }
        }
        // ThiefStage12 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ThiefStage12] < achievementJsonData[AchievementName.ThiefStage12].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ThiefStage12);
        }
        // SuperPerfume is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.SuperPerfume] < achievementJsonData[AchievementName.SuperPerfume].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, SuperPerfume);
        }
    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster12() {
        // Normal-difficulty master for the twelfth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster12, achievementJsonData[AchievementName.StageMaster12].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster12.ToString());
        DisplayTips(AchievementName.StageMaster12);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster12);
    }
    /// <summary>
    /// 挑战难度下，第十二关通关成就
    /// </summary>
    void ChallengeMaster12() {
        // Challenge-difficulty master for the twelfth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster12, achievementJsonData[AchievementName.ChallengeMaster12].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster12.ToString());
        DisplayTips(AchievementName.ChallengeMaster12);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster12);
    }
    /// <summary>
    /// 简易难度下，第十二关通关成就
    /// </summary>
    void CasualMaster12() {
        // Easy-difficulty master for the twelfth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster12, achievementJsonData[AchievementName.CasualMaster12].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster12.ToString());
        DisplayTips(AchievementName.CasualMaster12);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster12);
    }
    /// <summary>
    /// 王国宝箱追踪者，监听
    /// </summary>
    void ThiefStage12() {
        // Completes ThiefStage12 on the first MissionFirst event.
        XmlOperation.SaveAchievementDataXML(AchievementName.ThiefStage12, achievementJsonData[AchievementName.ThiefStage12].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ThiefStage12.ToString());
        DisplayTips(AchievementName.ThiefStage12);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ThiefStage12);
    }
    /// <summary>
    /// 超级香水 监听
    /// </summary>
    void SuperPerfume() {
        // Completes SuperPerfume on the first MissionSecond event.
        XmlOperation.SaveAchievementDataXML(AchievementName.SuperPerfume, achievementJsonData[AchievementName.SuperPerfume].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.SuperPerfume.ToString());
        DisplayTips(AchievementName.SuperPerfume);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, SuperPerfume);
    }
    #endregion

    #region 第十三关
    /// <summary>
    /// 关卡12
    /// </summary>
    void Level13Action() {
        // Runs when CurrLevel is 12. It has no MissionFirst listener, and it adds an energy check
        // and SuperBomber.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster13] < achievementJsonData[AchievementName.StageMaster13].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster13);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster13] < achievementJsonData[AchievementName.ChallengeMaster13].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster13);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster13] < achievementJsonData[AchievementName.CasualMaster13].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster13);
            }
        }
        // SoEasy13 judges the first MissionEnergy value of this level.
        if (achievementXMLData[AchievementName.SoEasy13] < achievementJsonData[AchievementName.SoEasy13].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionEnergy, SoEasy13);
        }
        Debug.Log("炸弹人");
        // SuperBomber is subscribed on MissionSecond.
        if (achievementXMLData[AchievementName.SuperBomber] < achievementJsonData[AchievementName.SuperBomber].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, SuperBomber);
        }
    }
    /// <summary>
    /// Normal-difficulty master for the thirteenth level, completed by MissionZero.
    /// </summary>
    void StageMaster13() {
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster13, achievementJsonData[AchievementName.StageMaster13].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster13.ToString());
        DisplayTips(AchievementName.StageMaster13);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster13);
    }
    /// <summary>
    /// Challenge-difficulty master for the thirteenth level, completed by MissionZero.
    /// </summary>
    void ChallengeMaster13() {
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster13, achievementJsonData[AchievementName.ChallengeMaster13].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster13.ToString());
        DisplayTips(AchievementName.ChallengeMaster13);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster13);
    }
    /// <summary>
    /// Easy-difficulty master for the thirteenth level, completed by MissionZero.
    /// </summary>
    void CasualMaster13() {
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster13, achievementJsonData[AchievementName.CasualMaster13].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster13.ToString());
        DisplayTips(AchievementName.CasualMaster13);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster13);
    }
    /// <summary>
    /// Saves SuperBomber's target as progress and shows its tip when called.
    /// </summary>
    void SuperBomber() {
        XmlOperation.SaveAchievementDataXML(AchievementName.SuperBomber, achievementJsonData[AchievementName.SuperBomber].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.SuperBomber.ToString());
        DisplayTips(AchievementName.SuperBomber);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, SuperBomber);
    }
    /// <summary>
    /// Same single-shot threshold test as SoEasy1: with target 5, a value of 5 unlocks and a value
    /// of 4 does not.
    /// </summary>
    void SoEasy13(int value) {
        if (value >= achievementJsonData[AchievementName.SoEasy13].value) {
            XmlOperation.SaveAchievementDataXML(AchievementName.SoEasy13, achievementJsonData[AchievementName.SoEasy13].value);
            XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.SoEasy13.ToString());
            DisplayTips(AchievementName.SoEasy13);
        }
        // Unsubscribes after the first MissionEnergy event regardless of the value.
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionEnergy, SoEasy13);
    }
    #endregion

    #region 第十四关
    /// <summary>
    /// 关卡13专属成就
    /// </summary>
    void Level14Action() {
        // Runs when CurrLevel is 13, the highest value RegisterAchievementEvent handles.
        if (diff == GameDifficulty.normal) {
            if (achievementXMLData[AchievementName.StageMaster14] < achievementJsonData[AchievementName.StageMaster14].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, StageMaster14);
            }
        } else if (diff == GameDifficulty.challenge) {
            if (achievementXMLData[AchievementName.ChallengeMaster14] < achievementJsonData[AchievementName.ChallengeMaster14].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, ChallengeMaster14);
            }
        } else if (diff == GameDifficulty.easy) {
            if (achievementXMLData[AchievementName.CasualMaster14] < achievementJsonData[AchievementName.CasualMaster14].value) {
                MonitorData.Instance.AddAction(MonitorDataEventType.MissionZero, CasualMaster14);
            }
        }
        // ChestStage14 is this level's MissionFirst listener.
        if (achievementXMLData[AchievementName.ChestStage14] < achievementJsonData[AchievementName.ChestStage14].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionFirst, ChestStage14);
        }
        // ScarecrowStage14 is this level's MissionSecond listener.
        if (achievementXMLData[AchievementName.ScarecrowStage14] < achievementJsonData[AchievementName.ScarecrowStage14].value) {
            MonitorData.Instance.AddAction(MonitorDataEventType.MissionSecond, ScarecrowStage14);
        }

    }
    /// <summary>
    /// 初级关卡大师
    /// </summary>
    void StageMaster14() {
        // Normal-difficulty master for the fourteenth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.StageMaster14, achievementJsonData[AchievementName.StageMaster14].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.StageMaster14.ToString());
        DisplayTips(AchievementName.StageMaster14);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, StageMaster14);
    }
    /// <summary>
    /// 挑战难度下，第十四关通关成就
    /// </summary>
    void ChallengeMaster14() {
        // Challenge-difficulty master for the fourteenth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChallengeMaster14, achievementJsonData[AchievementName.ChallengeMaster14].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChallengeMaster14.ToString());
        DisplayTips(AchievementName.ChallengeMaster14);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, ChallengeMaster14);
    }
    /// <summary>
    /// 简易难度下，第十四关通关成就
    /// </summary>
    void CasualMaster14() {
        // Easy-difficulty master for the fourteenth level.
        XmlOperation.SaveAchievementDataXML(AchievementName.CasualMaster14, achievementJsonData[AchievementName.CasualMaster14].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.CasualMaster14.ToString());
        DisplayTips(AchievementName.CasualMaster14);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionZero, CasualMaster14);
    }
    /// <summary>
    /// 宝箱追踪者
    /// </summary>
    void ChestStage14() {
        // Completes ChestStage14 on the first MissionFirst event.
        XmlOperation.SaveAchievementDataXML(AchievementName.ChestStage14, achievementJsonData[AchievementName.ChestStage14].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ChestStage14.ToString());
        DisplayTips(AchievementName.ChestStage14);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionFirst, ChestStage14);
    }
    /// <summary>
    /// Completes ScarecrowStage14 on the first MissionSecond event and removes itself from
    /// MissionSecond.
    /// </summary>
    void ScarecrowStage14() {
        XmlOperation.SaveAchievementDataXML(AchievementName.ScarecrowStage14, achievementJsonData[AchievementName.ScarecrowStage14].value);
        XmlOperation.AddRedTipsDataXML(SceneName.Achievement, AchievementName.ScarecrowStage14.ToString());
        DisplayTips(AchievementName.ScarecrowStage14);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.MissionSecond, ScarecrowStage14);
    }
    #endregion
    #endregion
    /// <summary>
    /// 将成就信息添加到chievement界面上
    /// </summary>
    void AddAchiToGameuiTitle(AchievementName achiName) {
        string mStr = achiName.ToString();
    }
    /// <summary>
    /// 显示提示框
    /// </summary>
    /// <param name="name"></param>
    void DisplayTips(AchievementName name) {
        // Resources.Load searches the project's Resources folders for Sprite/AchievementsPicture/
        // followed by the enum name. If no sprite matches, sp is null, and that null is what gets
        // sent.
        Sprite sp = Resources.Load<Sprite>("Sprite/AchievementsPicture/" + name.ToString());
        string str;
        // Reads the JSON again on every tip instead of using achievementJsonData. The indexer
        // throws KeyNotFoundException if the name is missing.
        AchievementData achievementData = JsonOperation.ReadAchievementContentJson(false)[name];
        // content is a composite format string whose {0} receives the target value. For example,
        // "Kill {0} enemies" with value 10 gives "Kill 10 enemies".
        str = string.Format(achievementData.content, achievementData.value);
        
        // Sent as a global message with this component as sender. The arguments reach the
        // DisplayTips receiver in the order tip type, text, sprite.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.DisplayTips, TipsType.Achievement, str, sp);
    }
}
