using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    const string StartButton = "Homepage/PressKey/StartButton";

    // Loads the title and runs it until its start button shows (save data read, login done).
    static void StartTitle()
    {
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find(StartButton) != null, 10f), "no start button");
    }

    // The start for a new player, then the opening comic: the licence check refuses (the quit is recorded), the save files
    // are copied and the login, sign-in and unlocks saved; Escape asks the SDK to exit; the start
    // button leads to the opening comic, whose pages tap through to the loading screen for Level0.
    [Fact]
    public void NewPlayerStartsThroughOpeningComic()
    {
        Host.Reset();
        TestGame.NewPlayer();
        StartTitle();

        Assert.True(Host.QuitRequested);
        Assert.Contains("GetSignature", Host.AndroidCalls);
        var promotion = TestGame.Saved("MonitorData2.xml").Element("Promotion");
        Assert.Equal("1", promotion.Element("FirstEnterGame").Value);
        Assert.NotEqual("0", promotion.Element("SignInIndex").Value);
        Assert.Equal(1, MonitorData.Instance.SignInIndex);
        Assert.NotEqual("0", TestGame.Saved("MonitorData2.xml").Element("Date").Element("LastLoginDate").Value);
        var lab = TestGame.Saved("SaveData.xml").Element("SamLab");
        Assert.Equal("1", lab.Element("TowerItem").Attribute("Highshot").Value);       // unlocked from the start
        Assert.Equal("0", lab.Element("TowerItem").Attribute("AlphaLaserGun").Value);  // needs stage 1
        Assert.Equal("1", lab.Element("RoleSkill").Attribute("SkillC").Value);         // hero level 1
        Assert.Equal("0", lab.Element("RoleSkill").Attribute("SkillA").Value);         // hero level 3

        Host.PressKey(KeyCode.Escape);
        Assert.Contains("onBackPressed", Host.AndroidCalls);

        Host.TapUI(StartButton);
        TestGame.RunUntilScene("ComicOfBegin", 3f);
        for (int page = 0; page < 3; page++)
        {
            Host.RunSeconds(0.5f);
            Host.TapUI("Canvas/Background");   // shows the whole page
            Host.TapUI("Canvas/SkipButton");
        }
        TestGame.RunUntilScene("LoadingScene", 1f);
        Assert.Equal(SceneName.Level0, MonitorData.Instance.GetLoadingScene());
        TestGame.AssertCleanLog();
    }

    // The start for a returning player, then the loading screen: a second start finds the saved files (a copy would make a
    // new player again) and leads through the loading screen, whose tips go on by a tap, to the map.
    [Fact]
    public void ReturningPlayerStartsThroughLoadingToWorldMap()
    {
        Host.Reset();
        TestGame.NewPlayer();
        StartTitle();
        Host.Reset();
        TestGame.NewRun();
        StartTitle();

        Host.TapUI(StartButton);
        TestGame.RunUntilScene("LoadingScene", 3f);
        Host.RunSeconds(0.5f);
        Text tips = GameObject.Find("Canvas/TipsButton/TipsText").GetComponent<Text>();
        int tip = Enumerable.Range(1, 22).First(i => tips.text == LTLocalization.GetText("Loading_Tips" + i, false));
        Host.TapUI("Canvas/TipsButton");
        Assert.Equal(LTLocalization.GetText("Loading_Tips" + (tip % 22 + 1), false), tips.text);

        TestGame.RunUntilScene("WorldMap", 5f);
        Host.RunSeconds(1f);
        TestGame.AssertCleanLog();
    }

    // The start after the device's region changed: dates the save holds as another region wrote them
    // (German, day first) still let the save data load and the title come up.
    [Fact]
    public void ReturningPlayerStartsAfterTheRegionChanged()
    {
        Host.Reset();
        TestGame.NewPlayer();
        StartTitle();
        string file = System.IO.Path.Combine(Application.persistentDataPath, "Data", "MonitorData2.xml");
        var doc = System.Xml.Linq.XDocument.Load(file);
        foreach (var date in doc.Root.Element("Archive").Element("Date").Elements())
            date.Value = "20.01.2026 18:30:00";
        doc.Save(file);
        Host.Reset();
        TestGame.NewRun();
        StartTitle();
        TestGame.AssertCleanLog();
    }

    // The closing comic: its pages tap through to the loading screen for the world map.
    [Fact]
    public void ClosingComicTapsThroughToWorldMap()
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("ComicOfEnd");
        for (int page = 0; page < 2; page++)
        {
            Host.RunSeconds(0.5f);
            Host.TapUI("Canvas/Background");
            Host.TapUI("Canvas/SkipButton");
        }
        TestGame.RunUntilScene("LoadingScene", 1f);
        Assert.Equal(SceneName.WorldMap, MonitorData.Instance.GetLoadingScene());
        Assert.Equal(SceneName.ComicOfEnd, MonitorData.Instance.GetLastScene());
        TestGame.AssertCleanLog();
    }
}
