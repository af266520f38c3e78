using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Levels2To7Tests
{
    const string Map = "Canvas/ChildTransform/ScrollRect/WroldMap/Parent/";

    // Taps a shown dialogue (TalkWindow) until it is closed.
    static void TapThroughTalk()
    {
        while (GameObject.Find("Canvas/TalkWindow(Clone)") != null)
        {
            Host.TapUI("Canvas/TalkWindow(Clone)");
            Host.RunSeconds(0.5f);
        }
    }

    // Runs until done, closing each dialogue the level shows meanwhile.
    static bool RunTalking(System.Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += 0.5f)
        {
            if (done()) return true;
            TapThroughTalk();
            Host.RunSeconds(0.5f);
        }
        return done();
    }

    static bool Met(string enemy) { return XmlOperation.LoadEnemyMeetData()[enemy] == "1"; }

    // Each level the map starts plays its first wave: its dialogues closed, two towers built
    // (in a fight level the hero fights alone), the wave's enemies come (each one recorded as met)
    // and are done with before the second round begins; nothing is logged as an error.
    [Theory]
    [InlineData(2, new[] { "Dictionary", "WeaponMaster" })]
    [InlineData(3, new[] { "Syringe", "Nurse", "Doctor" })]
    [InlineData(4, new[] { "Purple", "Gentle", "Thief" })]
    [InlineData(5, new[] { "Doorman", "General", "Mummy" })]
    [InlineData(6, new[] { "Doggy", "LadySinger" })]
    [InlineData(7, new[] { "Dictionary", "Syringe", "Thief" })]
    public void LevelStartsFromMapAndPlaysFirstWave(int stage, string[] wave)
    {
        LevelManager level = TestGame.EnterLevel(stage);
        Host.RunSeconds(3f);
        TapThroughTalk();
        if (!level.IsFightLevel)
        {
            TestGame.Build("Highshot", TestGame.TowerBase(0).position);
            TestGame.Build("Highshot", TestGame.TowerBase(1).position);
        }
        Assert.True(RunTalking(() => level.CurrRoundNumber == 2, 90f), "round 2 not reached");
        foreach (string enemy in wave)
            Assert.True(Met(enemy), enemy + " not met");
        TestGame.AssertCleanLog();
    }

    // Fight mode (Level2): the round's time limit runs on the title's timer; when it is out with
    // an enemy left, the hero loses a quarter of his health a second and the level is lost.
    [Fact]
    public void FightLevelLostWhenTimeRunsOut()
    {
        LevelManager level = TestGame.EnterLevel(2);
        Assert.True(level.IsFightLevel && level.CurrSceneData.IsFightMode);
        Host.RunSeconds(3f);
        TapThroughTalk();
        Assert.True(RunTalking(() => level.CurrRoundNumber == 2 && level.Enemies.Count > 0, 90f));
        UnityEngine.UI.Text timer = GameObject.Find("Canvas/ChildTransform/LeftTop/Timer/TimerText").GetComponent<UnityEngine.UI.Text>();
        Assert.Equal(1f, GameObject.Find("Canvas/ChildTransform/LeftTop/Timer").GetComponent<CanvasGroup>().alpha);
        Combat hero = GameObject.Find("SAM").GetComponent<Combat>();
        Assert.True(Host.RunUntil(() => timer.text == "0:00", 45f));
        float left = hero.Health;
        Assert.True(left > hero.OrigiHealth / 2);
        Host.RunSeconds(1.1f);
        Assert.True(hero.Health <= left - hero.OrigiHealth / 4);
        Assert.True(Host.RunUntil(() => GameObject.Find("Canvas/ChildTransform/Defeat(Clone)") != null, 10f));
        Assert.Equal(0f, hero.Health);
        Assert.Equal("Headlibrarian", level.Enemies[0].name);
        TestGame.AssertCleanLog();
    }

    // Escort (Level7): Qian walks each round's road to her work and operates there; the enemies
    // go for her, not for the hero; left alone in round 2 (the hero walks off), she falls, and the
    // level is lost though the hero stands.
    [Fact]
    public void EscortLostWhenQianDies()
    {
        LevelManager level = TestGame.EnterLevel(7);
        Assert.True(level.CurrSceneData.IsFightMode && level.CurrSceneData.WacthQianMode);
        GameObject qian = GameObject.Find("FightQIAN");
        Combat qianCombat = qian.GetComponent<Combat>();
        Assert.Equal(200f, qianCombat.OrigiHealth);
        Assert.Equal(new Vector3(0, 0, -6), qian.transform.position);
        Host.RunSeconds(3f);
        TapThroughTalk();
        Assert.True(RunTalking(() => GameObject.Find("FightQIAN/OperationLoop") != null, 20f));
        Assert.True(Vector3.Distance(new Vector3(-3, 0, 0), qian.transform.position) <= 0.25f);
        Assert.True(RunTalking(() => level.CurrRoundNumber == 2 && level.Enemies.Count > 0, 60f));
        Host.TapWorld(new Vector3(-9, 0, -5));
        GameObject enemy = level.Enemies[0];
        Assert.True(Host.RunUntil(() => qianCombat.Health < qianCombat.OrigiHealth, 20f));
        Assert.Same(qian, enemy.GetComponent<Combat>().TargetObject);
        Assert.True(Host.RunUntil(() => GameObject.Find("Canvas/ChildTransform/Defeat(Clone)") != null, 60f));
        Assert.Equal(0f, qianCombat.Health);
        Assert.True(GameObject.Find("SAM").GetComponent<Combat>().Health > 0);
        TestGame.AssertCleanLog();
    }

    // The first sighting of an enemy (Level2's Dictionary): it is recorded as met for the
    // encyclopedia (saved, with its red tip) and a tip shows in the HUD; a tap on the tip opens the
    // enemy's details over the paused game, a tap closes them. A second Dictionary adds no tip.
    [Fact]
    public void FirstSightingShowsTipAndRecordsMet()
    {
        LevelManager level = TestGame.EnterLevel(2);
        Host.RunSeconds(3f);
        TapThroughTalk();
        const string Tips = "Canvas/ChildTransform/EnemyInfoWindow";
        Assert.True(Host.RunUntil(() => GameObject.Find(Tips + "/Dictionary") != null, 10f));
        Assert.Equal("1", TestGame.Saved("MonitorData.xml").Element("EnemyMeetData").Attribute("Dictionary").Value);
        Assert.Contains("Dictionary", XmlOperation.LoadRedTipsData()[SceneName.Specters]);

        Host.TapUI(Tips + "/Dictionary");
        const string Info = "Canvas/EnemyInfoWindow(Clone)/Window/";
        Assert.Equal(LTLocalization.GetText("Enemy_Dictionary"), GameObject.Find(Info + "Title").GetComponent<UnityEngine.UI.Text>().text);
        Assert.NotNull(GameObject.Find(Info + "SpGrade/Fires/Fire1"));
        Assert.Null(GameObject.Find(Info + "SpGrade/Fires/Fire2"));
        Assert.Equal(0f, Time.timeScale);
        Host.TapUI("Canvas/EnemyInfoWindow(Clone)");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find(Tips + "/Dictionary"));

        Assert.True(Host.RunUntil(() => level.Enemies.Count == 2, 10f));
        Assert.Equal("Dictionary", level.Enemies[1].name);
        Assert.Equal(0, GameObject.Find(Tips).transform.childCount);
        TestGame.AssertCleanLog();
    }

    // The enemy rules below run in Level3 (loaded after the title, as the loading screen loads it,
    // with two towers that keep its own waves from escaping); the enemies under test join it as a
    // summoner's children do (LevelManager.newEnemy) on a road of their own at the map's near edge,
    // out of the hero's and the towers' reach unless a test says otherwise.
    static LevelManager RulesLevel(int stage = 3)
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f));
        XmlOperation.AutoEquiItem(new List<ItemName> { ItemName.Highshot, ItemName.SuperLaserGun });
        Host.LoadScene("Level" + stage);
        Assert.True(Host.RunUntil(() => LevelManager.instance != null && LevelManager.instance.IsRunning, 10f));
        TestGame.Build("Highshot", TestGame.TowerBase(0).position);
        TestGame.Build("Highshot", TestGame.TowerBase(1).position);
        return LevelManager.instance;
    }

    static GameObject Spawn(string enemy, float x, float z = -10f)
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Enemy/" + enemy), new Vector3(x, 0, z), Quaternion.identity);
        LevelManager.instance.newEnemy(go, new List<Vector3> { new Vector3(x, 0, z), new Vector3(14, 0, z) });
        return go;
    }

    static Combat CombatOf(GameObject go) { return go.GetComponent<Combat>(); }

    // Summon: a dying Syringe leaves two small syringes where it fell, on its road at its point,
    // counted among the level's enemies; they walk on.
    [Fact]
    public void SyringeSplitsInTwoWhenKilled()
    {
        LevelManager level = RulesLevel();
        GameObject syringe = Spawn("Syringe", -12);
        Host.RunSeconds(2f);
        EnemyControl control = syringe.GetComponent<EnemyControl>();
        Vector3 fell = syringe.transform.position;
        CombatOf(syringe).TakeDamage(null, 1000f);
        Host.RunSeconds(1f);
        List<GameObject> small = level.Enemies.FindAll(e => e.GetComponent<EnemyControl>().path == control.path && e != syringe);
        Assert.Equal(2, small.Count);
        foreach (GameObject child in small)
        {
            EnemyControl ec = child.GetComponent<EnemyControl>();
            Assert.StartsWith("SmallSyringe", child.name);
            Assert.True(child.activeInHierarchy);
            Assert.Equal(1, ec.CurrPointIndex);
            Assert.True(child.transform.position.x > fell.x);
            Assert.Equal(CharacterState.Moving, ec.State);
        }
        Host.RunSeconds(1f);
        Assert.True(syringe == null);
        TestGame.AssertCleanLog();
    }

    // Heals: after its start-up and chant the Doctor heals injured enemies in its reach over three
    // seconds (33 a tick, up to full) and leaves unhurt ones; the Nurse raises a neighbour's health
    // and maximum by 50, and heals no one twice while her Hormone lasts.
    [Fact]
    public void DoctorAndNurseHealTheirNeighbours()
    {
        LevelManager level = RulesLevel();
        GameObject doctor = Spawn("Doctor", -12);
        Combat hurt = CombatOf(Spawn("Humanlike", -12.5f));
        Combat far = CombatOf(Spawn("Humanlike", -4f));
        GameObject nurse = Spawn("Nurse", -12, -13);
        Combat patient = CombatOf(Spawn("Humanlike", -12.5f, -13));
        Host.RunFrames(2);
        hurt.TakeDamage(null, hurt.OrigiHealth - 1);
        far.TakeDamage(null, 10);
        float max = patient.OrigiHealth;
        Assert.True(Host.RunUntil(() => doctor.GetComponent<EnemyControl>().State == CharacterState.Skill, 4f));
        Assert.True(Host.RunUntil(() => hurt.Health > 1, 2f));
        Assert.Equal(34f, hurt.Health);
        Host.RunSeconds(3f);
        Assert.Equal(Mathf.Min(hurt.OrigiHealth, 1 + 33 * 4), hurt.Health);
        Assert.Equal(far.OrigiHealth - 10, far.Health);
        Assert.NotNull(hurt.transform.Find("OtherEffect/Hot"));

        Assert.Equal(max + 50, patient.OrigiHealth);
        Assert.Equal(max + 50, patient.Health);
        Assert.True(patient.HaveSomeDebuff("Hormone", "DotDebuffInfo"));
        Host.RunSeconds(6f);
        Assert.Equal(max + 50, patient.OrigiHealth);
        TestGame.AssertCleanLog();
    }

    // Debuff over an area: the LadySinger's song, at her chant's end, hastens the enemies in her
    // reach (speed doubled for three seconds) and none beyond it; she keeps it from herself while
    // others are near.
    [Fact]
    public void SingerHastensEnemiesWithinReach()
    {
        LevelManager level = RulesLevel();
        GameObject singer = Spawn("LadySinger", -12);
        GameObject near = Spawn("Humanlike", -12.5f);
        GameObject far = Spawn("Humanlike", -7f);
        float speed = near.GetComponent<UnityEngine.AI.NavMeshAgent>().speed;
        Assert.True(Host.RunUntil(() => CombatOf(near).HaveSomeDebuff("Sing", "SlowlyDebuffInfo"), 6f));
        Host.RunFrames(2);
        Assert.Equal(2 * speed, near.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
        Assert.False(CombatOf(far).HaveSomeDebuff("Sing", "SlowlyDebuffInfo"));
        Assert.Equal(speed, far.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
        Assert.False(CombatOf(singer).HaveSomeDebuff("Sing", "SlowlyDebuffInfo"));
        Assert.NotNull(near.transform.Find("OtherEffect/effect_Ladysinger_accelerate"));
        Host.RunSeconds(3.5f);
        Assert.False(CombatOf(near).HaveSomeDebuff("Sing", "SlowlyDebuffInfo"));
        Assert.Equal(speed, near.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
        TestGame.AssertCleanLog();
    }

    // Second chances: a killed Mummy falls, out of reach of attacks, and rises with full health
    // once; its second death is its end. The Gentle rages once at 40 % of its health: double
    // speed and attack.
    [Fact]
    public void MummyRisesOnceAndGentleRagesOnce()
    {
        LevelManager level = RulesLevel();
        GameObject mummy = Spawn("Mummy", -12);
        GameObject gentle = Spawn("Gentle", -12, -13);
        Host.RunSeconds(1f);
        Combat mummyCombat = CombatOf(mummy);
        mummyCombat.TakeDamage(null, 1000f);
        Assert.Equal(CharacterState.Skill, mummy.GetComponent<EnemyControl>().State);
        Assert.False(mummyCombat.CanBeAttacked);
        Assert.False(mummy.GetComponent<Collider>().enabled);
        Assert.True(Host.RunUntil(() => mummyCombat.CanBeAttacked, 3f));
        Assert.Equal(mummyCombat.OrigiHealth, mummyCombat.Health);
        Assert.Equal(CharacterState.Moving, mummy.GetComponent<EnemyControl>().State);
        mummyCombat.TakeDamage(null, 1000f);
        Assert.Equal(CharacterState.Dead, mummy.GetComponent<EnemyControl>().State);
        Host.RunSeconds(1.5f);
        Assert.True(mummy == null);
        Assert.DoesNotContain(mummy, level.Enemies);

        Combat gentleCombat = CombatOf(gentle);
        float attack = gentleCombat.AttackMax;
        gentleCombat.TakeDamage(null, gentleCombat.OrigiHealth / 2);
        Host.RunFrames(2);
        Assert.Equal(1f, gentleCombat.moveSpeed);
        gentleCombat.TakeDamage(null, gentleCombat.OrigiHealth / 5);
        Host.RunFrames(2);
        Assert.Equal(2f, gentleCombat.moveSpeed);
        Assert.Equal(2 * attack, gentleCombat.AttackMax);
        gentleCombat.TakeDamage(null, gentleCombat.OrigiHealth / 5);
        Host.RunFrames(2);
        Assert.Equal(2f, gentleCombat.moveSpeed);
        TestGame.AssertCleanLog();
    }

    // The Gentle's rage mark is 40 % of its maximum, also once a Nurse has raised it: hurt to half,
    // healed by 50 (maximum too), it rages when its health falls to 35 % of the new maximum.
    [Fact]
    public void GentleRagesAtItsShareOfARaisedMaximum()
    {
        RulesLevel();
        Combat gentle = CombatOf(Spawn("Gentle", -12.5f, -13));
        Spawn("Nurse", -12, -13);
        Host.RunFrames(2);
        float max = gentle.OrigiHealth;
        gentle.TakeDamage(null, max / 2);
        Assert.True(Host.RunUntil(() => gentle.OrigiHealth > max, 8f));
        gentle.TakeDamage(null, gentle.Health - 0.35f * gentle.OrigiHealth);
        Host.RunFrames(2);
        Assert.Equal(2f, gentle.moveSpeed);
        TestGame.AssertCleanLog();
    }

    // The Thief runs past the hero without fighting (the hero shoots at it, it never strikes
    // back); its defeat meets Level4's thief goal (mission 2, "1 / 1") and its achievement.
    [Fact]
    public void ThiefRunsWithoutFightingAndItsDefeatCounts()
    {
        LevelManager level = RulesLevel(4);
        Combat hero = CombatOf(GameObject.Find("SAM"));
        GameObject thief = Spawn("Thief", -8, -3.5f);
        Assert.True(Host.RunUntil(() => thief.transform.position.x > 3f, 5f));
        Assert.True(CombatOf(thief).Health < CombatOf(thief).OrigiHealth);
        Assert.Equal(CharacterState.Moving, thief.GetComponent<EnemyControl>().State);
        Assert.Equal(hero.OrigiHealth, hero.Health);
        CombatOf(thief).TakeDamage(null, 1000f);
        Host.RunFrames(2);
        Assert.Equal("1 / 1", GameObject.Find("Canvas/ChildTransform/RightTop/MissionTips/Value2").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("1", TestGame.Saved("MonitorData.xml").Element("AchievementData").Attribute("ThiefStage4").Value);
        TestGame.AssertCleanLog();
    }

    // Level4's road (LevelManager and ShowMode on its level number): while the warehouse stands the
    // enemies take the roads past it (EnemyLine 7 and 8); three taps on it, from beside it, bring it
    // down across them (PathIsBlock), and the next enemies go round (EnemyLine 0 and 1).
    [Fact]
    public void FallenWarehouseTurnsLevel4sEnemiesAround()
    {
        LevelManager level = RulesLevel(4);
        List<Vector3List> lines = level.CurrSceneData.EnemyLine;
        Assert.True(Host.RunUntil(() => level.Enemies.Count > 0, 10f));
        Assert.Same(lines[7].PointArray, level.Enemies[0].GetComponent<EnemyControl>().path);
        Host.TapWorld(new Vector3(0, 0, 8.4f));
        const string Icon = "Canvas/ChildTransform/MissionTipsIcon(Clone)/Button";
        Assert.True(Host.RunUntil(() => GameObject.Find(Icon) != null, 5f));
        for (int i = 0; i < 3; i++)
        {
            Host.TapUI(Icon);
            Host.RunSeconds(2f);
        }
        Assert.True(ShowMode.instance.PathIsBlock);
        Assert.NotNull(GameObject.Find("Abandoned/Warehouse/Abandoned_House03"));
        Assert.Null(GameObject.Find("Abandoned/Warehouse/Abandoned_House02"));
        Assert.True(RunTalking(() => level.CurrRoundNumber == 2 && level.Enemies.Exists(e => e.transform.position.x < -9f), 60f));
        GameObject next = level.Enemies.Find(e => e.transform.position.x < -9f);
        Assert.Same(lines[0].PointArray, next.GetComponent<EnemyControl>().path);
        TestGame.AssertCleanLog();
    }

    // A returning player finds what was found before as it was left (ShowMode.InitLevel2..6 on
    // the saved easter eggs and chests): the park drained with its four more bases, the old car
    // no longer to be tapped, the coffin open and the bonfire out with Qian gone, the mountain
    // door open and the monkey on the run with its pack.
    [Fact]
    public void ReturningPlayerFindsLevelObjectsAsLeft()
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f));
        foreach (EasterEggName egg in new[] { EasterEggName.Valve, EasterEggName.Stone, EasterEggName.PastMotorcar, EasterEggName.Coffin,
            EasterEggName.SomeBodyA, EasterEggName.Fire, EasterEggName.Tombstone, EasterEggName.Peak, EasterEggName.Monkey, EasterEggName.OwlGuide })
            XmlOperation.SaveEasterEggDataXML(egg, 1);
        foreach (AchievementName chest in new[] { AchievementName.ChestStage2, AchievementName.ChestStage3, AchievementName.ChestStage6 })
            XmlOperation.SaveAchievementDataXML(chest, 1);
        System.Func<int, bool> enter = n =>
        {
            Host.LoadScene("Level" + n);
            return Host.RunUntil(() => LevelManager.instance != null && LevelManager.instance.IsRunning, 10f);
        };
        Assert.True(enter(2));
        Assert.Null(GameObject.Find("TreasureBox"));
        Assert.Null(GameObject.Find("SceneObj/Curtain03"));
        Assert.True(enter(3));
        Assert.NotNull(GameObject.Find("SouthPark/ValveBroken"));
        Assert.Null(GameObject.Find("SouthPark/SouthPark_Water02"));
        Assert.NotNull(GameObject.Find("TowerBase/PlaneD"));
        Assert.Null(GameObject.Find("SceneObj/Stone"));
        Assert.True(enter(4));
        Assert.Null(GameObject.Find("SceneObj/PastMotorcar").GetComponent<InteractionObj>());
        Assert.True(enter(5));
        Assert.Equal(-1f, GameObject.Find("Cemetery/Cemetery__Coffin").transform.localPosition.y);
        Assert.Null(GameObject.Find("Cemetery/Cemetery__Statue/GTD_Statue1").GetComponent<InteractionObj>());
        Assert.Null(GameObject.Find("SceneObj/Bonfire"));
        Assert.Null(GameObject.Find("QIAN"));
        Assert.True(enter(6));
        Assert.Null(GameObject.Find("SceneObj/MountainDoor"));
        Assert.NotNull(GameObject.Find("SceneObj/Monkey/Pack0"));
        Assert.True(GameObject.Find("SceneObj/Monkey").GetComponent<Monkey>().running);
        TestGame.AssertCleanLog();
    }

    // Level2's first clear (Promotion's first gift, keyed on its level number, shown once): after
    // the award card the Victory offers the gift pack, and that offer is saved as made; cancel
    // brings the Victory back, whose continue leads to the map.
    [Fact]
    public void Level2FirstClearOffersGiftPack()
    {
        TestGame.EnterLevel(2);
        Host.RunSeconds(3f);
        TapThroughTalk();
        TestGame.Build("Highshot", TestGame.TowerBase(0).position);
        TestGame.Build("Highshot", TestGame.TowerBase(1).position);
        const string Victory = "Canvas/ChildTransform/Victory(Clone)/";
        Assert.True(RunTalking(() => GameObject.Find(Victory + "UnlockPanel(Clone)") != null, 120f));
        Host.RunSeconds(1f);
        Host.TapUI(Victory + "Mask");
        const string Gift = "Canvas/ChildTransform/PurchasePanel(Clone)/Window/";
        Assert.True(Host.RunUntil(() => GameObject.Find(Gift) != null, 3f));
        Assert.Equal(1, XmlOperation.GetPromotionData(PromotionData.FirstGiftOnLv2));
        Assert.Null(GameObject.Find(Victory + "Window"));
        Host.TapUI(Gift + "RedButton");
        Host.RunSeconds(0.5f);
        Assert.Null(GameObject.Find(Gift));
        Host.TapUI(Victory + "Window/ContinueButton");
        TestGame.RunUntilScene("WorldMap", 5f);
        TestGame.AssertCleanLog();
    }
}
