using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SidePanelTests
{
    const string StartButton = "Homepage/PressKey/StartButton";

    static void StartTitle()
    {
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find(StartButton) != null, 10f), "no start button");
    }

    // The map a returning player reaches: a first run of the title makes the save files, made
    // changes them through the game's own save calls, and a new run starts from those files.
    static void OpenMap(Action made)
    {
        Host.Reset();
        TestGame.NewPlayer();
        StartTitle();
        TestGame.EmptyLoadout();
        made();
        XmlOperation.WriteXmlFile();
        Host.Reset();
        TestGame.NewRun();
        StartTitle();
        Host.TapUI(StartButton);
        TestGame.RunUntilScene("WorldMap", 10f);
        Host.RunSeconds(1f);
    }

    // Taps a side panel's button on the map and runs until the panel is shown.
    static void OpenPanel(string button, string scene)
    {
        Host.TapUI("Canvas/ChildTransform/UI/" + button);
        Assert.True(Host.RunUntil(() => GameObject.Find("Canvas/Scene" + scene) != null, 2f), "no panel " + scene);
        Host.RunSeconds(0.5f);
    }

    static string TextOf(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    // The lab: a locked tower shows the stage that unlocks it; an open one shows its level info (the chosen
    // level's cost and description, its row marked); two are equipped, the first removed (the second
    // moves up a slot), and the lab saves that on back.
    [Fact]
    public void LabEquipsTowersAndSavesOnBack()
    {
        OpenMap(() => { });
        OpenPanel("LB/SamLabButton", "SamLab");
        const string lab = "Canvas/SceneSamLab/";
        const string towers = lab + "BottomContent/ItemWindow/TowerItem/";

        Host.TapUI(towers + "Item1/Button");   // AlphaLaserGun, unlocked by stage 1
        Assert.Equal(string.Format(LTLocalization.GetText("Samlab_BuildingUnlock"), 1), TextOf(lab + "Tips/Text"));

        foreach (string item in new[] { "Item4", "Item5" })   // Highshot, SuperLaserGun
        {
            Host.TapUI(towers + item + "/Button");
            Host.RunSeconds(0.5f);
            Host.TapUI(lab + "DescrWindow/DescrButton");
            Host.RunSeconds(0.5f);
        }
        Host.TapUI(towers + "Item4/Button");
        Host.RunSeconds(0.5f);
        Assert.Equal(LTLocalization.GetText("Build_Highshot"), TextOf(lab + "DescrWindow/ItemName"));
        Host.TapUI(lab + "DescrWindow/LvButtons/Lv2Button");
        Assert.Equal(JsonOperation.ReadBuildLvData("Highshot").Cost2.ToString(), TextOf(lab + "DescrWindow/ItemCost"));
        Assert.Equal(JsonOperation.ReadBuildLvData().GetDescr(ItemName.Highshot, 2), TextOf(lab + "DescrWindow/ItemDescr"));
        Assert.NotEqual(GameObject.Find(lab + "DescrWindow/LvButtons/Lv2Button/Text").GetComponent<Text>().color,
            GameObject.Find(lab + "DescrWindow/LvButtons/Lv1Button/Text").GetComponent<Text>().color);
        Host.TapUI(lab + "DescrWindow/DescrButton");   // removes it
        Host.RunSeconds(0.5f);

        Host.TapUI(lab + "CloseButton");
        Host.RunSeconds(0.5f);
        Assert.Null(GameObject.Find("Canvas/SceneSamLab"));
        var selection = TestGame.Saved("SaveData.xml").Element("SamLab").Element("SelectionBuild");
        Assert.Equal("SuperLaserGun", selection.Attribute("Build0").Value);
        Assert.Equal("Null", selection.Attribute("Build1").Value);
        TestGame.AssertCleanLog();
    }

    // The hero panel: a locked skill only tells its unlock level; two open skills fill the two slots, the
    // first slot's skill is removed from its slot, and the hero saves the slots on back.
    [Fact]
    public void HeroEquipsSkillsAndSavesOnBack()
    {
        OpenMap(() => XmlOperation.SaveSkillUnlock(ItemName.SkillA));   // SkillC is open at level 1
        OpenPanel("LB/HeroButton", "Hero");
        const string hero = "Canvas/SceneHero/";

        Host.TapUI(hero + "SkillListWindow/window/SkillB");
        Assert.Equal(string.Format(LTLocalization.GetText("Hero_SkillUnlock"), 5), TextOf(hero + "Tips/Text"));

        foreach (string skill in new[] { "SkillC", "SkillA" })
        {
            Host.TapUI(hero + "SkillListWindow/window/" + skill);
            Host.RunSeconds(0.5f);
            Host.TapUI(hero + "SkillInfoWindow/DescrButton");
            Host.RunSeconds(0.5f);
        }
        Host.TapUI(hero + "SkillChoiseWindow/Skill0");
        Host.RunSeconds(0.5f);
        Assert.Equal(LTLocalization.GetText("SkillC_Name"), TextOf(hero + "SkillInfoWindow/Name"));
        Assert.Equal(LTLocalization.GetText("Samlab_DemountButton"), TextOf(hero + "SkillInfoWindow/DescrButton/Text"));
        Host.TapUI(hero + "SkillInfoWindow/DescrButton");
        Host.RunSeconds(0.5f);

        Host.TapUI(hero + "CloseButton");
        Host.RunSeconds(0.5f);
        Assert.Null(GameObject.Find("Canvas/SceneHero"));
        var selection = TestGame.Saved("SaveData.xml").Element("SamLab").Element("SelectionSkill");
        Assert.Equal("Null", selection.Attribute("Skill0").Value);
        Assert.Equal("SkillA", selection.Attribute("Skill1").Value);
        TestGame.AssertCleanLog();
    }

    static int Cost(string item)
    {
        return int.Parse(JsonOperation.ReadShopItemJson()[item][ShopItemDataType.Cost]);
    }

    // The shop: a green bean is bought with gold; the hero offer (Pnvu) takes the hero to the top level
    // with every skill for its gold and shows its panel until tapped away; then the gold left is
    // short of the frost's cost, which is refused. All of it is in the save.
    [Fact]
    public void ShopBuysWithGoldAndRefusesWhenShort()
    {
        int gold = Cost("GreenBean") + Cost("Pnvu") + Cost("TheFrostFalls") - 1;
        OpenMap(() => XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, gold));
        OpenPanel("LB/ShopButton", "Shop");
        const string shop = "Canvas/SceneShop/Content/";

        Host.TapUI(shop + "GreenBean/Button");
        Assert.Equal("1", TextOf(shop + "GreenBean/CountValue"));
        Host.TapUI(shop + "Pnvu/Button");
        Host.RunSeconds(1f);
        Host.TapUI("Canvas/PnvuPanel(Clone)/MaskButton");   // ends the level-up animation
        Host.TapUI("Canvas/PnvuPanel(Clone)/Mask");
        Host.RunFrames(1);
        Assert.Null(GameObject.Find("Canvas/PnvuPanel(Clone)"));
        Host.TapUI(shop + "TheFrostFalls/Button");
        Assert.Equal("0", TextOf(shop + "TheFrostFalls/CountValue"));

        Host.TapUI("Canvas/SceneShop/ReturnButton");
        Host.RunSeconds(0.5f);
        var save = TestGame.Saved("SaveData.xml");
        Assert.Equal(Cost("TheFrostFalls") - 1, int.Parse(save.Element("HeroInfomation").Attribute("Gold").Value));
        Assert.Equal("30", save.Element("HeroInfomation").Attribute("Level").Value);
        Assert.Equal("1", save.Element("Shop").Attribute("GreenBean").Value);
        Assert.Equal("0", save.Element("Shop").Attribute("TheFrostFalls").Value);
        Assert.All(save.Element("SamLab").Element("RoleSkill").Attributes(), a => Assert.Equal("1", a.Value));
        TestGame.AssertCleanLog();
    }

    // Achievements: the reached achievement (Ted) is listed first and its claim pays its award and marks it
    // claimed; the unreached one after it (stage 1 not cleared) pays nothing.
    [Fact]
    public void AchievementClaimPaysOnlyAReachedOne()
    {
        var ted = JsonOperation.ReadAchievementContentJson()[AchievementName.Ted];
        OpenMap(() => XmlOperation.SaveAchievementDataXML(AchievementName.Ted, ted.value));
        int gold = XmlOperation.LoadHeroInfoData()[HeroInfomationType.Gold];
        OpenPanel("RB/AchievementButton", "Achievement");
        const string list = "Canvas/SceneAchievement/Scroll/Content/";

        Assert.Equal("Ted", GameObject.Find(list + "Ted").transform.parent.GetChild(1).name);
        Host.TapUI(list + "StageMaster1/CompleteArea/GoldButton");
        Host.TapUI(list + "Ted/CompleteArea/GoldButton");
        Host.RunSeconds(1f);
        Assert.True(GameObject.Find(list + "Ted/CompleteArea/CompleteIma") != null);

        Host.TapUI("Canvas/SceneAchievement/BackButton");
        Host.RunSeconds(0.5f);
        Assert.Equal(gold + ted.award, int.Parse(TestGame.Saved("SaveData.xml").Element("HeroInfomation").Attribute("Gold").Value));
        var saved = TestGame.Saved("MonitorData.xml").Element("AchievementData");
        Assert.Equal("65535", saved.Attribute("Ted").Value);
        Assert.Equal("0", saved.Attribute("StageMaster1").Value);
        TestGame.AssertCleanLog();
    }

    // The enemy book for a player who has met no enemy: nothing is shown, and the skill arrows (no skills to
    // page through) do nothing.
    [Fact]
    public void EncyclopediaWithNoEnemyMetIgnoresSkillArrows()
    {
        OpenMap(() => { });
        OpenPanel("RB/SpectersButton", "Specters");
        const string book = "Canvas/SceneSpecters/";
        Host.TapUI(book + "RightContent/SkillLeft");
        Host.TapUI(book + "RightContent/SkillRight");
        Host.RunSeconds(0.5f);
        Assert.Equal("", TextOf(book + "RightContent/Skill/Text"));
        TestGame.AssertCleanLog();
    }

    // The enemy book: of the enemies met (Nurse, Doctor) the first in the book's order is shown with its
    // data; an unmet one is dark and does nothing; a met one is selected; the up and down buttons
    // scroll the pages into view.
    [Fact]
    public void EncyclopediaShowsMetEnemiesWithTheirData()
    {
        OpenMap(() =>
        {
            XmlOperation.SaveEnemyMeetDataXML("Nurse");
            XmlOperation.SaveEnemyMeetDataXML("Doctor");
        });
        OpenPanel("RB/SpectersButton", "Specters");
        const string book = "Canvas/SceneSpecters/";
        const string icons = book + "LeftContent/Scroll/Icons/Page1/";
        var data = JsonOperation.ReadEnemyDataJson();

        Assert.Equal(LTLocalization.GetText("Enemy_Nurse"), TextOf(book + "RightContent/Name"));
        Assert.Equal(data["Nurse"][EnemyDataType.HealthGrade], TextOf(book + "RightContent/Health"));
        Assert.Equal(LTLocalization.GetText("Enemy_Nurse_Tag"), TextOf(book + "RightContent/Descr"));
        Assert.Equal(Color.black, GameObject.Find(icons + "Cell4/Syringe").GetComponent<Image>().color);
        Host.TapUI(icons + "Cell4/Syringe");
        Host.RunSeconds(0.5f);
        Assert.Equal(LTLocalization.GetText("Enemy_Nurse"), TextOf(book + "RightContent/Name"));

        Host.TapUI(icons + "Cell6/Doctor");
        Host.RunSeconds(0.5f);
        Assert.Equal(LTLocalization.GetText("Enemy_Doctor"), TextOf(book + "RightContent/Name"));
        Assert.Equal(data["Doctor"][EnemyDataType.DamageGrade], TextOf(book + "RightContent/Atk"));

        ScrollPage pages = GameObject.Find(book + "LeftContent/Scroll").GetComponent<ScrollPage>();
        System.Func<int, float> offView = page => System.Math.Abs(GameObject.Find(book + "LeftContent/Scroll/Icons/Page" + page).transform.position.x
            - pages.transform.position.x);
        Host.TapUI(book + "LeftContent/DownButton");
        Assert.Equal(0, pages.currentPageIndex);
        Host.TapUI(book + "LeftContent/UpButton");
        Assert.Equal(1, pages.currentPageIndex);
        Host.RunSeconds(2f);
        Assert.True(offView(2) < 1f, "page 2 not scrolled into view");
        Host.TapUI(book + "LeftContent/DownButton");
        Assert.Equal(0, pages.currentPageIndex);
        Host.RunSeconds(2f);
        Assert.True(offView(1) < 1f, "page 1 not scrolled back");

        Host.TapUI(book + "CloseButton");
        Host.RunSeconds(0.5f);
        Assert.Null(GameObject.Find("Canvas/SceneSpecters"));
        TestGame.AssertCleanLog();
    }
}
