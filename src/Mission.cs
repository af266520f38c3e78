/*
 * Sets up and tracks up to three missions for the current level, and reports their progress to the
 * title UI and to the shared MonitorData event hub. Init picks a per-level setup method from the
 * one-based level number. Each setup method reads the achievement data, and for every mission not
 * yet earned it subscribes a handler and shows the slot as incomplete. The handlers count game
 * events into shared counters and update the UI. When a goal is met they raise MissionFirst,
 * MissionSecond or MissionZero, and most of them unsubscribe themselves so later events are
 * ignored. After a won level, CompletedMissionOnVictory settles the goals whose handlers raise
 * nothing and reports second-slot progress, so it has to come after Init and after play.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Mission : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// One-based level number, set in Init from the zero-based index it is given. It selects the
    /// setup method and is the key for reading this level's scene mission data.
    /// </summary>
    int levelIndex;
    /// <summary>
    /// Name that third-slot events are matched against. It is either a build or item name from the
    /// scene data, or one of the category markers "IsTower" and "IsTrap", which UseTargetBuild
    /// expands.
    /// </summary>
    string missionTargetName;
    string achievementTargetName;
    /// <summary>
    /// Goal for the second slot when that slot is an energy mission. It stays 0 in other levels,
    /// and that 0 is what keeps CheckEnergyValue from writing progress.
    /// </summary>
    int mis2Value;
    /// <summary>
    /// Count the third slot must reach. Every third-mission handler shares it, since each level
    /// subscribes at most one of those handlers.
    /// </summary>
    int mis3Value;
    /// <summary>
    /// Second-slot progress. It is 1 after a chest is taken, or the latest reported energy value in
    /// energy levels, and it is sent out with MissionEnergy at victory.
    /// </summary>
    int curr2Value;
    /// <summary>
    /// Third-slot progress. The handlers compare it with mis3Value during play, and
    /// BuildMissionOnEnd compares it again at victory.
    /// </summary>
    int curr3Value;

    System.Action endAction;
    /// <summary>
    /// Difficulty copied in Init before the setup method runs, so that the setup method checks the
    /// matching master achievement.
    /// </summary>
    GameDifficulty diff;
    #endregion

    /// <summary>
    /// Subscribes NotResurgence so that the next PlayerResurgenceCount event ends in
    /// SummarizeAction(4). NotResurgence removes itself after firing, so this arms it for one event
    /// only.
    /// </summary>
    public void SetInFightMode()
	{

        MonitorData.Instance.AddAction(MonitorDataEventType.PlayerResurgenceCount, NotResurgence);
	}

    /// <summary>
    /// 初始化任務條件
    /// </summary>
    public void Init(GameModeType type, int lv, System.Action callBack)
    {
        // Difficulty must be read before the switch, because every LevelN method branches on it to
        // choose which master achievement to check.
        diff = MonitorData.Instance.difficulty;
        // Callers pass a zero-based index. For example, lv = 4 gives levelIndex 5, which runs
        // Level5 and then GetLv5OnceValue.
        levelIndex = lv + 1;
        switch (levelIndex)
        {
            case 1:
                Level1();
                break;
            case 2:
                Level2();
                break;
            case 3:
                Level3();
                break;
            case 4:
                Level4();
                break;
            case 5:
                Level5();
                // Must follow Level5, because it reads mis3Value, which Level5 loads, to build the
                // "found / needed" egg text.
                GetLv5OnceValue();
                break;
            case 6:
                Level6();
                break;
            case 7:
                Level7();
                break;
            case 8:
                Level8();
                break;
            case 9:
                Level9();
                break;
            case 10:
                Level10();
                break;
            case 11:
                Level11();
                break;
            case 12:
                Level12();
                break;
            case 13:
                Level13();
                break;
            case 14:
                Level14();
                break;
            // 99 is a separate level number with its own empty setup. Any number outside 1–14 and
            // 99 matches no case: no mission is set up, yet the callback below still runs.
            case 99:
                Level99();
                break;
        }
        // The callback runs only after all subscriptions and UI updates for the level are in
        // place.
        if (callBack != null)
            callBack();
    }
    
    /// <summary>
    /// Re-arms the same one-shot NotResurgence handler as SetInFightMode, for use after it has
    /// fired and removed itself.
    /// </summary>
    public void ResetNotResurgence()
    {
        MonitorData.Instance.AddAction(MonitorDataEventType.PlayerResurgenceCount, NotResurgence);
    }
    /// <summary>
    /// 獲取寶箱
    /// </summary>
    void GetTreasureBox()
    {
        // Records the single chest as done. curr2Value goes from its starting 0 to 1, and that is
        // the value MissionEnergy later reports for chest levels.
        curr2Value++;
        GameUITitle.instance.Mis2Update(true, "1 / 1");
        // Removing the handler means only the first chest event in the level counts, and
        // MissionFirst is raised once.
        MonitorData.Instance.RemoveAction(MonitorDataEventType.GetTreasureBoxOnMission, GetTreasureBox);
        // MissionFirst is the second slot's completion event; both the chest handler and the thief
        // handler raise it.
        MonitorData.Instance.MonitorAction(MonitorDataEventType.MissionFirst);
    }
    /// <summary>
    /// 使用增益道具
    /// </summary>
    /// <param name="targetName"></param>
    void UseShopItem(string targetName)
    {
        // An event counts only if it names the target item; an empty target name accepts any item.
        if (targetName == missionTargetName || missionTargetName == string.Empty)
        {
            curr3Value++;
            // Completion fires on the event that makes the count equal the goal. For example, with
            // mis3Value 3 the third matching use marks the slot done, unsubscribes and raises
            // MissionSecond.
            if (curr3Value == mis3Value)
            {
                GameUITitle.instance.Mis3Update(true, null);
                MonitorData.Instance.RemoveAction(MonitorDataEventType.UseShopItem, UseShopItem);
                MonitorData.Instance.MonitorAction(MonitorDataEventType.MissionSecond);
            }
            // The running count is written to the UI on every matching event, including the one
            // that completed the goal, after the completed state was set above.
            GameUITitle.instance.Mis3Update(curr3Value, null);
        }
    }
	/// <summary>
	/// 檢查能量值
	/// </summary>
    void CheckEnergyValue(int value)
	{
        // Only the energy levels load mis2Value, and only while their achievement is unearned, so
        // in every other level the incoming values are ignored.
        if (mis2Value > 0)
		{
            // Energy is assigned, not added up: each new value replaces the previous one, and this
            // handler stays subscribed for the whole level.
            curr2Value = value;
            GameUITitle.instance.Mis2Update(value, null);
		}
	}
    /// <summary>
    /// 獲取道具(零件)
    /// </summary>
    /// <param name="targetName"></param>
    void GetShopItem(string targetName)
    {
        // Same filter as UseShopItem: an exact name match, or any name when the target is empty.
        if (targetName == missionTargetName || missionTargetName == string.Empty)
        {
            curr3Value++;
            if (curr3Value == mis3Value)
            {
                GameUITitle.instance.Mis3Update(true, null);
                // Unsubscribing when the goal is reached stops further pickups from counting.
                MonitorData.Instance.RemoveAction(MonitorDataEventType.FindShopItem, GetShopItem);
                MonitorData.Instance.MonitorAction(MonitorDataEventType.MissionSecond);
            }
            GameUITitle.instance.Mis3Update(curr3Value, null);
        }
    }
    /// <summary>
    /// 獲取彩蛋
    /// </summary>
    void FindEasterEgg()
    {
        // Eggs are counted without a name filter. In level 5, curr3Value may already hold eggs
        // recorded earlier, added by GetLv5OnceValue.
        curr3Value++;
        if (curr3Value == mis3Value)
        {
            // When the goal is reached, MissionSecond is raised at once, unlike the build, Kaboom
            // and SuperBomber goals.
            GameUITitle.instance.Mis3Update(true, null);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.FindEasterEgg, FindEasterEgg);
            MonitorData.Instance.MonitorAction(MonitorDataEventType.MissionSecond);
        }
        GameUITitle.instance.Mis3Update(curr3Value, null);
    }
    /// <summary>
    /// 玩家未複活
    /// </summary>
    void NotResurgence()
    {
		// Passes 4 to the level summary, the same value NotReached passes, so both outcomes end in
		// the same summary step.
		LevelManager.instance.SummarizeAction(4);
        // Removing itself makes the handler one-shot; SetInFightMode or ResetNotResurgence must
        // subscribe it again for another round.
        MonitorData.Instance.RemoveAction(MonitorDataEventType.PlayerResurgenceCount, NotResurgence);
    }
    /// <summary>
    /// 敵人未到達
    /// </summary>
    void NotReached()
    {
		// Fires once: on the first EnemyReachedCount event it reports the same summary value as
		// NotResurgence, then unsubscribes.
		LevelManager.instance.SummarizeAction(4);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.EnemyReachedCount, NotReached);
    }
    /// <summary>
    /// 擊敗小偷
    /// </summary>
    void DefeatThief()
    {
        // A thief mission has a single target, so the slot is marked done with the fixed text "1 /
        // 1". curr2Value is not changed here.
        GameUITitle.instance.Mis2Update(true, "1 / 1");
        MonitorData.Instance.RemoveAction(MonitorDataEventType.DefeatThief, DefeatThief);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.MissionFirst);
    }
    /// <summary>
    /// 使用指定建築
    /// </summary>
    /// <param name="buildName"></param>
    void UseTargetBuild(string buildName)
    {
        // The empty blocks accept the build and fall through to the count. The target "IsTower"
        // accepts any of the eight tower names and "IsTrap" any of the eight trap names; any other
        // target needs an exact match. For example, with target "IsTrap", "Caltrops" is counted,
        // while "HeavyLaser" returns at the third test.
        if (missionTargetName == "IsTower" && IsTower(buildName)) { }
        else if (missionTargetName == "IsTrap" && IsTrap(buildName)) { }
        else if (buildName != missionTargetName) return;

        curr3Value++;
        // Reaching the goal only unsubscribes. No MissionSecond is raised here; BuildMissionOnEnd
        // raises it at victory.
        if (curr3Value == mis3Value){
            MonitorData.Instance.RemoveAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
        }               
        // This handler never marks the slot complete on the UI; it only shows the running count.
        GameUITitle.instance.Mis3Update(curr3Value, null);        
    }

    void BuildMissionOnEnd()
    {
        // Compares the shared third-slot counters with >=, so it covers the build, Kaboom and
        // SuperBomber goals, which raise nothing when reached. The test applies to every kind of
        // third-slot goal, including ones whose handler already raised MissionSecond. It also
        // holds when the third mission was already earned, because then both mis3Value and
        // curr3Value stay 0.
        if (curr3Value >= mis3Value)
        {
            MonitorData.Instance.MonitorAction(MonitorDataEventType.MissionSecond);
        }

        // curr2Value is reported whatever the second mission was: 1 or 0 for the chest, the latest
        // value for energy, and 0 in thief levels.
        MonitorData.Instance.MonitorAction(MonitorDataEventType.MissionEnergy,curr2Value);
    }

	

	/// <summary>
	/// Turns a MasterFight event into MissionZero. It is subscribed only when the level's master
	/// achievement for the current difficulty is unearned.
	/// </summary>
	void FightMaster()
	{    
        MonitorData.Instance.MonitorAction(MonitorDataEventType.MissionZero);
	}


    #region LevelActions
    /// <summary>
    /// Every LevelN follows the same three-slot pattern. Slot 1 checks the master achievement for
    /// the current difficulty, and slots 2 and 3 check their own achievements. A value of 0 means
    /// unearned: the handler is subscribed and the slot is shown incomplete. Any other value shows
    /// the slot complete and subscribes nothing.
    /// </summary>
    void Level1()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            // Each check reads one named entry from the achievement data. A difficulty other than
            // these three leaves slot 1 untouched.
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster1] == 0)
            {
                // false shows the slot as not yet done; completion of the master goal is reported
                // later, through FightMaster.
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster1] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster1] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Treasure Box
        if (XmlOperation.LoadAchievementData()[AchievementName.ChestStage1] == 0)
        {
            // The handler is subscribed only while the chest achievement is unearned, so once it
            // is earned, chest events in this level never reach GetTreasureBox.
            MonitorData.Instance.AddAction(MonitorDataEventType.GetTreasureBoxOnMission, GetTreasureBox);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- Balls kill monster
        if (XmlOperation.LoadAchievementData()[AchievementName.FullFirepower] == 0)
        {
            // Target and count come from this level's scene data, keyed by its one-based number.
            // They must be set before UseTargetBuild can match anything.
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }

    void Level2()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster2] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster2] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster2] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Treasure Box
        if (XmlOperation.LoadAchievementData()[AchievementName.ChestStage2] == 0)
        {
            MonitorData.Instance.AddAction(MonitorDataEventType.GetTreasureBoxOnMission, GetTreasureBox);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- target build
        if (XmlOperation.LoadAchievementData()[AchievementName.Ubiquity] == 0)
        {
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }

    void Level3()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster3] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster3] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster3] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Treasure Box
        if (XmlOperation.LoadAchievementData()[AchievementName.ChestStage3] == 0)
        {
            MonitorData.Instance.AddAction(MonitorDataEventType.GetTreasureBoxOnMission, GetTreasureBox);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- Equipment
        if (XmlOperation.LoadAchievementData()[AchievementName.CollectGarbage] == 0)
        {
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            // Level3's third slot counts item pickups through GetShopItem instead of counting
            // build uses.
            MonitorData.Instance.AddAction(MonitorDataEventType.FindShopItem, GetShopItem);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }

    void Level4()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster4] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster4] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster4] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Defeat Thief
        if (XmlOperation.LoadAchievementData()[AchievementName.ThiefStage4] == 0)
        {
            // Level4 has a thief in place of a chest. DefeatThief raises MissionFirst but leaves
            // curr2Value at 0.
            MonitorData.Instance.AddAction(MonitorDataEventType.DefeatThief, DefeatThief);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- Best Partner
        if (XmlOperation.LoadAchievementData()[AchievementName.TheBestPartner] == 0)
        {
            // The target name is loaded here, but OnTheBestParentFinfish counts every BestPartner
            // event without checking it.
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.BestPartner, OnTheBestParentFinfish);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }


    void OnTheBestParentFinfish()
    {
        // Counts BestPartner events. On the event that reaches mis3Value it marks the slot done,
        // unsubscribes and raises MissionSecond straight away.
        curr3Value++;
        if (curr3Value == mis3Value)
        {
            GameUITitle.instance.Mis3Update(true, null);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.BestPartner, OnTheBestParentFinfish);
            MonitorData.Instance.MonitorAction(MonitorDataEventType.MissionSecond);
        }
        GameUITitle.instance.Mis3Update(curr3Value, null);
    }


    void Level5()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster5] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster5] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster5] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }

        //--------------- Treasure Box
        if (XmlOperation.LoadAchievementData()[AchievementName.ChestStage5] == 0)
        {
            MonitorData.Instance.AddAction(MonitorDataEventType.GetTreasureBoxOnMission, GetTreasureBox);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);

        //--------------- collect all egg
        if (XmlOperation.LoadAchievementData()[AchievementName.AllDone] == 0)
        {
            // The egg goal count comes from scene data; Init then calls GetLv5OnceValue to add the
            // eggs already recorded.
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.FindEasterEgg, FindEasterEgg);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }

    /// <summary>
    /// Adds one to curr3Value for each of four egg kinds whose saved count is above 0, then shows
    /// the result against mis3Value. For example, if Fire and Coffin were found before and the goal
    /// is 4, the text is "2 / 4". It adds rather than assigns, so it relies on curr3Value starting
    /// at 0 and on being called once, after Level5.
    /// </summary>
    public void GetLv5OnceValue()
    {
        // Skipped when the egg achievement is already earned, matching Level5, which then leaves
        // the slot shown complete.
        if (XmlOperation.LoadAchievementData()[AchievementName.AllDone] == 0)
        {
            if (XmlOperation.LoadEasterEggData(EasterEggName.Fire) > 0) curr3Value++;
            if (XmlOperation.LoadEasterEggData(EasterEggName.Tombstone) > 0) curr3Value++;
            if (XmlOperation.LoadEasterEggData(EasterEggName.Coffin) > 0) curr3Value++;
            if (XmlOperation.LoadEasterEggData(EasterEggName.SomeBodyA) > 0) curr3Value++;

            // Unlike the other Mis3Update calls, this one passes explicit "found / needed" text
            // built from the seeded count.
            GameUITitle.instance.Mis3Update(false, string.Format("{0} / {1}", curr3Value, mis3Value));
        }
        
    }

    void Level6()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster6] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster6] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster6] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Treasure Box
        if (XmlOperation.LoadAchievementData()[AchievementName.ChestStage6] == 0)
        {
            MonitorData.Instance.AddAction(MonitorDataEventType.GetTreasureBoxOnMission, GetTreasureBox);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- scarecrow
        if (XmlOperation.LoadAchievementData()[AchievementName.ScarecrowStage6] == 0)
        {
            // Level6's third slot is a build-use goal like Level1's, with its target taken from
            // scene data.
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }

    void Level7()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster7] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster7] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster7] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Defeat Thief
        if (XmlOperation.LoadAchievementData()[AchievementName.ThiefStage7] == 0)
        {
            MonitorData.Instance.AddAction(MonitorDataEventType.DefeatThief, DefeatThief);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- Kaboom
        if (XmlOperation.LoadAchievementData()[AchievementName.Kaboom] == 0)
        {
            // Only a count is loaded, because OnKaboom counts every Kaboom event and needs no
            // target name.
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.Kaboom, OnKaboom);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }
    /// <summary>
    /// Counts Kaboom events. Reaching mis3Value marks the slot done and unsubscribes but raises
    /// nothing, so MissionSecond comes from BuildMissionOnEnd at victory.
    /// </summary>
    void OnKaboom()
    {
        curr3Value++;
        if (curr3Value == mis3Value)
        {
            GameUITitle.instance.Mis3Update(true, null);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.Kaboom, OnKaboom);
        }
        GameUITitle.instance.Mis3Update(curr3Value, null);
    }
    void Level8()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster8] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster8] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster8] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Treasure Box
        if (XmlOperation.LoadAchievementData()[AchievementName.ChestStage8] == 0)
        {
            MonitorData.Instance.AddAction(MonitorDataEventType.GetTreasureBoxOnMission, GetTreasureBox);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- target build
        if (XmlOperation.LoadAchievementData()[AchievementName.TedParty] == 0)
        {
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }

    void Level9()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster9] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster9] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster9] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Defeat Thief
        if (XmlOperation.LoadAchievementData()[AchievementName.ThiefStage9] == 0)
        {
            // Level9's second slot is a thief goal, handled by DefeatThief as in Level4.
            MonitorData.Instance.AddAction(MonitorDataEventType.DefeatThief, DefeatThief);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);

        //--------------- Surprise
        if (XmlOperation.LoadAchievementData()[AchievementName.Surprise] == 0)
        {
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }

    void Level10()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster10] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster10] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster10] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Energy Value
        if (XmlOperation.LoadAchievementData()[AchievementName.SoEasy1] == 0)
        {
            // Energy levels load the second-slot goal. A positive value here is what switches on
            // CheckEnergyValue's updates.
            mis2Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue2;
            MonitorData.Instance.AddAction(MonitorDataEventType.CheckEnergyValue, CheckEnergyValue);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- target build
        if (XmlOperation.LoadAchievementData()[AchievementName.TedPartyAgain] == 0)
        {
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }
    void Level11()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster11] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster11] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster11] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Energy Value
        if (XmlOperation.LoadAchievementData()[AchievementName.SoEasy2] == 0)
        {
            // Same energy setup as Level10, checked against this level's own achievement.
            mis2Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue2;
            MonitorData.Instance.AddAction(MonitorDataEventType.CheckEnergyValue, CheckEnergyValue);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- target build
        if (XmlOperation.LoadAchievementData()[AchievementName.Yummi] == 0)
        {
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }
    void Level12()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster12] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster12] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster12] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Defeat Thief
        if (XmlOperation.LoadAchievementData()[AchievementName.ThiefStage12] == 0)
        {
            MonitorData.Instance.AddAction(MonitorDataEventType.DefeatThief, DefeatThief);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- target build
        if (XmlOperation.LoadAchievementData()[AchievementName.SuperPerfume] == 0)
        {
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }
    void Level13()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster13] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster13] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster13] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Energy Value
        if (XmlOperation.LoadAchievementData()[AchievementName.SoEasy13] == 0)
        {
            // Level13 also uses the energy goal for its second slot.
            mis2Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue2;
            MonitorData.Instance.AddAction(MonitorDataEventType.CheckEnergyValue, CheckEnergyValue);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- Super Bomber
        if (XmlOperation.LoadAchievementData()[AchievementName.SuperBomber] == 0)
        {
            // As in Level7, only a count is needed, because SuperBomber counts every
            // SuperBomberEvent.
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.SuperBomberEvent, SuperBomber);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }
    /// <summary>
    /// Counts the same way as OnKaboom: it marks the slot done and unsubscribes at the goal, and
    /// leaves MissionSecond to BuildMissionOnEnd.
    /// </summary>
    void SuperBomber()
    {
        curr3Value++;
        if (curr3Value == mis3Value)
        {
            GameUITitle.instance.Mis3Update(true, null);
            MonitorData.Instance.RemoveAction(MonitorDataEventType.SuperBomberEvent, SuperBomber);
        }
        GameUITitle.instance.Mis3Update(curr3Value, null);
    }
    void Level14()
    {
        //---------------Fight Master
        if (diff == GameDifficulty.challenge)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.ChallengeMaster14] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.normal)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.StageMaster14] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        else if (diff == GameDifficulty.easy)
        {
            if (XmlOperation.LoadAchievementData()[AchievementName.CasualMaster14] == 0)
            {
                GameUITitle.instance.Mis1Update(false);
                MonitorData.Instance.AddAction(MonitorDataEventType.MasterFight, FightMaster);
            }
            else
                GameUITitle.instance.Mis1Update(true);
        }
        //--------------- Treasure Box
        if (XmlOperation.LoadAchievementData()[AchievementName.ChestStage14] == 0)
        {
            MonitorData.Instance.AddAction(MonitorDataEventType.GetTreasureBoxOnMission, GetTreasureBox);
            GameUITitle.instance.Mis2Update(false, null);
        }
        else
            GameUITitle.instance.Mis2Update(true, null);
        //--------------- scarecrow
        if (XmlOperation.LoadAchievementData()[AchievementName.ScarecrowStage14] == 0)
        {
            // Level14's third slot mirrors Level6: a build-use goal with its target taken from
            // scene data.
            missionTargetName = JsonOperation.ReadSceneDataHolder(levelIndex).MissionTarget3;
            mis3Value = JsonOperation.ReadSceneDataHolder(levelIndex).MissionValue3;
            MonitorData.Instance.AddAction(MonitorDataEventType.UseMissionBuild, UseTargetBuild);
            GameUITitle.instance.Mis3Update(false, null);
        }
        else
            GameUITitle.instance.Mis3Update(true, null);
    }

    /// <summary>
    /// Level 99 subscribes nothing and leaves all three slots as they were, so mission events have
    /// no effect here.
    /// </summary>
    void Level99()
    {
    }
    #endregion

    /// <summary>
    /// Called after a won level. BuildMissionOnEnd runs first, so the third-slot and energy results
    /// go out before MasterFight. MasterFight reaches FightMaster only if the level subscribed it,
    /// and FightMaster then raises MissionZero.
    /// </summary>
    public void CompletedMissionOnVictory(bool completedWithMasterFight)
    {
        BuildMissionOnEnd();
        if (completedWithMasterFight)
        {
            // Raised only when the caller reports that the win included the master fight.
            MonitorData.Instance.MonitorAction(MonitorDataEventType.MasterFight);
        }
    }

    /// <summary>
    /// Returns true for the eight tower build names. UseTargetBuild uses it when the third target
    /// is "IsTower".
    /// </summary>
    bool IsTower(string buildName)
    {
        switch (buildName)
        {
            case "AlphaLaserGun":
            case "FreezeLaser":
            case "VirusShooter":
            case "HeavyLaser":
            case "SuperLaserGun":
            case "Highshot":
            case "ShockNovaMachine":
            case "FrostCreater":
                return true;
        }
        return false;
	}
    /// <summary>
    /// Returns true for the eight trap names, which UseTargetBuild uses when the third target is
    /// "IsTrap".
    /// </summary>
    bool IsTrap(string buildName)
    {
        switch (buildName)
        {
            case "ScarecrowI":
            case "CorpseFlower":
            case "Caltrops":
            case "Teddy":
            case "Perfume":
            case "Jack":
            case "Portal":
            case "FireHot":
                return true;
        }
        return false;
    }
    /// <summary>
    /// Maps a name to 0 for a tower, 1 for a trap and 4 for anything else. Towers are tested first,
    /// but no name appears in both lists, so the order does not change the result.
    /// </summary>
    int GetTargetNameType(string targetName)
    {
        if (IsTower(targetName))
        {
            return 0;
        }
        else if (IsTrap(targetName))
        {
            return 1;
        }
        return 4;
    }
}
