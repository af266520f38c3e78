using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The map's services: each opened from its button, through SDKInterface and the
// Android bridge stand-in, with what the game grants or saves read back from the save files.
public class ServiceTests
{
    const string RU = "Canvas/ChildTransform/UI/RU/";

    // A player past the title (save files, login and sign-in day done) on the world map: a new
    // player, or the next run of the same one.
    static void OnMap(bool newPlayer = true)
    {
        Host.Reset();
        if (newPlayer)
            TestGame.NewPlayer();
        else
            TestGame.NewRun();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f), "no start button");
        Host.LoadScene("WorldMap");
        Host.RunSeconds(1f);
    }

    // Moves a date the game saved (MonitorData2.xml Date/name) back by hours, as time passing
    // before the next run.
    static void HoursPass(string name, double hours)
    {
        string file = System.IO.Path.Combine(Application.persistentDataPath, "Data", "MonitorData2.xml");
        var doc = System.Xml.Linq.XDocument.Load(file);
        var date = doc.Root.Element("Archive").Element("Date").Element(name);
        date.Value = System.DateTime.Parse(date.Value).AddHours(-hours).ToString();
        doc.Save(file);
    }

    static int SavedGold()
    {
        return int.Parse(TestGame.Saved("SaveData.xml").Element("HeroInfomation").Attribute("Gold").Value);
    }

    // The sign-in award: on the first day its award (500 gold) is granted and saved; a second claim that day
    // grants nothing; on the next day the next award (2 green beans) is granted.
    [Fact]
    public void SignInGrantsEachDaysAwardOnce()
    {
        OnMap();
        Host.TapUI(RU + "SignInButton");
        Host.RunSeconds(2f);
        Assert.Equal(500, SavedGold());
        Host.TapUI("Canvas/ChildTransform/UI/SignInAwardPanel(Clone)/Window/CloseButton");
        Host.RunSeconds(1f);
        Host.TapUI(RU + "SignInButton");
        Host.RunSeconds(2f);
        Assert.Equal(500, SavedGold());
        Assert.Equal(1, XmlOperation.GetSignIn(PromotionData.SignInGot));

        HoursPass("LastLoginDate", 24);
        OnMap(false);
        Host.TapUI(RU + "SignInButton");
        Host.RunSeconds(2f);
        Assert.Equal("2", TestGame.Saved("SaveData.xml").Element("Shop").Attribute("GreenBean").Value);
        Assert.Equal(2, XmlOperation.GetSignIn(PromotionData.SignInGot));
        Assert.True(GameObject.Find("Canvas/ChildTransform/UI/SignInAwardPanel(Clone)/Window/Award/1/Got").activeSelf);
        TestGame.AssertCleanLog();
    }

    // The ad for a reward: half an hour after the last video (here the first run) the ad is there; it completes,
    // gives 300 gold and is counted, and the button hides for 30 minutes, also on the next run.
    [Fact]
    public void VideoGivesGoldThenCoolsDown()
    {
        OnMap();
        Assert.Null(GameObject.Find(RU + "VideoButton"));
        HoursPass("DayVideoDate", 0.5);
        OnMap(false);
        Host.TapUI(RU + "VideoButton");
        Host.RunSeconds(1f);
        Assert.Contains("ShowVideoAd", Host.AndroidCalls);
        Assert.Contains("CountEvent WorldMap_Video,", Host.AndroidCalls);
        Assert.Equal(300, SavedGold());
        Assert.Null(GameObject.Find(RU + "VideoButton"));

        OnMap(false);
        Assert.Contains("HasVideo", Host.AndroidCalls);
        Assert.Null(GameObject.Find(RU + "VideoButton"));
        TestGame.AssertCleanLog();
    }

    // The follow offer: following opens the page and gives 500 gold once; the flag is saved and the offer is
    // gone on the next run.
    [Fact]
    public void FollowGivesGoldOnce()
    {
        OnMap();
        Host.TapUI(RU + "FaceBookButton");
        Host.RunSeconds(0.5f);
        Host.TapUI("Canvas/FaceBookFollowPanel(Clone)/Window/FollowButton");
        Host.RunSeconds(2f);
        Assert.Single(Host.OpenedUrls);
        Assert.Equal(500, SavedGold());
        Assert.Null(GameObject.Find(RU + "FaceBookButton"));

        OnMap(false);
        Assert.Equal(1, XmlOperation.GetPromotionData(PromotionData.FaceBookFollow));
        Assert.Null(GameObject.Find(RU + "FaceBookButton"));
        TestGame.AssertCleanLog();
    }

    // The store lists its prices; coins, all levels and restore each reach the store, which
    // answers unpaid: nothing is granted, a failure tip shows. A purchase the test approves gives
    // the coin pack's 2000 gold, saved and shown on the map, and reports its price.
    [Fact]
    public void StorePurchasesGrantOnlyWhenPaid()
    {
        const string Store = "Canvas/CoinsWindow/";
        const string Items = Store + "Window/Scroll/Content/";
        OnMap();
        Host.TapUI(RU + "PurchaseButton");
        Host.RunSeconds(0.5f);
        Assert.Equal("$ 0.99", GameObject.Find(Items + "Page1/Item1/PriceButton/Price").GetComponent<Text>().text);
        foreach (string item in new[] { "Page1/Item1", "Page1/Item3/PriceButton", "Page2/StageItem", "Page2/RestoreItem" })
        {
            if (item == "Page2/StageItem")
            {
                Host.TapUI(Store + "Window/RightButton");   // its arrow scrolls the second page onto the screen
                Host.RunSeconds(1.5f);
            }
            Host.TapUI(Items + item);
            Host.RunSeconds(0.5f);
            Assert.NotNull(GameObject.Find(Store + "TipsParent/Failed"));
            Host.TapUI(Store + "TipsParent/Failed");
            Host.RunSeconds(0.5f);
        }
        Assert.Equal(new[] { "Purchase g7_tgaa011609002.coins1.99", "Purchase g7_tgaa011609002.coins3.1999",
            "Purchase g7_tgaa011609002.alllevel.299" }, Host.AndroidCalls.Where(c => c.StartsWith("Purchase")));
        Assert.Equal("TryGetInventory g7_tgaa011609002.alllevel.299", Host.AndroidCalls.Last());
        Assert.Equal(0, SavedGold());
        Assert.False(PromotionDataInstance.Instance.IsStagePayer());

        Host.TapUI(Store + "Window/LeftButton");
        Host.RunSeconds(1.5f);
        Host.ApproveNextPurchase();
        Host.TapUI(Items + "Page1/Item1");
        Host.RunSeconds(0.5f);
        Assert.NotNull(GameObject.Find(Store + "TipsParent/Succeed"));
        Assert.Equal(2000, SavedGold());
        Assert.Contains(Host.AndroidCalls, c => c.StartsWith("CountEvent Purchase_Buy,PurchaseType!coin99!Price!0.99!Code!USD!"));
        Assert.Equal("2000", GameObject.Find(RU + "GoldCount").GetComponent<Text>().text);
        TestGame.AssertCleanLog();
    }

    // Settings: sound and control type are saved to SettingData.xml; the cloud button opens nothing on
    // Android; a mail reaches the SDK with its text; a new language is saved and the map comes back
    // in it.
    [Fact]
    public void SettingsSaveAndTheMapComesBackInTheNewLanguage()
    {
        const string Panel = "Canvas/ChildTransform/UI/WorldMapSettingPanel(Clone)/";
        OnMap();
        Host.TapUI(RU + "SettingButton");
        Host.TapUI(Panel + "Window/SoundButton");
        Host.TapUI(Panel + "Window/CTButton");
        var settings = System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(Application.persistentDataPath, "Data", "SettingData.xml")).Root;
        Assert.Equal("True", settings.Element("UnVoise").Value);
        Assert.Equal(((int)ControlType.Drag).ToString(), settings.Element("ControlType").Value);

        Host.TapUI(Panel + "Window/CloudButton");   // the cloud backup is iOS's: Android opens nothing
        Host.RunSeconds(1f);
        Assert.Equal(3, GameObject.Find(Panel.TrimEnd('/')).transform.childCount);   // Mask, Window, Tips

        Host.TapUI(Panel + "Window/MailButton");
        Host.RunSeconds(1f);
        GameObject.Find(Panel + "MailWriterPanel(Clone)/Window/Input/Text").GetComponent<Text>().text = "More levels, please";
        Host.TapUI(Panel + "MailWriterPanel(Clone)/Window/SendButton");
        Assert.Contains("SendEmailToUs More levels, please", Host.AndroidCalls);
        Host.RunSeconds(1f);

        try
        {
            Host.TapUI(Panel + "Window/LanguageButton");
            Host.RunSeconds(1f);
            Host.TapUI(Panel + "LanguagePanel(Clone)/Window/Buttonss/CN/CN");
            Host.TapUI(Panel + "LanguagePanel(Clone)/Window/GreenButton");
            TestGame.RunUntilScene("LoadingScene", 1f);
            TestGame.RunUntilScene("WorldMap", 5f);
            settings = System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(Application.persistentDataPath, "Data", "SettingData.xml")).Root;
            Assert.Equal("CN", settings.Element("Language").Value);
            Assert.Equal("商店", GameObject.Find("Canvas/ChildTransform/UI/LB/ShopButton/Text").GetComponent<Text>().text);
            TestGame.AssertCleanLog();
        }
        finally
        {
            // The next test is a new run: English, and the tables the panel re-read in Chinese.
            LTLocalization.ManualSetLanguage(SystemLanguage.English);
            JsonOperation.ReadAchievementContentJson(true);
            JsonOperation.ReadBuildJson(true);
            JsonOperation.ReadEnemyDataJson(true);
            JsonOperation.ReadShopItemJson(true);
        }
    }

    // Rating: on the first return after clearing stage 3 the map asks for the rating switch
    // ("pinglun") and the enemy health tuning ("health_config"); with no online parameters no
    // rating panel opens and the health factors keep their default. With "pinglun" at "1" the same
    // return opens the panel, which sends 1-3 stars as a mail and saves that the player has rated.
    [Fact]
    public void RatingPromptFollowsTheOnlineParameters()
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => XmlOperation.isLoaded, 5f));
        XmlOperation.SaveFirstFinishLevelValue(2, "True");   // as the stage's victory saves it
        XmlOperation.WriteLevelXmlFile();
        Host.LoadScene("WorldMap");
        Host.RunSeconds(1f);
        Assert.Equal(new[] { "getOnlineParam pinglun", "getOnlineParam health_config" }, Host.AndroidCalls.Where(c => c.StartsWith("getOnlineParam")));
        Assert.Null(GameObject.Find("Canvas/GradePanel(Clone)"));
        Assert.Equal(1f, MonitorData.Instance.normalHealthOnlineParam);

        Host.SetOnlineParam("pinglun", "1");
        XmlOperation.SaveFirstFinishLevelValue(2, "True");
        XmlOperation.WriteLevelXmlFile();
        Host.LoadScene("WorldMap");
        Host.RunSeconds(1f);
        Host.TapUI("Canvas/GradePanel(Clone)/Window/Star2");
        Host.TapUI("Canvas/GradePanel(Clone)/Window/SendButton");
        Assert.Contains("SendEmailToUs", Host.AndroidCalls);
        Assert.Equal("1", TestGame.Saved("MonitorData2.xml").Element("Promotion").Element("IsGraded").Value);
        Assert.Null(GameObject.Find("Canvas/GradePanel(Clone)"));
        TestGame.AssertCleanLog();
    }

    // The enemy health tuning: with "health_config" at "1.5|2|3" (easy|normal|challenge) a
    // level's enemies on Normal have twice the health they have with nothing set.
    [Fact]
    public void HealthConfigScalesEnemiesOnNormal()
    {
        var health = new System.Collections.Generic.List<float>();
        foreach (string config in new[] { null, "1.5|2|3" })
        {
            LevelManager level = TestGame.EnterLevel(1, () => { if (config != null) Host.SetOnlineParam("health_config", config); }, difficultyTag: "NormalTag");
            Assert.True(Host.RunUntil(() => level.Enemies != null && level.Enemies.Count > 0, 10f));
            health.Add(level.Enemies[0].GetComponent<Combat>().OrigiHealth);
        }
        Assert.Equal(2 * health[0], health[1]);
        TestGame.AssertCleanLog();
    }

    // The enemy health tuning on a device whose region writes decimals with a comma (German): the tuning's "1.5" is
    // still one and a half.
    [Fact]
    public void HealthConfigReadsAlikeInEveryRegion()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            Host.Reset();
            TestGame.NewPlayer();
            Host.LoadScene("Main");
            Assert.True(Host.RunUntil(() => XmlOperation.isLoaded, 5f));
            Host.SetOnlineParam("health_config", "1.5|2|3");
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            Host.LoadScene("WorldMap");
            Host.RunSeconds(1f);
            Assert.Equal(1.5f, MonitorData.Instance.easyHealthOnlineParam);
            Assert.Equal(2f, MonitorData.Instance.normalHealthOnlineParam);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
        TestGame.AssertCleanLog();
    }

    // The title's test button turns test mode on (its button shows, the two shop intervals
    // become 2 s); on a later visit of the title, whose new button it finds, it turns it off (the
    // data file's 30 s again).
    [Fact]
    public void TestButtonTogglesTestMode()
    {
        Host.Reset();
        TestGame.NewPlayer();
        for (int visit = 0; visit < 2; visit++)
        {
            Host.LoadScene("Main");
            Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f), "no start button");
            Host.TapUI("Homepage/Button");
            Assert.Equal(visit == 0, TestMode.Instance.isTest);
            Assert.Equal(visit == 0 ? 1f : 0f, GameObject.Find("Homepage/Button").GetComponent<Image>().color.a);
            string interval = visit == 0 ? "2" : "30";
            Assert.Equal(interval, JsonOperation.ReadShopItemJson()["WeaponGun"][ShopItemDataType.Interval]);
            Assert.Equal(interval, JsonOperation.ReadShopItemJson()["TreasureBox"][ShopItemDataType.Interval]);
        }
        TestGame.AssertCleanLog();
    }

    // Analytics: the title reports a first start, and a start on a later day (retention day 1); the map
    // reports the first clear of stage 1. Each reaches the analytics SDK as its event token.
    [Fact]
    public void TitleAndMapEventsReachAnalytics()
    {
        OnMap();
        Assert.Contains("AdjustEvent kw075k", Host.AndroidCalls);
        Assert.DoesNotContain("AdjustEvent f3fe5l", Host.AndroidCalls);

        HoursPass("LastLoginDate", 24);
        Host.Reset();
        TestGame.NewRun();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f), "no start button");
        Assert.Contains("AdjustEvent f3fe5l", Host.AndroidCalls);
        Assert.DoesNotContain("AdjustEvent kw075k", Host.AndroidCalls);

        XmlOperation.SaveFirstFinishLevelValue(0, "True");   // as stage 1's victory saves it
        XmlOperation.WriteLevelXmlFile();
        Host.LoadScene("WorldMap");
        Host.RunFrames(1);
        Assert.Contains("AdjustEvent 3ex7of", Host.AndroidCalls);
        TestGame.AssertCleanLog();
    }
}
