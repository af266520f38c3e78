using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InLevelTests
{
    const string HUD = "Canvas/ChildTransform/";

    static void EnterLevel1(Action save = null, bool newPlayer = true) { TestGame.EnterLevel(1, save, newPlayer); }

    static GameObject FirstEnemy()
    {
        LevelManager level = LevelManager.instance;
        Assert.True(Host.RunUntil(() => level.Enemies != null && level.Enemies.Count > 0, 10f));
        return level.Enemies[0];
    }

    // The equipped piercing shot (SkillA, slot 1): a tap on its button, then a touch that
    // moves onto an enemy (the arrow follows the finger's moves) and is released casts it; the hero's skill animation fires the shot, whose 1.5 × the hero's attack (30)
    // kills the 20-HP ghost; the slot cools down for the skill's 12 s, refusing a cast meanwhile.
    [Fact]
    public void SkillShotHitsEnemyThenCoolsDown()
    {
        EnterLevel1(() => XmlOperation.SaveSeletionSkill(ItemName.Skill0, "SkillA"));
        const string Slot = HUD + "RightBottom/ItemParent/Skill1/";
        Combat enemy = FirstEnemy().GetComponent<Combat>();
        Host.RunSeconds(1f);
        float health = enemy.Health;
        Host.TapUI(Slot + "Icon");
        Vector3 ahead = enemy.transform.position + new Vector3(1, 0, 0);
        Host.DragWorld(ahead + new Vector3(0, 0, -0.5f), ahead);
        Assert.True(Host.RunUntil(() => enemy.Health < health, 2f), "the shot did not hit " + string.Join("\n", Host.LogLines) + " state " + GameObject.Find("SAM").GetComponent<PlayerControl>().State + " area " + (GameObject.Find(HUD + "SkillArea") != null) + " hero " + GameObject.Find("SAM").transform.position + " enemy " + enemy.transform.position);
        Assert.Equal(20f, health);
        Assert.True(enemy.IsDead());

        Image mask = GameObject.Find(Slot + "Mask").GetComponent<Image>();
        Assert.True(mask.enabled);
        Assert.Equal("12", GameObject.Find(Slot + "CoolDownText").GetComponent<Text>().text);
        Host.TapUI(Slot + "Icon");
        Assert.False(GameObject.Find(HUD + "SkillArea") != null);
        Assert.True(Host.RunUntil(() => !mask.enabled, 13f));
        TestGame.AssertCleanLog();
    }

    static string Saved(string item)
    {
        return TestGame.Saved("SaveData.xml").Element("Shop").Attribute(item).Value;
    }

    // The frost bottle (one in the save) freezes the ghost on the road for its 5 s; its use is
    // saved (none left) and the slot shows the pay prompt "+"; the next tap uses nothing but asks
    // the store for the item pack (the game pauses while it connects).
    [Fact]
    public void FrostBottleFreezesGhostsAndItsUseIsSaved()
    {
        EnterLevel1(() => XmlOperation.SaveShopItemValue(ShopItemType.TheFrostFalls, 1));
        const string Bottle = HUD + "ShopItemParent/TheFrostFalls";
        Text count = GameObject.Find(Bottle + "/Count").GetComponent<Text>();
        Assert.Equal("1", count.text);
        GameObject enemy = FirstEnemy();
        Host.TapUI(Bottle);
        Host.RunSeconds(0.5f);
        Vector3 frozen = enemy.transform.position;
        Host.RunSeconds(2f);
        Assert.Equal(frozen, enemy.transform.position);
        Assert.Equal("0", Saved("TheFrostFalls"));
        Assert.Equal("+", count.text);

        Host.TapUI(Bottle);
        Assert.NotNull(GameObject.Find(HUD + "PayTips/ConnectTips"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("0", Saved("TheFrostFalls"));
        TestGame.AssertCleanLog();
    }

    // The hero's death: a ghost's blow (through the game's own Combat call) kills the hero; on a
    // first death Qian's dialogue tells that he comes back (the game waits for it), then Qian
    // appears and revives him at full health, in control again.
    [Fact]
    public void DeadHeroIsRevivedByQian()
    {
        EnterLevel1();
        GameObject enemy = FirstEnemy();
        GameObject sam = GameObject.Find("SAM");
        PlayerControl hero = sam.GetComponent<PlayerControl>();
        Combat combat = sam.GetComponent<Combat>();
        combat.TakeDamage(enemy, combat.OrigiHealth);
        Assert.Equal(CharacterState.Dead, hero.State);
        Assert.True(Host.RunUntil(() => GameObject.Find("Canvas/TalkWindow(Clone)") != null, 2f));
        Assert.Equal(0f, Time.timeScale);
        while (GameObject.Find("Canvas/TalkWindow(Clone)") != null)
        {
            Host.TapUI("Canvas/TalkWindow(Clone)");
            Host.RunSeconds(0.5f);
        }
        Assert.True(Host.RunUntil(() => GameObject.Find("QIAN") != null, 3f));
        Assert.True(Host.RunUntil(() => combat.Health == combat.OrigiHealth, 8f), "not revived");
        Assert.Equal(CharacterState.Idle, hero.State);
        Assert.Equal("1", TestGame.Saved("MonitorData.xml").Element("EasterEggData").Attribute("GuidanceResurgence").Value);
        TestGame.AssertCleanLog();
    }

    // The hero walks up to the chest behind the library's back doors; the interaction icon
    // over it opens the doors and the chest, whose 300 gold are saved at once; the chest is the
    // level's mission 2 ("1 / 1").
    [Fact]
    public void ChestInteractionSavesItsGold()
    {
        EnterLevel1();
        Transform chest = GameObject.Find("Lv1TreasureBox").transform;
        Host.TapWorld(chest.position + new Vector3(0, 0, 1.2f));
        const string Icon = HUD + "MissionTipsIcon(Clone)/Button";
        Assert.True(Host.RunUntil(() => GameObject.Find(Icon) != null, 5f), "no interaction icon");
        Host.TapUI(Icon);
        Assert.Null(GameObject.Find(Icon));
        Assert.True(Host.RunUntil(() => GameObject.Find("Library/Library___Door/Library_007").transform.localRotation.eulerAngles.z > 100, 2f));
        Assert.True(Host.RunUntil(() => GameObject.Find(HUD + "ShopItemShow(Clone)") != null, 2f));
        Assert.Equal("300", TestGame.Saved("SaveData.xml").Element("HeroInfomation").Attribute("Gold").Value);
        Assert.True(chest.Find("effect_box(Clone)").gameObject.activeSelf);
        Assert.Equal("1 / 1", GameObject.Find(HUD + "RightTop/MissionTips/Value2").GetComponent<Text>().text);
        TestGame.AssertCleanLog();
    }

    // The mission tips show Level1's three missions unstarted; the hero's first kill reaches
    // the achievement "Enter the Hero": it is saved in MonitorData.xml at once and the tips window
    // slides in with its text.
    [Fact]
    public void HeroKillReachesAchievementSavedAndShown()
    {
        EnterLevel1();
        const string Missions = HUD + "RightTop/MissionTips/";
        foreach (var mission in new[] { "Value1:0 / 1", "Value2:0 / 1", "Value3:0 / 3" })
            Assert.Equal(mission.Split(':')[1], GameObject.Find(Missions + mission.Split(':')[0]).GetComponent<Text>().text);

        GameObject enemy = FirstEnemy();
        Host.TapWorld(enemy.transform.position + new Vector3(0, 1, 0));
        Assert.True(Host.RunUntil(() => enemy == null, 10f));
        Assert.Equal("1", TestGame.Saved("MonitorData.xml").Element("AchievementData").Attribute("TheHeroAppear").Value);
        Transform tips = GameObject.Find(HUD + "AchievementTips/TipsWindow").transform;
        Assert.Equal("Defeat an enemy with Sam himself.", tips.Find("Bg/Text").GetComponent<Text>().text);
        Assert.True(Host.RunUntil(() => tips.localPosition.x > 0, 1f));
        TestGame.AssertCleanLog();
    }

    const string Victory = HUD + "Victory(Clone)/";

    // The setting panel's cheat (ten taps) wins the level; the victory window's card of the
    // unlocked tower is tapped away.
    static void WinByCheat()
    {
        Host.TapUI(HUD + "RightTop/PauseButton");
        for (int i = 0; i < 10; i++)
            Host.TapUI(HUD + "SettingPanel(Clone)/Window/CheatButton");
        Assert.True(Host.RunUntil(() => GameObject.Find(Victory + "UnlockPanel(Clone)") != null, 10f));
        Host.RunSeconds(1f);
        Host.TapUI(Victory + "Mask");
        Host.RunSeconds(1f);
    }

    static int SavedGold()
    {
        return int.Parse(TestGame.Saved("SaveData.xml").Element("HeroInfomation").Attribute("Gold").Value);
    }

    // The ad in a level: the won level's gold (a cheat win: the level's 20 award gold) is doubled by
    // the video button: the ad stand-in completes the ad, the gold is saved once more and the window
    // shows twice the amount; the button is gone.
    [Fact]
    public void VictoryVideoDoublesTheGold()
    {
        EnterLevel1();
        WinByCheat();
        Text gold = GameObject.Find(Victory + "Window/Gold").GetComponent<Text>();
        Assert.Equal("20", gold.text);
        int saved = SavedGold();
        Host.TapUI(Victory + "Window/Video/VideoButton");
        Assert.True(Host.RunUntil(() => gold.text == "40", 5f));
        Assert.Equal(saved + 20, SavedGold());
        Assert.Null(GameObject.Find(Victory + "Window/Video"));
        Assert.Contains("ShowVideoAd", Host.AndroidCalls);
        TestGame.AssertCleanLog();
    }

    // Purchases in a level, the gift pack: when its time has come (the promotion's flag) the victory
    // window asks the store for the prices and shows the pack; buying goes to the store, which
    // answers unpaid: the failure shows, no gold or item is granted; cancel brings the window back.
    [Fact]
    public void UnpaidGiftPackAfterVictoryGrantsNothing()
    {
        EnterLevel1(() => XmlOperation.SavePromotionData(PromotionData.TimeToOpenGift, 1));
        WinByCheat();
        const string Gift = HUD + "PurchasePanel(Clone)/Window/";
        Assert.True(Host.RunUntil(() => GameObject.Find(Gift + "GreenButton") != null, 2f), "no gift pack");
        Assert.Null(GameObject.Find(Victory + "Window"));
        int gold = SavedGold();
        Host.TapUI(Gift + "GreenButton");
        Host.RunSeconds(0.5f);
        Assert.Contains(Host.AndroidCalls, c => c.StartsWith("Purchase ") && c.EndsWith(".gift.199"));
        Assert.Equal(Color.red, GameObject.Find(Gift + "Loading").GetComponent<Image>().color);
        Assert.Equal(gold, SavedGold());
        Assert.Equal("0", Saved("GreenBean"));
        Assert.Equal("+", GameObject.Find(HUD + "ShopItemParent/GreenBean/Count").GetComponent<Text>().text);
        Host.RunSeconds(1f);
        Host.TapUI(Gift + "RedButton");
        Host.RunSeconds(0.5f);
        Assert.Null(GameObject.Find(HUD + "PurchasePanel(Clone)"));
        Assert.NotNull(GameObject.Find(Victory + "Window/ContinueButton"));
        TestGame.AssertCleanLog();
    }

    // Purchases in a level: with no green bean left its slot opens the item pack's pay panel once the
    // store has told the price; paying goes to the store, which answers unpaid: the failure is
    // shown, no item is granted (slots and save stay empty), and the panel offers the pack again.
    [Fact]
    public void UnpaidItemPackGrantsNothing()
    {
        EnterLevel1();
        Host.TapUI(HUD + "ShopItemParent/GreenBean");
        const string Pay = HUD + "PayPanel(Clone)/Window/";
        Assert.True(Host.RunUntil(() => GameObject.Find(Pay + "PayWindow") != null, 3f));
        Assert.Contains(Host.AndroidCalls, c => c.StartsWith("GetIabInfo"));
        Host.TapUI(Pay + "PayWindow/PayButton");
        Assert.True(Host.RunUntil(() => GameObject.Find(Pay + "FailedTips") != null, 2f));
        Assert.Contains(Host.AndroidCalls, c => c.StartsWith("Purchase ") && c.EndsWith(".prop7.99"));
        foreach (string item in new[] { "GreenBean", "TheFrostFalls", "PowerfulBean" })
        {
            Assert.Equal("0", Saved(item));
            Assert.Equal("+", GameObject.Find(HUD + "ShopItemParent/" + item + "/Count").GetComponent<Text>().text);
        }
        Host.TapUI(Pay + "FailedTips");
        Assert.NotNull(GameObject.Find(Pay + "PayWindow/PayButton"));
        Assert.Equal(0f, Time.timeScale);
        TestGame.AssertCleanLog();
    }

    // The rules of the other consumables: the frost bottle is refused while no ghost is on the
    // road and the green bean while the hero's health is full (nothing used); a hurt hero is healed
    // by the bean's 300; the power bean hides the HUD for its 10 s, in which each tap hits every
    // ghost for 50 and the hero can't be hurt.
    [Fact]
    public void ConsumablesRefusedWhenWastedHealAndTapDamage()
    {
        EnterLevel1(() =>
        {
            foreach (ShopItemType item in new[] { ShopItemType.GreenBean, ShopItemType.TheFrostFalls, ShopItemType.PowerfulBean })
                XmlOperation.SaveShopItemValue(item, 1);
        });
        Assert.Empty(LevelManager.instance.Enemies ?? new List<GameObject>());
        Host.TapUI(HUD + "ShopItemParent/TheFrostFalls");
        Host.TapUI(HUD + "ShopItemParent/GreenBean");
        Host.RunSeconds(1.5f);
        Assert.Equal("1", Saved("TheFrostFalls"));
        Assert.Equal("1", Saved("GreenBean"));

        Combat hero = GameObject.Find("SAM").GetComponent<Combat>();
        GameObject enemy = FirstEnemy();
        hero.TakeDamage(enemy, 350);
        Host.TapUI(HUD + "ShopItemParent/GreenBean");
        Host.RunSeconds(0.5f);
        Assert.Equal(500 - 350 + 300, hero.Health);
        Assert.Equal("0", Saved("GreenBean"));

        Host.TapUI(HUD + "ShopItemParent/PowerfulBean");
        Host.RunSeconds(0.5f);
        Assert.Null(GameObject.Find(HUD + "LeftTop"));
        Assert.False(hero.CanBeAttacked);
        Host.TapWorld(Vector3.zero);
        Assert.True(Host.RunUntil(() => enemy == null, 2f));
        Assert.Equal("1", GameObject.Find(HUD + "PowerFulShow/HitTips/HitText").GetComponent<Text>().text);
        Assert.Equal("0", Saved("PowerfulBean"));
        Assert.True(Host.RunUntil(() => GameObject.Find(HUD + "LeftTop") != null, 10f));
        Assert.True(hero.CanBeAttacked);
        TestGame.AssertCleanLog();
    }

    // A found item: the green bean in the hall is picked up through its icon (one more bean,
    // saved, and the easter egg marked); on a later visit it is no longer there.
    [Fact]
    public void GreenBeanFoundOnceThenGone()
    {
        EnterLevel1();
        Host.TapWorld(GameObject.Find("SceneObj/GreenBean").transform.position + new Vector3(0, 0, 0.5f));
        const string Icon = HUD + "MissionTipsIcon(Clone)/Button";
        Assert.True(Host.RunUntil(() => GameObject.Find(Icon) != null, 5f), "no interaction icon");
        Host.TapUI(Icon);
        Host.RunSeconds(1f);
        Assert.Equal("1", Saved("GreenBean"));
        Assert.Equal("1", GameObject.Find(HUD + "ShopItemParent/GreenBean/Count").GetComponent<Text>().text);
        Assert.Equal("1", TestGame.Saved("MonitorData.xml").Element("EasterEggData").Attribute("FirstGreenBean").Value);
        TestGame.AssertCleanLog();

        EnterLevel1(null, false);
        Assert.Null(GameObject.Find("SceneObj/GreenBean"));
        Assert.Equal("1", GameObject.Find(HUD + "ShopItemParent/GreenBean/Count").GetComponent<Text>().text);
    }

    // The hero's later deaths: with the first-death dialogue seen, a death shows none and doesn't stop
    // the game; Qian revives the hero after the resurgence wait, which grows by 2 s each time.
    [Fact]
    public void LaterDeathRevivesAfterTheWaitWithoutDialogue()
    {
        EnterLevel1(() => XmlOperation.SaveEasterEggDataXML(EasterEggName.GuidanceResurgence, 1));
        GameObject enemy = FirstEnemy();
        PlayerControl hero = GameObject.Find("SAM").GetComponent<PlayerControl>();
        Combat combat = hero.GetComponent<Combat>();
        combat.TakeDamage(enemy, combat.OrigiHealth);
        Host.RunSeconds(1.9f);
        Assert.Null(GameObject.Find("Canvas/TalkWindow(Clone)"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("QIAN"));
        Assert.True(Host.RunUntil(() => GameObject.Find("QIAN") != null, 0.5f));
        Assert.Equal(4f, hero.ResurgenceTime);
        Assert.True(Host.RunUntil(() => combat.Health == combat.OrigiHealth, 6f), "not revived");
        Assert.Equal(CharacterState.Idle, hero.State);
        TestGame.AssertCleanLog();
    }

    // The other skills' set-up and cast: each active skill in slot 1 casts (a tap, or a
    // tap then a touch moved onto the ghost) and its slot cools down; a passive skill in slot 2
    // shows its glow and takes no cast, an active one is made ready to aim.
    [Theory]
    [InlineData("SkillD", "SkillB", false, true)]
    [InlineData("SkillG", "SkillF", true, true)]
    [InlineData("SkillE", "SkillH", true, false)]
    public void EquippedSkillsCastAndCoolDown(string skill1, string skill2, bool aimed, bool passive2)
    {
        EnterLevel1(() =>
        {
            XmlOperation.SaveSeletionSkill(ItemName.Skill0, skill1);
            XmlOperation.SaveSeletionSkill(ItemName.Skill1, skill2);
        });
        const string Slots = HUD + "RightBottom/ItemParent/";
        GameObject enemy = FirstEnemy();
        Host.RunSeconds(1f);
        Host.TapUI(Slots + "Skill1/Icon");
        if (aimed)
            Host.DragWorld(enemy.transform.position + new Vector3(1, 0, -0.5f), enemy.transform.position + new Vector3(1, 0, 0));
        Assert.True(Host.RunUntil(() => GameObject.Find(Slots + "Skill1/Mask").GetComponent<Image>().enabled, 2f), skill1 + " not cast");
        Transform glow = GameObject.Find(Slots + "Skill2").transform.Find("Pass");
        Assert.Equal(passive2, glow != null && glow.gameObject.activeSelf);
        Host.TapUI(Slots + "Skill2/Icon");
        Assert.Equal(passive2, GameObject.Find(HUD + "SkillArea") == null);
        TestGame.AssertCleanLog();
    }
}
