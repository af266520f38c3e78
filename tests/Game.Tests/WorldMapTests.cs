using System.Collections.Generic;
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

    // J4: the map shows what the save files hold: total stars, gold, hero level and EXP bar, each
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

    // J4, the story: the first return after a first clear of stage 4 plays its plot lines in the
    // talk window with the map's buttons hidden; taps finish a line, then go on; after the last the
    // buttons are back and the clear is marked as seen.
    [Fact]
    public void FirstReturnAfterClearPlaysStory()
    {
        Player(3, 3, 3, 3);
        XmlOperation.SaveFirstFinishLevelValue(3, "True");
        XmlOperation.WriteLevelXmlFile();
        OpenMap("WorldMap");

        Assert.Null(GameObject.Find(UI + "RU/StarCount"));
        for (int line = 0; line < 2; line++)
        {
            Host.TapUI("Canvas/TalkWindow(Clone)");
            Assert.Equal(LTLocalization.GetText("Plot_Tri_3_FinishLevel_" + line, true).Split(':')[1], TextOf("Canvas/TalkWindow(Clone)/ContentText"));
            Host.TapUI("Canvas/TalkWindow(Clone)");
        }
        Host.RunFrames(1);
        Assert.Null(GameObject.Find("Canvas/TalkWindow(Clone)"));
        Assert.Equal("12", TextOf(UI + "RU/StarCount"));
        Assert.Equal("Done", TestGame.Saved("LevelData.xml").Element("FirstFinishLevel").Attribute("Level4").Value);
        TestGame.AssertCleanLog();
    }

    // J4, the links between the maps: with map 1 cleared, a tap on its link to map 2 goes through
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

    // J4, back to the title: the map's back button, and Escape on a map with no panel open.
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
}
