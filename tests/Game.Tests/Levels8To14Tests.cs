using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Levels8To14Tests
{
    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    // Runs the level until the condition holds, tapping through the dialogues it opens (stories,
    // guides, boss talks).
    static void Play(System.Func<bool> until, float seconds, bool timeOut = false)
    {
        int frames = (int)(seconds * 60);
        while (!until())
        {
            if (frames-- <= 0)
            {
                if (timeOut)
                    return;
                Assert.Fail("not reached in " + seconds + " s, at " + TestGame.Scene + "\n" + string.Join("\n", Host.LogLines));
            }
            GameObject talk = GameObject.Find("TalkWindow(Clone)");
            if (talk != null)
            {
                Host.TapUI(PathOf(talk.transform));
                Host.RunSeconds(0.25f);
            }
            else
                Host.RunFrames(1);
        }
    }

    // Plays the level until the enemy of that name has come out.
    static GameObject Spawned(LevelManager level, string name)
    {
        Play(() => level.Enemies != null && level.Enemies.Exists(e => e != null && e.name == name), 20f);
        return level.Enemies.Find(e => e != null && e.name == name);
    }

    // Stages 8-14: each level starts from its map and plays its first wave: its
    // enemies come out one by one at the path's start, each recorded as met (the encyclopedia) and
    // shown in a first-sighting tip, and run their own behaviour (boss talks, summons, skills)
    // with nothing logged amiss.
    [Theory]
    [InlineData(8, "Storm,Clown,Tech,Humanlike")]
    [InlineData(9, "Volture,Poet,Smoker")]
    [InlineData(10, "Sanbad,Dracula")]
    [InlineData(11, "Gargoyle,King")]
    [InlineData(12, "Humanlike,Werewolf")]
    [InlineData(13, "Bomber,Ninja,Gargoyle,Shooter")]
    [InlineData(14, "Frost,Typhoon,Boar")]
    public void LevelPlaysItsFirstWave(int stage, string enemies)
    {
        LevelManager level = TestGame.EnterLevel(stage);
        Assert.Equal(stage - 1, level.CurrLevel);
        string[] names = enemies.Split(',');
        Transform tips = GameObject.Find("Canvas/ChildTransform").transform.Find("EnemyInfoWindow");
        Play(() => level.Enemies != null && level.Enemies.Count > 0, 10f);
        Assert.Equal(1, level.CurrRoundNumber);
        Assert.Equal(names[0], level.Enemies[0].name);
        Assert.Equal(new Vector3(-10, 0, 4), level.Enemies[0].transform.position);
        Assert.Equal("1", XmlOperation.LoadEnemyMeetData()[names[0]]);
        Assert.NotNull(tips.Find(names[0]));

        Play(() => XmlOperation.LoadEnemyMeetData()[names[names.Length - 1]] == "1", 15f);
        foreach (string name in names)
            Assert.Equal("1", XmlOperation.LoadEnemyMeetData()[name]);
        Play(() => false, 10f, true);
        TestGame.AssertCleanLog();
    }

    // The first sightings' tips: the oldest goes 10 s after it came; a tap on one opens the
    // enemy's details (name, skills, grades from JsonData/EnemyData) and pauses the game; a tap on
    // the details closes them and resumes.
    [Fact]
    public void FirstSightingTipOpensTheEnemysDetails()
    {
        LevelManager level = TestGame.EnterLevel(10);
        const string tips = "Canvas/ChildTransform/EnemyInfoWindow/";
        Transform tipsWindow = GameObject.Find("Canvas/ChildTransform/EnemyInfoWindow").transform;
        Play(() => tipsWindow.Find("Sanbad") != null, 10f);
        float came = Time.time;
        Spawned(level, "Dracula");
        Play(() => tipsWindow.Find("Sanbad") == null, 15f);
        Assert.InRange(Time.time - came, 9.9f, 10.1f);
        Play(() => GameObject.Find("BossTalkPanel(Clone)") == null, 5f);
        Host.TapUI(tips + "Dracula");
        const string window = "Canvas/EnemyInfoWindow(Clone)/";
        Assert.NotNull(GameObject.Find(window));
        Assert.Null(GameObject.Find(tips + "Dracula"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(LTLocalization.GetText("Enemy_Dracula"), GameObject.Find(window + "Window/Title").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(LTLocalization.GetText("Enemy_Dracula_SkillName0"), GameObject.Find(window + "Window/ChildWindow/Skill0Name").GetComponent<UnityEngine.UI.Text>().text);
        Assert.NotNull(GameObject.Find(window + "Window/HeGrade/Fires/Fire4"));
        Host.TapUI("Canvas/EnemyInfoWindow(Clone)");
        Assert.Null(GameObject.Find(window));
        Assert.Equal(1f, Time.timeScale);
        TestGame.AssertCleanLog();
    }

    // The king level (MonitorData.KingLevel, stage 11): the hero fights the King of Ghosts
    // down; his death wins the level at once (BossBeKill), his death scene plays its dialogue,
    // and on this first clear the Victory's continue leads to the closing comic, not the map.
    [Fact]
    public void KingLevelFirstClearLeadsToClosingComic()
    {
        LevelManager level = TestGame.EnterLevel(11);
        Assert.Equal(MonitorData.Instance.KingLevel, level.CurrLevel);
        GameObject king = Spawned(level, "King");
        Host.RunSeconds(3f);
        Host.TapWorld(king.transform.position + new Vector3(0, 1, 0));
        const string victory = "Canvas/ChildTransform/Victory(Clone)/";
        Play(() => GameObject.Find(victory) != null, 120f);
        Assert.True(king.GetComponent<Combat>().IsDead());
        Assert.Equal(king, GameObject.Find("SAM").GetComponent<Combat>().TargetObject);
        Assert.Equal(1, XmlOperation.LoadUnlockLevelValue(10));
        Assert.False(GameObject.Find(victory + "Window/RestartButton").GetComponent<UnityEngine.UI.Button>().interactable);
        Host.RunSeconds(1f);
        Host.TapUI(victory + "MaskButton");
        Host.RunSeconds(1f);
        // the skills the hero's new level unlocks are shown one card a tap
        while (GameObject.Find(victory + "UnlockPanel(Clone)") != null)
        {
            Host.TapUI(victory + "Mask");
            Host.RunSeconds(1f);
        }
        Host.TapUI(victory + "Window/ContinueButton");
        TestGame.RunUntilScene("ComicOfEnd", 10f);
        TestGame.AssertCleanLog();
    }

    // The King's barrage: its bullets speed up as they fly (ln(t+1.25)/ln 2 over the bullet
    // speed, 5), so a bullet covers more ground in its fifth second than in its first.
    [Fact]
    public void KingBarrageBulletsSpeedUp()
    {
        LevelManager level = TestGame.EnterLevel(11);
        Spawned(level, "King");
        Transform bullet = null;
        Play(() => (bullet = level.transform.Find("Danmaku(Clone)/DanmakuBullet")) != null, 40f);
        Vector3 start = bullet.position;
        Host.RunSeconds(1f);
        float first = Vector3.Distance(start, bullet.position);
        Host.RunSeconds(3f);
        Vector3 fourth = bullet.position;
        Host.RunSeconds(1f);
        Assert.True(bullet.gameObject.activeInHierarchy);
        Assert.True(Vector3.Distance(fourth, bullet.position) > 2 * first);
        TestGame.AssertCleanLog();
    }

    // The moving map: stage 13's data sets MoveMapMode, so the level begins through
    // MoveMapGameBegin, whose round manager brings each round once the last is over and, after
    // the last, sums the level up: won with health left.
    [Fact]
    public void MovingMapLevelPlaysItsRoundsToTheEnd()
    {
        Assert.True(JsonOperation.ReadSceneDataHolder(13).MoveMapMode);
        LevelManager level = TestGame.EnterLevel(13);
        Play(() => level.CurrRoundNumber == 2, 60f);
        Play(() => level.CurrRoundNumber == 3, 60f);
        Play(() => GameObject.Find("Canvas/ChildTransform/Victory(Clone)") != null, 60f);
        Assert.False(level.IsRunning);
        Assert.True(level.HealthValue > 0);
        Assert.Equal(1, XmlOperation.LoadUnlockLevelValue(12));
        TestGame.AssertCleanLog();
    }

    static Combat Hero { get { return GameObject.Find("SAM").GetComponent<Combat>(); } }

    static float Speed(Component c) { return c.GetComponent<UnityEngine.AI.NavMeshAgent>().speed; }

    // Debuffs the ghosts cast: the Werewolf's shock, 15 s after he comes, slows the hero hard
    // (0.9: to 0.3 of his speed) for 2 s wherever he is, and speeds the Werewolf up (-0.5) for 4 s;
    // Frost, on a hero who stays within reach of her, chants and then slows him (0.3); the Techie
    // short-circuits a tower within his reach: it stops for 15 s.
    [Fact]
    public void GhostsSlowTheHeroAndBreakTowers()
    {
        LevelManager level = TestGame.EnterLevel(12);
        Combat hero = Hero;
        Combat wolf = Spawned(level, "Werewolf").GetComponent<Combat>();
        Play(() => hero.HaveSomeDebuff("Shock", "SlowlyDebuffInfo"), 20f);
        Host.RunFrames(1);
        Assert.Equal(3.5f * 0.3f, Speed(hero), 3);
        Assert.True(wolf.HaveSomeDebuff("SuperHigh", "SlowlyDebuffInfo"));
        Assert.Equal(1.2f * 1.5f, Speed(wolf), 3);
        Play(() => !hero.HaveSomeDebuff("Shock", "SlowlyDebuffInfo"), 2.1f);
        Host.RunFrames(1);
        Assert.Equal(3.5f, Speed(hero), 3);
        Assert.True(wolf.HaveSomeDebuff("SuperHigh", "SlowlyDebuffInfo"));
        TestGame.AssertCleanLog();

        level = TestGame.EnterLevel(14);
        hero = Hero;
        Host.TapWorld(new Vector3(-4, 0, 3));
        FrostControl frost = Spawned(level, "Frost").GetComponent<FrostControl>();
        Play(() => frost.State == CharacterState.Skill, 6f);
        Assert.False(hero.HaveSomeDebuff("Frost", "SlowlyDebuffInfo"));
        Play(() => hero.HaveSomeDebuff("Frost", "SlowlyDebuffInfo"), 5f);
        Host.RunFrames(1);
        Assert.Equal(3.5f * 0.7f, Speed(hero), 3);
        Assert.True(hero.transform.Find("Frost").gameObject.activeSelf);
        TestGame.AssertCleanLog();

        level = TestGame.EnterLevel(8);
        Transform towerBase = GameObject.Find("TowerBase/TowerBase0").transform;
        Host.TapUI("Canvas/ChildTransform/LeftBottom/ItemParent/Highshot");
        Host.DragWorld(towerBase.position + new Vector3(0, 0, -0.3f), towerBase.position);
        Host.RunSeconds(1f);
        TowerControl tower = towerBase.GetChild(1).GetComponent<TowerControl>();
        TechControl tech = Spawned(level, "Tech").GetComponent<TechControl>();
        Assert.False(tower.isBoken);
        Play(() => tower.isBoken, 5f);
        float brokeAt = Time.time;
        Assert.Equal(CharacterState.Skill, tech.State);
        Assert.True(Vector3.Distance(tech.transform.position, tower.transform.position) < 4f);
        Play(() => !tower.isBoken, 16f);
        Assert.InRange(Time.time - brokeAt, 14.9f, 15.1f);
        TestGame.AssertCleanLog();
    }

    // Frost's slow reaches only as far as her frost goes (3.5): a hero who walks off while she
    // chants is not slowed, and her chant ends with nothing logged amiss.
    [Fact]
    public void FrostMissesHeroWhoWalksAway()
    {
        LevelManager level = TestGame.EnterLevel(14);
        Combat hero = Hero;
        Host.TapWorld(new Vector3(-4, 0, 3));
        FrostControl frost = Spawned(level, "Frost").GetComponent<FrostControl>();
        Play(() => frost.State == CharacterState.Skill, 6f);
        Host.TapWorld(new Vector3(0, 0, -3));
        Play(() => hero.HaveSomeDebuff("Frost", "SlowlyDebuffInfo"), 6f, true);
        Assert.False(hero.HaveSomeDebuff("Frost", "SlowlyDebuffInfo"));
        Assert.NotEqual(CharacterState.Skill, frost.State);
        Assert.True(Vector3.Distance(frost.transform.position, hero.transform.position) > 3.5f);
        TestGame.AssertCleanLog();
    }

    // Ghosts shield each other: the Poet's verse, once chanted, gives a grade of armour to the
    // ghosts around him, or to himself when none is near; the Smoker's smoke makes the ghosts in
    // front of him invincible, he himself staying open to attack.
    [Fact]
    public void GhostsShieldEachOther()
    {
        LevelManager level = TestGame.EnterLevel(9);
        PoetControl poet = Spawned(level, "Poet").GetComponent<PoetControl>();
        Combat verse = poet.GetComponent<Combat>();
        Play(() => poet.State == CharacterState.Skill, 5f);
        Assert.Equal(ArmorValueType.None, verse.Armor);
        Play(() => verse.Armor == ArmorValueType.Low, 3f);
        Assert.True(verse.HaveSomeDebuff("SingPoeme", "ArmorDebuffInfo"));

        Combat smoker = Spawned(level, "Smoker").GetComponent<Combat>();
        Play(() => verse.HaveSomeDebuff("Smoke", "InvincibleDebuffInfo"), 8f);
        Assert.False(verse.CanBeAttacked);
        Assert.True(smoker.CanBeAttacked);
        Assert.NotNull(poet.transform.Find("Smoke"));
        TestGame.AssertCleanLog();
    }

    // Summons: the Werewolf howls half a second after he comes and calls five dogs, one each 0.75
    // s, that hold still for a second, then run to the path's end and on to where the hero stood;
    // the Boar, 5 s after he comes, raises two pillars on two of his summon points.
    [Fact]
    public void BossesSummonHelpers()
    {
        LevelManager level = TestGame.EnterLevel(12);
        Vector3 heroAt = Hero.transform.position;
        WerewolfControl wolf = Spawned(level, "Werewolf").GetComponent<WerewolfControl>();
        Play(() => level.Enemies.Exists(e => e != null && e.name == "Doggy"), 3f);
        Assert.Equal(CharacterState.Skill, wolf.State);
        DoggyControl dog = level.Enemies.Find(e => e.name == "Doggy").GetComponent<DoggyControl>();
        Host.RunFrames(1);
        Assert.True(dog.isCall);
        Assert.Equal(CharacterState.Uncontrol, dog.State);
        Assert.Equal(new List<Vector3> { new Vector3(10, 0, 4), heroAt }, dog.path);
        Play(() => wolf.State == CharacterState.Moving, 5f);
        Assert.Equal(5, level.Enemies.FindAll(e => e != null && e.name == "Doggy").Count);
        Assert.Equal(CharacterState.Moving, dog.State);
        TestGame.AssertCleanLog();

        level = TestGame.EnterLevel(14);
        BoarControl boar = Spawned(level, "Boar").GetComponent<BoarControl>();
        Transform pillars = null;
        Play(() => (pillars = GameObject.Find("SummonParent")?.transform) != null && pillars.childCount == 2, 8f);
        Host.RunSeconds(1f);
        for (int i = 0; i < 2; i++)
        {
            Transform pillar = pillars.GetChild(i);
            Assert.True(pillar.gameObject.activeSelf);
            Assert.Contains(pillar.position, boar.SummonPositionList);
            Assert.Equal(0f, pillar.Find("Body").localPosition.y, 3);
        }
        Assert.NotEqual(pillars.GetChild(0).position, pillars.GetChild(1).position);
        TestGame.AssertCleanLog();
    }

    // An area: a Bomber's death blows up (50) every ghost within 3.5 of him: the hero shoots the
    // second of two Bombers walking a second apart, and the one ahead dies of the blast; a ghost
    // farther off keeps its health.
    [Fact]
    public void BomberBlastHitsGhostsInReach()
    {
        LevelManager level = TestGame.EnterLevel(13);
        Play(() => level.CurrRoundNumber == 2, 60f);
        Play(() => level.Enemies.Count == 3, 10f);
        List<GameObject> wave = new List<GameObject>(level.Enemies);
        Assert.Equal(new[] { "Bomber", "Bomber", "Typhoon" }, wave.ConvertAll(e => e.name));
        Combat ahead = wave[0].GetComponent<Combat>(), shot = wave[1].GetComponent<Combat>(), far = wave[2].GetComponent<Combat>();
        Host.TapWorld(wave[1].transform.position + new Vector3(0, 1, 0));
        Play(() => shot.IsDead(), 5f);
        Assert.True(Vector3.Distance(wave[0].transform.position, wave[1].transform.position) < 3.5f);
        Assert.True(Vector3.Distance(wave[2].transform.position, wave[1].transform.position) > 3.5f + 3.5f);
        Assert.True(ahead.IsDead());
        Assert.Equal(far.OrigiHealth, far.Health);
        TestGame.AssertCleanLog();
    }

    // A boss: Dracula, 30 s after he comes, charges a wave at the hero: in its cone the hero is
    // slowed while it charges and takes 45 at its release; 45 s after he comes he moves to his
    // spot and drains the hero through his blood line: a second, his attack (10, capped at 25)
    // taken from the hero and given back to him.
    [Fact]
    public void DraculaWavesAndDrainsTheHero()
    {
        LevelManager level = TestGame.EnterLevel(10);
        Combat hero = Hero;
        DraculaControl dracula = Spawned(level, "Dracula").GetComponent<DraculaControl>();
        float came = Time.time;
        Play(() => dracula.State == CharacterState.Skill, 32f);
        Assert.InRange(Time.time - came, 30f, 31f);
        Play(() => hero.HaveSomeDebuff("Wave", "SlowlyDebuffInfo"), 1f);
        float before = hero.Health;
        Play(() => hero.Health < before, 3f);
        Assert.Equal(before - 45, hero.Health);

        Play(() => dracula.transform.position == new Vector3(-0.8f, 0, -1.8f), 20f);
        Assert.InRange(Time.time - came, 45f, 50f);
        GameObject line = null;
        Play(() => (line = GameObject.Find("BloodLine(Clone)")) != null, 3f);
        Combat boss = dracula.GetComponent<Combat>();
        int ticks = 0;
        for (int frame = 0; frame < 3 * 60 + 3; frame++)
        {
            float heroWas = hero.Health, bossWas = boss.Health;
            Host.RunFrames(1);
            if (hero.Health == heroWas)
                continue;
            Assert.Equal(heroWas - 10, hero.Health);
            Assert.Equal(bossWas + 10, boss.Health);
            ticks++;
        }
        Assert.Equal(3, ticks);
        TestGame.AssertCleanLog();
    }
}
