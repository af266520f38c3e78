using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TowerTests
{
    const string Seletion = "Canvas/ChildTransform/TowerSeletion/";

    // A returning player with these items equipped in the lab starts Level1 (the scene's name gives
    // the level); the test gives the level energy and charge enough for every build.
    static LevelManager EnterLevel1(params ItemName[] equipped)
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f));
        TestGame.EmptyLoadout();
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

    // A tap on the built base, then TowerSeletion's upgrade, done after 3 s.
    static void Upgrade(Transform towerBase)
    {
        Host.TapWorld(towerBase.position);
        Host.TapUI(Seletion + "LvUpBtn");
        Host.RunSeconds(3.5f);
    }

    // A tower on a free base, a trap on the road at x (the enemies walk the road from x -10 to 10).
    static GameObject BuildTower(string icon, Transform towerBase)
    {
        TestGame.Build(icon, towerBase.position);
        Assert.Equal(icon, towerBase.GetChild(1).name);
        return towerBase.GetChild(1).gameObject;
    }

    static GameObject BuildTrap(string icon, float x)
    {
        TestGame.Build(icon, new Vector3(x, 0, 4));
        GameObject trap = BuildManager.Instance.Traps[BuildManager.Instance.Traps.Count - 1];
        Assert.Equal(icon, trap.name);
        return trap;
    }

    // The first enemy of round 1, made sturdy so that every build gets to act on it; the names of
    // what damaged it are recorded if asked.
    static Combat SturdyEnemy(LevelManager level, List<string> attackers = null)
    {
        Assert.True(Host.RunUntil(() => level.Enemies != null && level.Enemies.Count > 0, 10f));
        Combat enemy = level.Enemies[0].GetComponent<Combat>();
        enemy.SetHealth(5000, 5000);
        if (attackers != null)
            enemy.AddAfterTakeDamageCallBack((sender, attacker, damage) => attackers.Add(attacker.name));
        return enemy;
    }

    // Every tower of the lab: each, built on a base by the level's HUD, hits the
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
            BuildTower(towers[i], TestGame.TowerBase(i));
        var attackers = new List<string>();
        SturdyEnemy(level, attackers);
        Assert.True(Host.RunUntil(() => System.Array.TrueForAll(towers, t => attackers.Exists(a => a.StartsWith(t))), 12f), string.Join(",", attackers));
        TestGame.AssertCleanLog();
    }

    // Every trap of the lab: built on the road ahead of the enemy, each sets on it as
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

    // The FreezeLaser's slow (its level's effect: 0.4 once upgraded to level 2, whose idle effect
    // it then shows) and the VirusShooter's poison (3 s of ticks of its effect, stacking up
    // to 3 on a tower's hits) hold while the towers hit the enemy; once it is out of their reach
    // they run out (the slow 3 s after the last hit), the enemy's speed comes back and their marks
    // under OtherEffect are hidden.
    [Fact]
    public void SlowAndPoisonHoldWhileHitThenRunOut()
    {
        LevelManager level = EnterLevel1(ItemName.FreezeLaser, ItemName.VirusShooter);
        GameObject freeze = BuildTower("FreezeLaser", TestGame.TowerBase(0));
        Upgrade(TestGame.TowerBase(0));
        Assert.True(freeze.transform.Find("Dummy001/Dummy002/bingdongleishepao2_1 (1)").gameObject.activeSelf);
        GameObject virus = BuildTower("VirusShooter", TestGame.TowerBase(2));
        var poison = new List<float>();   // its ticks (its bullet's hits deal 12)
        Combat enemy = SturdyEnemy(level);
        enemy.AddAfterTakeDamageCallBack((sender, attacker, damage) => { if (attacker == virus && damage != 12) poison.Add(damage); });
        UnityEngine.AI.NavMeshAgent agent = enemy.GetComponent<UnityEngine.AI.NavMeshAgent>();
        Transform marks = enemy.transform.Find("OtherEffect");

        Assert.True(Host.RunUntil(() => agent.speed == 2.5f * 0.6f, 5f));
        Assert.True(marks.Find("Slowly").gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => poison.Count > 0, 5f));
        Assert.True(marks.Find("Du1").gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => enemy.transform.position.x > 2f, 10f));
        Assert.Equal(3, poison[0]);
        Assert.Equal(9, poison[poison.Count - 1]);
        Assert.DoesNotContain(poison, d => d > 9);
        Assert.Equal(2.5f * 0.6f, agent.speed);

        Assert.True(Host.RunUntil(() => agent.speed == 2.5f, 3.5f));
        Assert.False(marks.Find("Slowly").gameObject.activeSelf);
        Assert.False(marks.Find("Du1").gameObject.activeSelf);
        Assert.False(enemy.HaveSomeDebuff("Toxic" + virus.GetInstanceID(), "DotDebuffInfo"));
        int ticks = poison.Count;
        Host.RunSeconds(2f);
        Assert.Equal(ticks, poison.Count);
        TestGame.AssertCleanLog();
    }

    // Area towers: the three enemies of round 1, held by a (sturdy) scarecrow, stand together; one
    // ShockNova blast hits them all at once, and the SuperLaserGun's chain hits one with its attack
    // and jumps on to the others, each link with less by the falloff of its level: a fifth at
    // level 1, after an upgrade (attack 22) 15 %.
    [Fact]
    public void AreaTowersHitEveryEnemyInReach()
    {
        LevelManager level = EnterLevel1(ItemName.ScarecrowI, ItemName.ShockNovaMachine, ItemName.SuperLaserGun);
        BuildTrap("ScarecrowI", -2f).GetComponent<Combat>().SetHealth(3000, 3000);
        Assert.True(Host.RunUntil(() => level.Enemies.Count == 3 && level.Enemies.TrueForAll(e => e.transform.position.x > -4f), 30f));
        var hits = new List<KeyValuePair<GameObject, float>>();
        string tower = "ShockNovaMachine";
        foreach (GameObject enemy in level.Enemies)
        {
            enemy.GetComponent<Combat>().SetHealth(5000, 5000);
            enemy.GetComponent<Combat>().AddAfterTakeDamageCallBack((sender, attacker, damage) =>
            {
                if (attacker.name == tower) hits.Add(new KeyValuePair<GameObject, float>(sender, damage));
            });
        }
        BuildTower(tower, TestGame.TowerBase(0));
        AssertOneVolley(hits, 18, 18, 18);

        tower = "SuperLaserGun";
        BuildTower(tower, TestGame.TowerBase(2));
        AssertOneVolley(hits, 15, 15 * 0.8f, 15 * 0.6f);
        Upgrade(TestGame.TowerBase(2));
        AssertOneVolley(hits, 22, 22 * 0.85f, 22 * 0.7f);
        TestGame.AssertCleanLog();
    }

    // The tower's next hits land in one frame, one on each enemy, with these damages.
    static void AssertOneVolley(List<KeyValuePair<GameObject, float>> hits, params float[] damages)
    {
        hits.Clear();
        Assert.True(Host.RunUntil(() => hits.Count > 0, 3f));
        Assert.Equal(damages.Length, hits.Count);
        Assert.Equal(damages.Length, new HashSet<GameObject>(hits.ConvertAll(h => h.Key)).Count);
        for (int i = 0; i < damages.Length; i++)
            Assert.Equal(damages[i], hits[i].Value, 3);
    }

    // A trap's trigger: caltrops ride the first enemy that steps on them, slowing it by half and
    // hurting it (5 at once, then each second) for their 3 s, and are gone; the next enemy walks
    // over the spot unhurt.
    [Fact]
    public void CaltropsRideTheFirstEnemyForTheirTimeThenAreGone()
    {
        LevelManager level = EnterLevel1(ItemName.Caltrops);
        GameObject caltrops = BuildTrap("Caltrops", -7f);
        var hurt = new List<float>();
        Combat first = SturdyEnemy(level);
        first.AddAfterTakeDamageCallBack((sender, attacker, damage) => hurt.Add(damage));
        Assert.True(Host.RunUntil(() => hurt.Count == 1, 5f));
        float start = Time.time;
        Assert.Same(first.transform, caltrops.transform.parent);
        Host.RunFrames(1);
        Assert.Equal(2.5f * 0.5f, first.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);

        Assert.True(Host.RunUntil(() => caltrops == null, 4f));
        Assert.Equal(3f, Time.time - start, 1);
        Assert.Equal(new float[] { 5, 5, 5, 5 }, hurt);
        Host.RunFrames(1);
        Assert.Equal(2.5f, first.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);

        Assert.True(Host.RunUntil(() => level.Enemies.Count > 1, 10f));
        Combat second = level.Enemies[1].GetComponent<Combat>();
        Assert.True(Host.RunUntil(() => second.transform.position.x > -5f, 5f));
        Assert.Equal(second.OrigiHealth, second.Health);
        TestGame.AssertCleanLog();
    }

    // The corpse flower eats an enemy whose health is within its bite (60) whole, then recharges
    // for its 8 s; a sturdier enemy that comes meanwhile (and stops to beat it) is bitten only when
    // the recharge is over, and lives on.
    [Fact]
    public void CorpseFlowerEatsWhatItCanThenBitesAfterItsRecharge()
    {
        LevelManager level = EnterLevel1(ItemName.CorpseFlower);
        GameObject flower = BuildTrap("CorpseFlower", 3f);
        Assert.True(Host.RunUntil(() => level.Enemies.Count > 0, 10f));
        Combat first = level.Enemies[0].GetComponent<Combat>();
        GameObject eater = null;
        float eaten = 0, bitten = 0;
        first.AddDeadCallBack((sender, attacker) => { eater = attacker; eaten = Time.time; });
        Assert.True(Host.RunUntil(() => eater != null, 10f));
        Assert.Same(flower, eater);

        Assert.True(Host.RunUntil(() => level.Enemies.Count > 1, 10f));
        Combat second = level.Enemies[1].GetComponent<Combat>();
        second.SetHealth(5000, 5000);
        second.AddAfterTakeDamageCallBack((sender, attacker, damage) => { if (attacker == flower) bitten = Time.time; });
        Assert.True(Host.RunUntil(() => bitten > 0, 10f));
        Assert.True(bitten - eaten >= 8f, (bitten - eaten).ToString());
        Assert.Equal(5000 - 60, second.Health);
        TestGame.AssertCleanLog();
    }

    // The energy machine (BuildManager caches it for every level; a level holds one as a built
    // object) pays 10 energy at once and every 5 s while it runs; short-circuited it pays nothing
    // until its broken time is over, then pays at once again.
    [Fact]
    public void EnergyMachinePaysWhileItRuns()
    {
        LevelManager level = EnterLevel1();
        GameObject machine = Object.Instantiate(level.GetPrefabInDict("EnergyMachineI"), TestGame.TowerBase(3), false);
        var paid = new List<float>();
        int energy = level.EnergyValue;
        System.Func<int, bool> paidTimes = n =>
        {
            if (level.EnergyValue != energy) paid.Add(Time.time);
            energy = level.EnergyValue;
            return paid.Count == n;
        };
        Assert.True(Host.RunUntil(() => paidTimes(1), 1f));
        machine.GetComponent<EnergyMachineControl>().ShortCircuitBuild(7f);
        Assert.True(Host.RunUntil(() => paidTimes(2), 8f));
        Assert.True(Host.RunUntil(() => paidTimes(3), 6f));
        Assert.Equal(2000 + 30, energy);
        Assert.Equal(7f, paid[1] - paid[0], 1);
        Assert.Equal(5f, paid[2] - paid[1], 2);
        TestGame.AssertCleanLog();
    }
}
