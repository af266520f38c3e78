using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialEndlessTests
{
    const string Talk = "GuideCanvas/TalkWindow/CanvasMask";
    const string HUD = "Canvas/ChildTransform/";

    // A new player's start: the title's start button, the opening comic's pages, the loading
    // screen, then Level0, run until the hero has walked in and the first dialogue shows.
    static void EnterTutorial()
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f));
        Host.TapUI("Homepage/PressKey/StartButton");
        TestGame.RunUntilScene("ComicOfBegin", 3f);
        for (int page = 0; page < 3; page++)
        {
            Host.RunSeconds(0.5f);
            Host.TapUI("Canvas/Background");
            Host.TapUI("Canvas/SkipButton");
        }
        TestGame.RunUntilScene("LoadingScene", 1f);
        TestGame.RunUntilScene("Level0", 10f);
        Assert.True(Host.RunUntil(() => GameObject.Find(Talk) != null, 5f), "no dialogue");
    }

    // Taps the dialogues on, once the next one shows.
    static void TapDialogues(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Assert.True(Host.RunUntil(() => GameObject.Find(Talk) != null, 30f), "no dialogue");
            Host.TapUI(Talk);
            Host.RunFrames(2);
        }
    }

    static void TapWorldObject(string name) { Host.TapWorld(GameObject.Find(name).transform.position); }

    // The tutorial: a new player's start leads to Level0, where the hero walks in and the guide's steps go
    // by taps on what it points at: dialogues, the laser turret's icon, then its base (built, paid);
    // when its kills have charged the scarecrow, the scarecrow's icon and a spot on the road (the
    // ghosts stop to beat it); at half its health the skill's icon and the aim (the hero casts it);
    // then the turret's base and its upgrade button (level 2). The last wave gone, the
    // summary's GuidanceVictory shows the unlocks tap by tap and continue leads to the map. Saved:
    // the two towers and the skill the tutorial unlocks, equipped, with their red tips; the next
    // start goes to the map.
    [Fact]
    public void TutorialStepsLeadToMapAndSaveUnlocks()
    {
        EnterTutorial();
        LevelManager level = LevelManager.instance;
        Assert.True(level.IsGuidance);
        Assert.False(level.IsRunning);
        TapDialogues(3);
        Host.TapUI(HUD + "LeftBottom/ItemParent/AlphaLaserGun");
        Host.RunFrames(2);
        TapWorldObject("towerbase1");
        Host.RunSeconds(1f);
        Transform turretBase = GameObject.Find("TowerBase/Plane000").transform;
        TowerControl turret = turretBase.GetChild(1).GetComponent<TowerControl>();
        Assert.Equal("AlphaLaserGun", turret.name);
        Assert.Equal(300 - 100, level.EnergyValue);

        TapDialogues(4);
        Assert.Equal(0f, Time.timeScale);
        Host.TapUI(HUD + "LeftBottom/ItemParent/ScarecrowI");
        Host.RunFrames(2);
        TapWorldObject("ScarecrowIThrowPos");
        Host.RunSeconds(1f);
        Combat scarecrow = BuildManager.Instance.Traps[0].GetComponent<Combat>();
        Assert.Equal("ScarecrowI", scarecrow.name);

        TapDialogues(1);
        Assert.True(scarecrow.Health <= scarecrow.OrigiHealth / 2);
        Host.TapUI(HUD + "RightBottom/ItemParent/Skill1/Icon");
        Host.RunFrames(2);
        TapWorldObject("ShootPos");
        Assert.Equal(CharacterState.HardCodeSkill, GameObject.Find("SAM").GetComponent<PlayerControl>().State);

        TapDialogues(2);
        Host.TapWorld(turretBase.position);
        Host.RunFrames(2);
        Host.TapUI(HUD + "TowerSeletion/LvUpBtn");
        Host.RunSeconds(MonitorData.Instance.UpOpercationTime + 0.5f);
        Assert.Equal(2, turret.GetCurrLv());

        const string Victory = HUD + "GuidanceVictory/";
        Assert.True(Host.RunUntil(() => GameObject.Find(Victory + "UnlockPanel") != null, 30f));
        for (int unlock = 0; unlock < 3; unlock++)   // SkillC, Highshot, SuperLaserGun
        {
            Host.RunSeconds(1f);
            Host.TapUI(Victory + "Mask");
        }
        Host.RunSeconds(0.5f);
        Assert.Null(GameObject.Find(Victory + "UnlockPanel"));
        Assert.Null(GameObject.Find("NewGuideManager"));
        Host.TapUI(Victory + "Window/ContinueButton");
        TestGame.RunUntilScene("WorldMap", 10f);
        Host.RunSeconds(1f);
        XElement lab = TestGame.Saved("SaveData.xml").Element("SamLab");
        Assert.Equal("Highshot", lab.Element("SelectionBuild").Attribute("Build2").Value);
        Assert.Equal("SuperLaserGun", lab.Element("SelectionBuild").Attribute("Build3").Value);
        Assert.Equal("SkillC", lab.Element("SelectionSkill").Attribute("Skill1").Value);
        Assert.Equal("2", GameObject.Find("Canvas/ChildTransform/UI/LB/SamLabButton/RedTips/Text").GetComponent<Text>().text);
        Assert.Equal("1", GameObject.Find("Canvas/ChildTransform/UI/LB/HeroButton/RedTips/Text").GetComponent<Text>().text);
        TestGame.AssertCleanLog();

        Host.Reset();   // the next start leads to the map, not to the tutorial again
        TestGame.NewRun();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f));
        Host.TapUI("Homepage/PressKey/StartButton");
        TestGame.RunUntilScene("LoadingScene", 3f);
        Assert.Equal(SceneName.WorldMap, MonitorData.Instance.GetLoadingScene());
    }

    // The guide waits for the object it points at: the level stays stopped through the opening
    // dialogues (no wave comes), and at the turret's step a tap on the ground or on the
    // scarecrow's icon leaves the step where it is and the turret unbuilt; its icon moves on.
    [Fact]
    public void TutorialWaitsForThePointedObject()
    {
        EnterTutorial();
        TapDialogues(3);
        Host.RunSeconds(10f);
        LevelManager level = LevelManager.instance;
        Assert.False(level.IsRunning);
        Assert.True(level.Enemies == null || level.Enemies.Count == 0);
        GameObject focus = GameObject.Find("GuideCanvas/GuidanceFocus");
        Vector3 atIcon = focus.transform.position;
        Host.TapWorld(new Vector3(3, 0, -2));
        Host.TapUI(HUD + "LeftBottom/ItemParent/ScarecrowI");
        Host.RunSeconds(1f);
        Assert.Equal(atIcon, focus.transform.position);
        Assert.False(level.IsRunning);
        Assert.Equal(1, GameObject.Find("TowerBase/Plane000").transform.childCount);
        Host.TapUI(HUD + "LeftBottom/ItemParent/AlphaLaserGun");
        Host.RunFrames(2);
        Assert.NotEqual(atIcon, focus.transform.position);
        TestGame.AssertCleanLog();
    }

    const string Skip = "GuideCanvas/NewGuideSkipPanel/Window/";

    // The tutorial's skip: the guide's skip button stops it and slides in the skip panel, which then stops
    // time; "continue" gives time back and the guide goes on; skip leaves through the loading
    // screen for the map, nothing of the tutorial saved.
    [Fact]
    public void TutorialSkipPanelResumesOrLeavesForMap()
    {
        EnterTutorial();
        Host.TapUI("GuideCanvas/SkipButton");
        Host.RunSeconds(1f);
        Assert.Equal(0f, Time.timeScale);
        NewGuideManager guide = GameObject.Find("NewGuideManager").GetComponent<NewGuideManager>();
        Assert.False(guide.isWork);
        Host.TapUI(Skip + "ContinueButton");
        Host.RunSeconds(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("GuideCanvas/NewGuideSkipPanel"));
        Assert.True(guide.isWork);
        Host.TapUI(Talk);
        Host.RunFrames(2);
        Assert.Equal(LTLocalization.GetText("Plot_Sec_0_0_1").Split(':')[1], GameObject.Find("GuideCanvas/TalkWindow/Content").GetComponent<Text>().text);

        Host.TapUI("GuideCanvas/SkipButton");
        Host.RunSeconds(1f);
        Host.TapUI(Skip + "SkipButton");
        TestGame.RunUntilScene("LoadingScene", 2f);
        TestGame.RunUntilScene("WorldMap", 10f);
        Host.RunSeconds(1f);
        Assert.Equal("Null", TestGame.Saved("SaveData.xml").Element("SamLab").Element("SelectionBuild").Attribute("Build2").Value);
        TestGame.AssertCleanLog();
    }

    // The tutorial's skip panel tapped while it still slides in: "continue" leaves time running, and skip
    // leaves through the loading screen for the map with time running there.
    [Fact]
    public void TutorialSkipPanelGivesTimeBack()
    {
        EnterTutorial();
        Host.TapUI("GuideCanvas/SkipButton");
        Host.RunSeconds(0.3f);
        Host.TapUI(Skip + "ContinueButton");
        Host.RunSeconds(1f);
        Assert.Equal(1f, Time.timeScale);

        Host.TapUI("GuideCanvas/SkipButton");
        Host.RunSeconds(0.3f);
        Host.TapUI(Skip + "SkipButton");
        TestGame.RunUntilScene("LoadingScene", 2f);
        TestGame.RunUntilScene("WorldMap", 10f);
        Assert.Equal(1f, Time.timeScale);
        TestGame.AssertCleanLog();
    }

    const string EndlessButton = "Canvas/ChildTransform/UI/RB/EndlessButton";
    const string Battle = "Canvas/ChildTransform/Battle(Clone)/Window/";

    // A returning player who has played the tutorial and cleared the first map's stages (the King
    // level among them, so the endless button shows), on the map.
    static void OnMap(int stagesCleared)
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => XmlOperation.isLoaded, 5f));
        XmlOperation.AutoEquiItem(new List<ItemName> { ItemName.Highshot, ItemName.SuperLaserGun });
        XmlOperation.WriteXmlFile();
        for (int i = 0; i < stagesCleared; i++)
        {
            XmlOperation.SaveUnlockLevelValue(i, 1);
            XmlOperation.SaveFirstFinishLevelValue(i, "Done");
            XmlOperation.SaveLevelGradeValue(i, 1);
        }
        XmlOperation.WriteLevelXmlFile();
        Host.LoadScene("WorldMap");
        Host.RunSeconds(1f);
    }

    // The map's endless button opens the Battle window for Level99.
    static void OpenEndlessWindow()
    {
        OnMap(MonitorData.Instance.Map1LevelMax);
        Host.TapUI(EndlessButton);
        Host.RunSeconds(1f);
    }

    // The Battle window's start leads through the loading screen to Level99, run until its game is
    // under way.
    static void StartEndless()
    {
        Host.TapUI(Battle + "ToBattleButton");
        TestGame.RunUntilScene("LoadingScene", 3f);
        TestGame.RunUntilScene("Level99", 10f);
        Assert.True(Host.RunUntil(() => LevelManager.instance.IsRunning, 5f), "level not running");
    }

    static void EnterEndless()
    {
        OpenEndlessWindow();
        StartEndless();
    }

    const string Victory = "Canvas/ChildTransform/EndlessVictory(Clone)/";

    // Endless mode: the map's endless button opens the Battle window's endless panel (the best wave so far),
    // whose start leads to Level99. A tower clears wave 1 (its kills and the wave's score); wave 2,
    // stronger, gets through and ends the run: EndlessVictory shows the wave held, continue leads
    // to the map. Saved: MaxWave 2 (each wave begun), MaxScore (kills and finished waves, the best
    // run's), EXP.
    [Fact]
    public void EndlessRunSavesMaxWaveAndScore()
    {
        OpenEndlessWindow();
        Assert.Equal(string.Format(LTLocalization.GetText("Mission_EndlessMaxRoundDescr"), 0),
            GameObject.Find(Battle + "EndlessContent/EndlessContent(Clone)/Info1/Description").GetComponent<Text>().text);
        StartEndless();

        TestGame.Build("Highshot", TestGame.TowerBase(0).position);
        Assert.True(Host.RunUntil(() => GameObject.Find(Victory + "MaskButton") != null, 90f));
        Assert.Equal(0, LevelManager.instance.HealthValue);
        Assert.Equal(string.Format(LTLocalization.GetText("Battle_FinishRoundDescr"), 1), GameObject.Find(Victory + "Window/Wave").GetComponent<Text>().text);
        Host.TapUI(Victory + "MaskButton");   // the EXP bar's animation
        Host.RunSeconds(1f);
        Host.TapUI(Victory + "Window/ContinueButton");
        TestGame.RunUntilScene("WorldMap", 5f);
        Host.RunSeconds(1f);
        Assert.Equal("2", GameObject.Find(EndlessButton + "/WaveText").GetComponent<Text>().text);
        XElement hero = TestGame.Saved("SaveData.xml").Element("HeroInfomation");
        Assert.Equal("2", hero.Attribute("MaxWave").Value);
        Assert.Equal(2 * 10 + 50, int.Parse(hero.Attribute("MaxScore").Value));
        Assert.Equal("20", hero.Attribute("EXP").Value);

        // A second run that scores no more leaves the best score as it was.
        Host.TapUI(EndlessButton);
        Host.RunSeconds(1f);
        StartEndless();
        TestGame.Build("Highshot", TestGame.TowerBase(0).position);
        Assert.True(Host.RunUntil(() => GameObject.Find(Victory + "MaskButton") != null, 90f));
        Assert.Equal(2 * 10 + 50, int.Parse(TestGame.Saved("SaveData.xml").Element("HeroInfomation").Attribute("MaxScore").Value));
        TestGame.AssertCleanLog();
    }

    // Endless mode beside a stage's tower ban: after the endless window was open once, a challenge refused for the
    // equipped tower leaves the endless window's start working.
    [Fact]
    public void EndlessStartsAfterRefusedChallenge()
    {
        OpenEndlessWindow();
        Host.TapUI(Battle + "CloseButton");
        Host.RunSeconds(1f);
        for (int i = 0; i < 3; i++)   // the map opens at its end; stage 5 is three drags to the right
            Host.DragWorld(new Vector3(300f, 540f, 0f), new Vector3(1700f, 540f, 0f));
        Host.TapWorld(GameObject.Find("Canvas/ChildTransform/ScrollRect/WroldMap/Parent/Level5/Area").transform.position);
        Host.RunSeconds(2f);
        Host.TapUI(Battle + "ChallengeTag");
        Host.TapUI(Battle + "ToBattleButton");
        Host.RunSeconds(0.5f);
        Assert.Equal("WorldMap", TestGame.Scene);
        Host.TapUI(Battle + "CloseButton");
        Host.RunSeconds(1f);
        Host.TapUI(EndlessButton);
        Host.RunSeconds(1f);
        StartEndless();
        TestGame.AssertCleanLog();
    }

    // Endless mode's lock: before the King level is cleared the endless button is hidden and a tap on it
    // opens nothing.
    [Fact]
    public void EndlessLockedBeforeKingLevel()
    {
        OnMap(MonitorData.Instance.KingLevel);
        Assert.Equal(0f, GameObject.Find(EndlessButton).GetComponent<CanvasGroup>().alpha);
        Host.TapUI(EndlessButton);
        Host.RunSeconds(1f);
        Assert.Null(GameObject.Find(Battle));
        Assert.Equal("WorldMap", TestGame.Scene);
        TestGame.AssertCleanLog();
    }

    const string Upgrade = "Canvas/ChildTransform/UpgradeSelection(Clone)/";
    const string Locker = "Canvas/ChildTransform/LockerSelection(Clone)/";

    // Endless mode, EndlessManager: a tap on the hero opens the upgrade popup (level, cost); its upgrade
    // button sends the hero to work and, when done, his attack rises by the level's value and the
    // cost is paid in energy.
    [Fact]
    public void HeroUpgradePaidWithEnergy()
    {
        EnterEndless();
        GameObject sam = GameObject.Find("SAM");
        Host.TapWorld(sam.transform.position + new Vector3(0, 1, 0));
        Assert.Equal("50", GameObject.Find(Upgrade + "LvUpBtn/Text").GetComponent<Text>().text);
        Host.TapUI(Upgrade + "LvUpBtn");
        Assert.Null(GameObject.Find(Upgrade));
        Host.RunSeconds(MonitorData.Instance.SellOpercationTime + 0.5f);
        Assert.Equal(400 - 50, LevelManager.instance.EnergyValue);
        Assert.Equal(20 * 1.1f, sam.GetComponent<Combat>().AttackOri, 3);
        TestGame.AssertCleanLog();
    }

    static void TapTowerUpgrade() { Host.TapWorld(GameObject.Find("TowerUpgrade").transform.position + new Vector3(0, 1, 0)); }

    // EndlessManager's other operations, each paid in energy when done: a locked base's popup
    // unlocks it (its collider on, the locker gone); the tower upgrade, whose cost rises with its
    // level, buffs the towers built later by the sum of the levels' values; an upgrade whose cost
    // the energy can't pay is refused (button off, the popup closed, nothing paid).
    [Fact]
    public void BaseUnlockAndTowerUpgradePaidOrRefused()
    {
        EnterEndless();
        LevelManager level = LevelManager.instance;
        Transform locked = TestGame.TowerBase(2);
        Assert.False(locked.GetComponent<BoxCollider>().enabled);
        Host.TapWorld(locked.position);
        Assert.Equal("100", GameObject.Find(Locker + "LvUpBtn/Text").GetComponent<Text>().text);
        Host.TapUI(Locker + "LvUpBtn");
        Host.RunSeconds(MonitorData.Instance.SellOpercationTime + 0.5f);
        Assert.Equal(400 - 100, level.EnergyValue);
        Assert.True(locked.GetComponent<BoxCollider>().enabled);
        Assert.Equal(1, locked.childCount);

        TapTowerUpgrade();
        Assert.NotNull(GameObject.Find(Upgrade + "Tower"));
        Assert.Null(GameObject.Find(Upgrade + "Sam"));
        Assert.Equal("60", GameObject.Find(Upgrade + "LvUpBtn/Text").GetComponent<Text>().text);
        Host.TapUI(Upgrade + "LvUpBtn");
        Host.RunSeconds(MonitorData.Instance.SellOpercationTime + 0.5f);
        TapTowerUpgrade();
        Assert.Equal("90", GameObject.Find(Upgrade + "LvUpBtn/Text").GetComponent<Text>().text);
        Host.TapUI(Upgrade + "LvUpBtn");
        Host.RunSeconds(MonitorData.Instance.SellOpercationTime + 0.5f);
        Assert.Equal(300 - 60 - 90, level.EnergyValue);
        TestGame.Build("Highshot", locked.position);
        Combat tower = locked.GetChild(1).GetComponent<Combat>();
        Assert.Equal(tower.AttackOri * 1.2f, tower.AttackMax, 3);

        TapTowerUpgrade();
        Assert.False(GameObject.Find(Upgrade + "LvUpBtn").GetComponent<Button>().interactable);
        int energy = level.EnergyValue;
        Host.TapUI(Upgrade + "LvUpBtn");
        Assert.Null(GameObject.Find(Upgrade));
        Assert.False(BuildManager.Instance.IsBuilding);
        Assert.Equal(energy, level.EnergyValue);
        TestGame.AssertCleanLog();
    }
}
