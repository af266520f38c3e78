using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldMapTests
{
    const string Map = "Canvas/ChildTransform/ScrollRect/WroldMap/Parent/";
    const string UI = "Canvas/ChildTransform/UI/";

    // A returning player: the title runs first (save data read, the SDK object kept across scenes);
    // stages cleared with these grades are saved as the level summary saves them.
    static void Player(params int[] grades)
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Host.RunSeconds(1f);
        for (int i = 0; i < grades.Length; i++)
        {
            XmlOperation.SaveUnlockLevelValue(i, 1);
            XmlOperation.SaveFirstFinishLevelValue(i, "Done");
            XmlOperation.SaveLevelGradeValue(i, grades[i]);
        }
        XmlOperation.WriteLevelXmlFile();
    }

    static void OpenMap(string scene)
    {
        Host.LoadScene(scene);
        Host.RunSeconds(1f);
    }

    static string TextOf(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    static bool Shown(string path, string child) { return GameObject.Find(path).transform.Find(child).gameObject.activeSelf; }

    // The map shows what the save files hold: total stars, gold, hero level and EXP bar, each
    // cleared stage's stars (and the badge of a three-star clear), the lab button's red tip.
    [Fact]
    public void MapShowsSavedProgress()
    {
        Player(3, 2);
        XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, 2500);
        XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.EXP, 350);
        XmlOperation.SetHeroLevel();
        XmlOperation.AddRedTipsDataXML(SceneName.SamLab, new List<ItemName> { ItemName.AlphaLaserGun, ItemName.Caltrops });
        XmlOperation.WriteXmlFile();
        OpenMap("WorldMap");

        Assert.Equal("5", TextOf(UI + "RU/StarCount"));
        Assert.Equal("2500", TextOf(UI + "RU/GoldCount"));
        Assert.Equal("3", TextOf(UI + "LU/HeroLv"));
        Assert.Equal("50%", TextOf(UI + "LU/ExpBar/ExpText"));
        Assert.True(Shown(Map + "Level1/Star", "Star3"));
        Assert.True(Shown(Map + "Level1/Badge", "AllDone"));
        Assert.True(Shown(Map + "Level2/Star", "Star2"));
        Assert.False(Shown(Map + "Level2/Star", "Star3"));
        Assert.False(Shown(Map + "Level2/Badge", "AllDone"));
        Assert.Equal("2", TextOf(UI + "LB/SamLabButton/RedTips/Text"));
        Assert.False(Shown(UI + "LB/HeroButton", "RedTips"));
        TestGame.AssertCleanLog();
    }

    // The story: the first return after a first clear of stage 4 plays its plot lines in the
    // talk window (each speaker's name and portrait) with the map's buttons hidden; taps finish a
    // line, then go on; after the last the buttons are back and the clear is marked as seen.
    [Fact]
    public void FirstReturnAfterClearPlaysStory()
    {
        Player(3, 3, 3, 3);
        XmlOperation.SaveFirstFinishLevelValue(3, "True");
        XmlOperation.WriteLevelXmlFile();
        OpenMap("WorldMap");

        Assert.Null(GameObject.Find(UI + "RU/StarCount"));
        const string talk = "Canvas/TalkWindow(Clone)/";
        var speakers = new[] { ("NameA", "Qian"), ("NameB", "Sam") };
        for (int line = 0; line < 2; line++)
        {
            Host.TapUI("Canvas/TalkWindow(Clone)");
            Assert.Equal(LTLocalization.GetText("Plot_Tri_3_FinishLevel_" + line, true).Split(':')[1], TextOf(talk + "ContentText"));
            Assert.Equal(LTLocalization.GetText(speakers[line].Item2), TextOf(talk + speakers[line].Item1));
            Assert.NotNull(GameObject.Find(talk + speakers[line].Item2));
            Assert.Null(GameObject.Find(talk + speakers[1 - line].Item2));
            Host.TapUI("Canvas/TalkWindow(Clone)");
        }
        Host.RunFrames(1);
        Assert.Null(GameObject.Find("Canvas/TalkWindow(Clone)"));
        Assert.Equal("12", TextOf(UI + "RU/StarCount"));
        Assert.Equal("Done", TestGame.Saved("LevelData.xml").Element("FirstFinishLevel").Attribute("Level4").Value);
        TestGame.AssertCleanLog();
    }

    // The links between the maps: with map 1 cleared, a tap on its link to map 2 goes through
    // the loading screen to WorldMap2 (stages 12-22, the gate showing map 1's stars), whose link
    // back leads to WorldMap again.
    [Fact]
    public void MapLinksSwitchBetweenMaps()
    {
        Player(3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 2);
        OpenMap("WorldMap");
        Host.TapWorld(GameObject.Find(Map + "WorldMap2/Area").transform.position);
        TestGame.RunUntilScene("LoadingScene", 2f);
        TestGame.RunUntilScene("WorldMap2", 5f);
        Host.RunSeconds(1f);
        Assert.Equal("32 / 33", TextOf("Canvas/ChildTransform/GateFlag/Text2"));
        Assert.NotNull(GameObject.Find(Map + "Level22/Area"));

        Host.TapWorld(GameObject.Find(Map + "WorldMapPre/Area").transform.position);
        TestGame.RunUntilScene("LoadingScene", 2f);
        TestGame.RunUntilScene("WorldMap", 5f);
        TestGame.AssertCleanLog();
    }

    // Back to the title: the map's back button, and Escape on a map with no panel open.
    [Fact]
    public void BackButtonAndEscapeLeadToTitle()
    {
        Player();
        OpenMap("WorldMap");
        Host.TapUI(UI + "LU/BackButton");
        TestGame.RunUntilScene("Main", 2f);

        OpenMap("WorldMap");
        Host.PressKey(KeyCode.Escape);
        TestGame.RunUntilScene("Main", 2f);
        TestGame.AssertCleanLog();
    }

    const string Battle = "Canvas/ChildTransform/Battle(Clone)/Window/";

    static void TapStage(int stage)
    {
        Host.TapWorld(GameObject.Find(Map + "Level" + stage + "/Area").transform.position);
    }

    // The first tap on the next stage plays its unlock, then the Battle window opens for it (the
    // map's buttons hidden); a difficulty tag is chosen, and the start button leads through the
    // loading screen to that stage's level with that difficulty.
    [Fact]
    public void StageTapOpensBattleAndStartsLevel()
    {
        Player(3, 3, 3, 3);
        OpenMap("WorldMap");
        TapStage(5);
        Assert.Null(GameObject.Find(Battle));
        Host.RunSeconds(2f);
        Assert.True(Shown(Map + "Level5", "Star"));
        Assert.Equal(LTLocalization.GetText("Common_Level4_Title"), TextOf(Battle + "LevelTitle"));
        Assert.Null(GameObject.Find(UI + "RU/StarCount"));

        Host.TapUI(Battle + "NormalTag");
        Host.TapUI(Battle + "ToBattleButton");
        TestGame.RunUntilScene("LoadingScene", 2f);
        Assert.Equal(SceneName.Level5, MonitorData.Instance.GetLoadingScene());
        Assert.Equal(GameDifficulty.normal, MonitorData.Instance.difficulty);
        TestGame.AssertCleanLog();
    }

    // The map under a finger: with map 1 cleared the map opens at its end, stage 10 left of the
    // screen, where a tap reaches nothing; a drag to the right brings it on, and a tap on it opens
    // its Battle window.
    [Fact]
    public void DragBringsStageOnScreen()
    {
        Player(3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3);
        OpenMap("WorldMap");
        Assert.True(GameObject.Find(Map + "Level10/Area").transform.position.x < 0f);
        TapStage(10);
        Host.RunSeconds(2f);
        Assert.Null(GameObject.Find(Battle));

        Host.DragWorld(new Vector3(300f, 540f, 0f), new Vector3(1700f, 540f, 0f));   // the map's camera shows world x, y as pixels
        Assert.InRange(GameObject.Find(Map + "Level10/Area").transform.position.x, 100f, 1820f);
        TapStage(10);
        Host.RunSeconds(2f);
        Assert.Equal(LTLocalization.GetText("Common_Level9_Title"), TextOf(Battle + "LevelTitle"));
        TestGame.AssertCleanLog();
    }

    // The challenge: its tag shows the stage's rules; with a tower equipped on a stage that bans
    // towers the start is refused with the ban's tip, and the window's shortcut to the lab opens it
    // over the map (the Battle window to be shown again on return).
    [Fact]
    public void ChallengeRefusesBannedTowers()
    {
        Player(3, 3, 3, 3);
        XmlOperation.SaveLabSelectionInfo(new Dictionary<ItemName, string> { { ItemName.Build0, "Highshot" } });
        OpenMap("WorldMap");
        TapStage(5);
        Host.RunSeconds(2f);
        Host.TapUI(Battle + "ChallengeTag");
        Assert.Equal(string.Format(LTLocalization.GetText("Mission_ChallengeRule1"), 1), TextOf(Battle + "NormalContent/ChallengeParent/Rule1/Text"));
        Assert.Equal(LTLocalization.GetText("Mission_ChallengeRule6"), TextOf(Battle + "NormalContent/ChallengeParent/Rule2/Text"));

        Host.TapUI(Battle + "ToBattleButton");
        Host.RunSeconds(0.5f);
        Assert.Equal("WorldMap", TestGame.Scene);
        Assert.Equal(LTLocalization.GetText("Mission_ChallengeTurretDisable"), TextOf(Battle + "UnusedTips/Text"));
        Assert.True(GameObject.Find(Battle + "UnusedTips").GetComponent<CanvasGroup>().alpha > 0.5f);
        TestGame.AssertCleanLog();

        Host.TapUI(Battle + "ItemArea");
        Assert.True(MonitorData.Instance.needDisplayBattle);
        Assert.NotNull(GameObject.Find("Canvas/ChangeEffect"));
    }

    // Each stage's challenge: the rule's prefab (SceneDataHolder.ChallengeTypeToName) and its
    // text with the stage's value, for the rule types the level data uses (each stage the next to play).
    [Fact]
    public void ChallengeTagShowsEachStagesRule()
    {
        var rules = new[] { (1, "RuleEnemyHealthUp", 8, "50%"), (9, "RuleEnergyDown", 4, "30%"), (10, "RuleChallengeBoss", 9, ""), (12, "RuleEnemyHealthUp", 8, "50%") };
        foreach (var (stage, prefab, type, value) in rules)
        {
            Player(Enumerable.Repeat(3, stage - 1).ToArray());
            OpenMap(stage < 12 ? "WorldMap" : "WorldMap2");
            TapStage(stage);
            Assert.True(Host.RunUntil(() =>
            {
                if (GameObject.Find("Canvas/TalkWindow(Clone)") != null)
                    Host.TapUI("Canvas/TalkWindow(Clone)");
                return GameObject.Find(Battle) != null;
            }, 5f), "no Battle window on stage " + stage);
            Host.RunSeconds(1f);
            Host.TapUI(Battle + "ChallengeTag");
            const string rule = Battle + "NormalContent/ChallengeParent/Rule1/";
            Assert.Equal(string.Format(LTLocalization.GetText("Mission_ChallengeRule" + type), value), TextOf(rule + "Text"));
            Assert.NotNull(GameObject.Find(rule + prefab));
            TestGame.AssertCleanLog();
        }
    }

    // The Battle window's views filled from the save: the stage's grade stars, the chosen difficulty's
    // missions and tag colours, the stage's mode, the equipped towers and skill.
    [Fact]
    public void BattleWindowShowsGradeMissionsAndLoadout()
    {
        Player(3, 3, 2);
        XmlOperation.SaveLabSelectionInfo(new Dictionary<ItemName, string> { { ItemName.Build0, "Highshot" }, { ItemName.Build1, "SuperLaserGun" } });
        XmlOperation.SaveSeletionSkill(ItemName.Skill0, "SkillA");
        OpenMap("WorldMap");
        TapStage(3);
        Host.RunSeconds(1f);
        Host.TapUI(Battle + "NormalTag");

        Assert.NotNull(GameObject.Find(Battle + "LeftStar"));
        Assert.NotNull(GameObject.Find(Battle + "MiddleStar"));
        Assert.Null(GameObject.Find(Battle + "RightStar"));
        const string missions = Battle + "NormalContent/NormalParent/";
        Assert.Equal(LTLocalization.GetText("Common_Achieved"), TextOf(missions + "Mission1/Completed"));
        Assert.Equal(LTLocalization.GetText("Mission_NormalRule1"), TextOf(missions + "Mission2/Content"));
        Assert.Equal(LTLocalization.GetText("Mission_NormalRule2"), TextOf(missions + "Mission3/Content"));
        Assert.Equal(Color.white, GameObject.Find(Battle + "NormalTag/Text").GetComponent<Text>().color);
        Assert.Equal(1f, GameObject.Find(Battle + "EasyTag/Text").GetComponent<Text>().color.a);
        Assert.Equal(LTLocalization.GetText("WolrdMap_BattleClassicMode"), TextOf(Battle + "FightModeTag/Text"));
        Assert.Equal("Highshot_1", GameObject.Find(Battle + "ItemArea/Item1").GetComponent<Image>().sprite.name);
        Assert.Equal("SuperLaserGun_1", GameObject.Find(Battle + "ItemArea/Item2").GetComponent<Image>().sprite.name);
        Assert.False(GameObject.Find(Battle + "ItemArea/Item3").GetComponent<Image>().enabled);
        Assert.Equal("SkillA", GameObject.Find(Battle + "SkillArea/Skill1").GetComponent<Image>().sprite.name);
        TestGame.AssertCleanLog();
    }

    // Not enough stars: the pay-star panel shows the stars missing and asks 1000 gold a missing
    // star; with too little gold the unlock is refused (the coins window opens, nothing is spent);
    // with enough, the gold is spent, the stage saved as paid, and its Battle window opens.
    [Fact]
    public void PayStarPanelUnlocksStageForGold()
    {
        Player(1, 1, 1);
        OpenMap("WorldMap");
        TapStage(4);
        Host.RunSeconds(0.5f);
        Assert.Equal("1000", TextOf("Canvas/PayStarPanel(Clone)/Window/UnlockButton/Text"));
        Assert.Equal(string.Format(LTLocalization.GetText("PayStar_LessStar"), 1), TextOf("Canvas/PayStarPanel(Clone)/Window/StarDescr"));
        Assert.Equal("1000 X <Color=Yellow>1</Color>", TextOf("Canvas/PayStarPanel(Clone)/Window/Cost"));
        Host.TapUI("Canvas/PayStarPanel(Clone)/Window/UnlockButton");
        Host.RunSeconds(0.5f);
        Assert.Null(GameObject.Find("Canvas/PayStarPanel(Clone)"));
        Assert.NotNull(GameObject.Find("Canvas/CoinsWindow/Mask"));
        Assert.False(XmlOperation.GetStagePayData(3));

        XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, 1500);
        XmlOperation.WriteXmlFile();
        OpenMap("WorldMap");
        TapStage(4);
        Host.RunSeconds(0.5f);
        Host.TapUI("Canvas/PayStarPanel(Clone)/Window/UnlockButton");
        Host.RunSeconds(2f);
        Assert.Equal("500", TestGame.Saved("SaveData.xml").Element("HeroInfomation").Attribute("Gold").Value);
        Assert.True(XmlOperation.GetStagePayData(3));
        Assert.Equal(LTLocalization.GetText("Common_Level3_Title"), TextOf(Battle + "LevelTitle"));
        TestGame.AssertCleanLog();
    }

    // The gates' order: on map 2 a stage past the last open one says "to be continued" before
    // its lock is checked (a new player has not unlocked it either).
    [Fact]
    public void ComingSoonGateComesBeforeLock()
    {
        Player();
        OpenMap("WorldMap2");
        TapStage(15);
        Assert.Equal(LTLocalization.GetText("WorldMap_ToBeContinued"), TextOf("Canvas/FrontCanvas/Tips/Text"));
        TestGame.AssertCleanLog();
    }
}
