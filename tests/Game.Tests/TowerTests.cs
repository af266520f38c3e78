using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TowerTests
{
    const string Icons = "Canvas/ChildTransform/LeftBottom/ItemParent/";

    // A returning player with these items equipped in the lab starts Level1 (the scene's name gives
    // the level); the test gives the level energy and charge enough for every build.
    static LevelManager EnterLevel1(params ItemName[] equipped)
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f));
        XmlOperation.AutoEquiItem(new List<ItemName>(equipped));
        XmlOperation.WriteXmlFile();
        Host.LoadScene("Level1");
        LevelManager level = null;
        Assert.True(Host.RunUntil(() => (level = LevelManager.instance) != null && level.IsRunning, 10f), "level not running");
        level.EnergyValue = 2000;
        foreach (ItemName item in equipped)
            level.ChargeValue(item, 1000);
        return level;
    }

    static Transform TowerBase(int i) { return GameObject.Find("TowerBase/TowerBase" + i).transform; }

    // The icon, then a short drag onto the spot, as LevelTests.Build does: a tower on a free base,
    // a trap on the road at x (the enemies walk the road from x -10 to 10).
    static GameObject BuildTower(string icon, Transform towerBase)
    {
        Host.TapUI(Icons + icon);
        Host.DragWorld(towerBase.position + new Vector3(0, 0, -0.3f), towerBase.position);
        Host.RunSeconds(1f);
        Assert.Equal(icon, towerBase.GetChild(1).name);
        return towerBase.GetChild(1).gameObject;
    }

    static GameObject BuildTrap(string icon, float x)
    {
        Vector3 spot = new Vector3(x, 0, 4);
        Host.TapUI(Icons + icon);
        Host.DragWorld(spot + new Vector3(0, 0, -0.3f), spot);
        Host.RunSeconds(1f);
        GameObject trap = BuildManager.Instance.Traps[BuildManager.Instance.Traps.Count - 1];
        Assert.Equal(icon, trap.name);
        return trap;
    }

    static Combat FirstEnemy(LevelManager level)
    {
        Assert.True(Host.RunUntil(() => level.Enemies != null && level.Enemies.Count > 0, 10f));
        return level.Enemies[0].GetComponent<Combat>();
    }

    // The first enemy of round 1, made sturdy so that every build gets to act on it; the names of
    // what damaged it are recorded.
    static Combat SturdyEnemy(LevelManager level, List<string> attackers)
    {
        Assert.True(Host.RunUntil(() => level.Enemies != null && level.Enemies.Count > 0, 10f));
        Combat enemy = level.Enemies[0].GetComponent<Combat>();
        enemy.SetHealth(5000, 5000);
        enemy.AddAfterTakeDamageCallBack((sender, attacker, damage) => attackers.Add(attacker.name));
        return enemy;
    }

    // J14/J15 for every tower of the lab: each, built on a base by the level's HUD, hits the
    // passing enemy through its own control script (bullets, beams, chains, shells, novas; the
    // Highshot's shell bursts into a blast that deals its damage).
    [Theory]
    [InlineData("HeavyLaser", "AlphaLaserGun", "FreezeLaser", "VirusShooter")]
    [InlineData("SuperLaserGun", "Highshot", "ShockNovaMachine", "FrostCreater")]
    public void EveryTowerBuildsAndHitsAnEnemy(string tower0, string tower1, string tower2, string tower3)
    {
        string[] towers = { tower0, tower1, tower2, tower3 };
        LevelManager level = EnterLevel1(System.Array.ConvertAll(towers, t => (ItemName)System.Enum.Parse(typeof(ItemName), t)));
        for (int i = 0; i < 4; i++)
            BuildTower(towers[i], TowerBase(i));
        var attackers = new List<string>();
        SturdyEnemy(level, attackers);
        Assert.True(Host.RunUntil(() => System.Array.TrueForAll(towers, t => attackers.Exists(a => a.StartsWith(t))), 12f), string.Join(",", attackers));
        TestGame.AssertCleanLog();
    }

    // J14/J15 for every trap of the lab: built on the road ahead of the enemy, each sets on it as
    // its control script does: caltrops, the corpse flower's bite, the teddy's blast and the fire
    // hurt it, the perfume dazes it, the jack scares it back, the portal sends it to the path's
    // start, and it stops to beat the scarecrow.
    [Theory]
    [InlineData("Caltrops")]
    [InlineData("CorpseFlower")]
    [InlineData("Teddy")]
    [InlineData("FireHot")]
    [InlineData("Perfume")]
    [InlineData("Jack")]
    [InlineData("Portal")]
    [InlineData("ScarecrowI")]
    public void EveryTrapBuildsAndActsOnAnEnemy(string trapName)
    {
        LevelManager level = EnterLevel1((ItemName)System.Enum.Parse(typeof(ItemName), trapName));
        var attackers = new List<string>();
        Combat enemy = SturdyEnemy(level, attackers);
        EnemyControl control = enemy.GetComponent<EnemyControl>();
        Combat trap = BuildTrap(trapName, -4f).GetComponent<Combat>();
        bool passed = false;
        System.Func<bool> acted;
        switch (trapName)
        {
            case "Perfume": acted = () => enemy.CurrDazedTime > 0; break;
            case "Jack": acted = () => control.State == CharacterState.RunAway; break;
            case "Portal": acted = () => (passed |= enemy.transform.position.x > -6f) && enemy.transform.position.x == -10f; break;
            case "ScarecrowI": acted = () => trap.Health < 300; break;
            default: acted = () => attackers.Contains(trapName); break;
        }
        Assert.True(Host.RunUntil(acted, 10f), string.Join(",", attackers));
        TestGame.AssertCleanLog();
    }
}
