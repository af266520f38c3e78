using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelTests
{
    // A returning player who has played the tutorial (its summary equips the two towers it
    // unlocks) picks stage 1 on the map; the battle window's start leads through the loading
    // screen to Level1, which runs until its first round is under way.
    static void EnterLevel1()
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Host.RunSeconds(1f);
        XmlOperation.AutoEquiItem(new List<ItemName> { ItemName.Highshot, ItemName.SuperLaserGun });
        XmlOperation.WriteXmlFile();
        Host.LoadScene("WorldMap");
        Host.RunSeconds(1f);
        Host.TapWorld(GameObject.Find("Canvas/ChildTransform/ScrollRect/WroldMap/Parent/Level1/Area").transform.position);
        Host.RunSeconds(1f);
        Host.TapUI("Canvas/FrontCanvas/Battle(Clone)/Window/ToBattleButton");
        TestGame.RunUntilScene("LoadingScene", 3f);
        TestGame.RunUntilScene("Level1", 10f);
        Assert.True(Host.RunUntil(() => LevelManager.instance.IsRunning, 5f), "level not running");
    }

    const string Icons = "Canvas/ChildTransform/LeftBottom/ItemParent/";
    const string Seletion = "Canvas/ChildTransform/TowerSeletion/";

    static Transform TowerBase(int i) { return GameObject.Find("TowerBase/TowerBase" + i).transform; }

    // Builds the tower of the icon on a free base. In the click control a placement is a touch
    // on the base whose finger moves a little: the ghost follows the pointer's moves.
    static void Build(string icon, Transform towerBase)
    {
        Host.TapUI(Icons + icon);
        Host.DragWorld(towerBase.position + new Vector3(0, 0, -0.3f), towerBase.position);
        Host.RunSeconds(1f);
    }

    // The first escape of a new player stops the game for a dialogue (ShowMode.GuidanceHealthValue);
    // taps go on until it is closed.
    static void TapThroughTalk()
    {
        Assert.True(Host.RunUntil(() => GameObject.Find("Canvas/TalkWindow(Clone)") != null, 2f));
        while (GameObject.Find("Canvas/TalkWindow(Clone)") != null)
        {
            Host.TapUI("Canvas/TalkWindow(Clone)");
            Host.RunSeconds(0.5f);
        }
        Assert.True(Host.RunUntil(() => !LevelManager.instance.IsGuidance, 2f));
    }

    // J14: a tower icon, then a free base: built after the build time, its cost paid; a tap on the
    // built base opens TowerSeletion: upgrade (the level-2 cost, after 3 s), then sell (the level-2
    // refund). Round 1's first enemy comes after this.
    [Fact]
    public void BuildUpgradeAndSellTower()
    {
        EnterLevel1();
        Transform towerBase = TowerBase(1);
        Build("Highshot", towerBase);
        TowerControl tower = towerBase.GetChild(1).GetComponent<TowerControl>();
        Assert.Equal("Highshot", tower.name);
        Assert.Equal(300 - 100, LevelManager.instance.EnergyValue);

        Host.TapWorld(towerBase.position);
        Host.TapUI(Seletion + "LvUpBtn");
        Host.RunSeconds(3.5f);
        Assert.Equal(2, tower.GetCurrLv());
        Assert.Equal(200 - 80, LevelManager.instance.EnergyValue);

        Host.TapWorld(towerBase.position);
        Host.TapUI(Seletion + "SaleBtn");
        Host.RunSeconds(3.5f);
        Assert.Equal(1, towerBase.childCount);
        Assert.Equal(120 + 90, LevelManager.instance.EnergyValue);
        TestGame.AssertCleanLog();
    }

    // J15: round 1 spawns its enemies at the path's start; the first walks the path to its end and
    // takes one of the level's health; a tower built then kills the second: its energy and EXP.
    [Fact]
    public void WaveEnemiesEscapeOrDieToTowers()
    {
        EnterLevel1();
        LevelManager level = LevelManager.instance;
        Assert.True(Host.RunUntil(() => level.Enemies != null && level.Enemies.Count > 0, 10f));
        Assert.Equal(1, level.CurrRoundNumber);
        GameObject enemy = level.Enemies[0];
        Assert.Equal("Humanlike", enemy.name);
        Assert.Equal(new Vector3(-10, 0, 4), enemy.transform.position);

        Assert.True(Host.RunUntil(() => level.HealthValue < 5, 10f));
        Assert.True(enemy == null);
        Assert.Equal("4", GameObject.Find("Canvas/ChildTransform/LeftTop/Health/HealthText").GetComponent<UnityEngine.UI.Text>().text);
        TapThroughTalk();

        Build("Highshot", TowerBase(0));
        Assert.True(Host.RunUntil(() => level.getEXP > 0, 5f));
        Assert.Equal(4, level.HealthValue);
        Assert.Equal(300 - 100 + 20, level.EnergyValue);
        Assert.Equal(10, level.getEXP);
        TestGame.AssertCleanLog();
    }
}
