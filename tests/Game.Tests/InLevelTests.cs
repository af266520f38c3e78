using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InLevelTests
{
    const string HUD = "Canvas/ChildTransform/";

    // A returning player (the tutorial's two towers equipped) whose save the test may change
    // first picks stage 1 on the map and starts it from the battle window.
    static void EnterLevel1(Action save = null)
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f));
        XmlOperation.AutoEquiItem(new List<ItemName> { ItemName.Highshot, ItemName.SuperLaserGun });
        if (save != null)
            save();
        XmlOperation.WriteXmlFile();
        Host.LoadScene("WorldMap");
        Host.RunSeconds(1f);
        Host.TapWorld(GameObject.Find("Canvas/ChildTransform/ScrollRect/WroldMap/Parent/Level1/Area").transform.position);
        Host.RunSeconds(1f);
        Host.TapUI("Canvas/ChildTransform/Battle(Clone)/Window/ToBattleButton");
        TestGame.RunUntilScene("LoadingScene", 3f);
        TestGame.RunUntilScene("Level1", 10f);
        Assert.True(Host.RunUntil(() => LevelManager.instance.IsRunning, 5f), "level not running");
    }

    static GameObject FirstEnemy()
    {
        LevelManager level = LevelManager.instance;
        Assert.True(Host.RunUntil(() => level.Enemies != null && level.Enemies.Count > 0, 10f));
        return level.Enemies[0];
    }

    // J17: the equipped piercing shot (SkillA, slot 1): a tap on its button, then a touch that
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

    // J17: the frost bottle (one in the save) freezes the ghost on the road for its 5 s; its use is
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

    // J26 in a level: with no green bean left its slot opens the item pack's pay panel once the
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
}
