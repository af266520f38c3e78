using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    static void EnterLevel1() { TestGame.EnterLevel(1); }

    static string TextOf(string path) { return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text; }

    const string Icons = "Canvas/ChildTransform/LeftBottom/ItemParent/";
    const string Seletion = "Canvas/ChildTransform/TowerSeletion/";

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

    // Building: a tower icon, then a free base: built after the build time, its cost paid; a tap on the
    // built base opens TowerSeletion, its upgrade cost and sell value in its texts: upgrade (the
    // level-2 cost, after 3 s), then sell (the level-2 refund). Round 1's first enemy comes after this.
    [Fact]
    public void BuildUpgradeAndSellTower()
    {
        EnterLevel1();
        Transform towerBase = TestGame.TowerBase(1);
        TestGame.Build("Highshot", towerBase.position);
        TowerControl tower = towerBase.GetChild(1).GetComponent<TowerControl>();
        Assert.Equal("Highshot", tower.name);
        Assert.Equal(300 - 100, LevelManager.instance.EnergyValue);

        Host.TapWorld(towerBase.position);
        Assert.Equal("80", TextOf(Seletion + "LvUpBtn/Text"));
        Assert.Equal("50", TextOf(Seletion + "SaleBtn/Text"));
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

    // The energy rule: a build or an upgrade is refused while the energy is short of its cost: the icon
    // gives no ghost to place, the upgrade button takes no tap.
    [Fact]
    public void BuildAndUpgradeRefusedWhenEnergyShort()
    {
        EnterLevel1();
        for (int i = 0; i < 3; i++)
            TestGame.Build("Highshot", TestGame.TowerBase(i).position);
        Assert.Equal(0, LevelManager.instance.EnergyValue);
        Host.TapUI(Icons + "Highshot");
        Assert.False(BuildManager.Instance.MoveGoIsActive());

        Host.TapWorld(TestGame.TowerBase(0).position);
        Assert.False(GameObject.Find(Seletion + "LvUpBtn").GetComponent<UnityEngine.UI.Button>().interactable);
        Host.TapUI(Seletion + "LvUpBtn");
        Host.RunSeconds(3.5f);
        Assert.Equal(1, TestGame.TowerBase(0).GetChild(1).GetComponent<TowerControl>().GetCurrLv());
        TestGame.AssertCleanLog();
    }

    // Round 1 spawns its enemies at the path's start; the first walks the path to its end and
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

        TestGame.Build("Highshot", TestGame.TowerBase(0).position);
        Assert.True(Host.RunUntil(() => level.getEXP > 0, 5f));
        Assert.Equal(4, level.HealthValue);
        Assert.Equal(300 - 100 + 20, level.EnergyValue);
        Assert.Equal(10, level.getEXP);
        TestGame.AssertCleanLog();
    }

    // A tap on the ground sends the hero there (NavMeshAgent) and it stops on arrival; a tap on
    // an enemy sends it into attack range, where it shoots the enemy dead (its attack animation's
    // events fire the shots).
    [Fact]
    public void HeroWalksToTappedGroundAndEnemy()
    {
        EnterLevel1();
        PlayerControl hero = GameObject.Find("SAM").GetComponent<PlayerControl>();
        Vector3 point = new Vector3(3, 0, -1);
        Host.TapWorld(point);
        Assert.Equal(CharacterState.Moving, hero.State);
        Assert.True(Host.RunUntil(() => hero.State == CharacterState.Idle, 3f));
        Assert.True(Vector3.Distance(point, hero.transform.position) < 0.1f);

        LevelManager level = LevelManager.instance;
        Assert.True(Host.RunUntil(() => level.Enemies != null && level.Enemies.Count > 0, 10f));
        GameObject enemy = level.Enemies[0];
        Host.TapWorld(enemy.transform.position + new Vector3(0, 1, 0));
        Assert.Equal(CharacterState.FightMoving, hero.State);
        Assert.True(Host.RunUntil(() => hero.State == CharacterState.Attacking, 5f));
        Assert.Same(enemy, hero.GetComponent<Combat>().TargetObject);
        Assert.True(Vector3.Distance(enemy.transform.position, hero.transform.position) <= hero.GetComponent<Combat>().AttackDistance);
        Assert.True(Host.RunUntil(() => enemy == null, 5f));
        Assert.Equal(10, level.getEXP);
        Assert.Equal(5, level.HealthValue);
        TestGame.AssertCleanLog();
    }

    // The title bar's speed button doubles the game's speed; pause opens the setting panel and
    // stops time (a sound toggle there is saved), close goes on at the chosen speed; the mission
    // button shows the tips again; ten taps on the panel's cheat button win the level.
    [Fact]
    public void HudSpeedsUpPausesAndCheats()
    {
        EnterLevel1();
        const string Title = "Canvas/ChildTransform/RightTop/";
        const string Setting = "Canvas/ChildTransform/SettingPanel(Clone)/Window/";
        Host.TapUI(Title + "SpeedUpButton");
        Assert.Equal(2f, Time.timeScale);

        Host.TapUI(Title + "PauseButton");
        Assert.Equal(0f, Time.timeScale);
        float stopped = Time.time;
        Host.TapUI(Setting + "SoundButton");
        Host.RunSeconds(1f);
        Assert.Equal(stopped, Time.time);
        Assert.Equal("True", XDocument.Load(Path.Combine(Application.persistentDataPath, "Data", "SettingData.xml")).Root.Element("UnVoise").Value);

        Host.TapUI(Setting + "CloseButton");
        Assert.Equal(2f, Time.timeScale);
        Host.RunSeconds(1f);
        Assert.Null(GameObject.Find("Canvas/ChildTransform/SettingPanel(Clone)"));
        CanvasGroup tips = GameObject.Find(Title + "MissionTips").GetComponent<CanvasGroup>();
        Assert.True(Host.RunUntil(() => tips.alpha == 0f, 3f));   // shown at the start, for 3 s
        Host.TapUI(Title + "MissionTipsButton");
        Host.RunSeconds(0.5f);
        Assert.Equal(1f, tips.alpha);

        Host.TapUI(Title + "PauseButton");
        for (int i = 0; i < 10; i++)
            Host.TapUI(Setting + "CheatButton");
        Assert.True(Host.RunUntil(() => GameObject.Find("Canvas/ChildTransform/Victory(Clone)") != null, 5f));
        Assert.Equal(200, LevelManager.instance.getEXP);
        TestGame.AssertCleanLog();
    }

    // A new run of the program reads the save files again (through the title), so what the level
    // saved is read back from them.
    static void ReadSavesAgain()
    {
        Host.Reset();
        TestGame.NewRun();
        Host.LoadScene("Main");
        Host.RunSeconds(1f);
    }

    // Defeat: with no tower the enemies walk through until the level's health is 0: the summary is a
    // loss (Defeat, no grade or clear saved); continue goes back to the map.
    [Fact]
    public void LostLevelShowsDefeat()
    {
        EnterLevel1();
        LevelManager level = LevelManager.instance;
        Assert.True(Host.RunUntil(() => level.HealthValue < 5, 20f));
        TapThroughTalk();
        Assert.True(Host.RunUntil(() => GameObject.Find("Canvas/ChildTransform/Defeat(Clone)") != null, 60f));
        Assert.Equal(0, level.HealthValue);
        Assert.False(level.IsRunning);

        Host.TapUI("Canvas/ChildTransform/Defeat(Clone)/Window/ContinueButton");
        TestGame.RunUntilScene("WorldMap", 5f);
        ReadSavesAgain();
        Assert.Equal(0, XmlOperation.LoadLevelGradeValue(0));
        Assert.Equal(0, XmlOperation.LoadUnlockLevelValue(0));
        TestGame.AssertCleanLog();
    }

    // Defeat: a tower kills five enemies and is sold; the other five walk through, the last enemy of
    // the last round taking the level's last health: a loss though no enemy is left, saving only
    // the kills' gold (halved on easy), not the level's award gold.
    [Fact]
    public void LastEnemyTakingLastHealthLosesLevel()
    {
        EnterLevel1();
        LevelManager level = LevelManager.instance;
        Transform towerBase = TestGame.TowerBase(1);
        TestGame.Build("Highshot", towerBase.position);
        Assert.True(Host.RunUntil(() => level.getEXP == 40, 60f));
        Host.TapWorld(towerBase.position);
        Host.TapUI(Seletion + "SaleBtn");
        Assert.True(Host.RunUntil(() => level.HealthValue < 5, 30f));
        TapThroughTalk();
        Assert.True(Host.RunUntil(() => GameObject.Find("Canvas/ChildTransform/Defeat(Clone)") != null, 60f));
        Assert.Equal(0, level.HealthValue);
        Assert.Empty(level.Enemies);
        Assert.Equal(50, level.getEXP);
        Assert.Equal(5 * 5 / 2, int.Parse(TestGame.Saved("SaveData.xml").Element("HeroInfomation").Attribute("Gold").Value));
        TestGame.AssertCleanLog();
    }

    // Victory: two towers kill every enemy of the three rounds: a first clear on easy. Victory shows
    // the level's award (AlphaLaserGun) on a card tapped away; continue leads to the map. Saved:
    // grade 1 (easy), stage 1 cleared so that stage 2 is the map's open target, the award
    // unlocked, gold (the kills', halved on easy, plus the level's award gold), EXP and hero level.
    [Fact]
    public void WonLevelSavesGradeAndOpensStage2()
    {
        EnterLevel1();
        TestGame.Build("Highshot", TestGame.TowerBase(0).position);
        TestGame.Build("Highshot", TestGame.TowerBase(1).position);
        const string Victory = "Canvas/ChildTransform/Victory(Clone)/";
        Assert.True(Host.RunUntil(() => GameObject.Find(Victory + "UnlockPanel(Clone)") != null, 90f));
        Assert.Equal(5, LevelManager.instance.HealthValue);
        Host.RunSeconds(1f);
        Host.TapUI(Victory + "Mask");
        Host.TapUI(Victory + "Window/ContinueButton");
        TestGame.RunUntilScene("WorldMap", 5f);
        Host.RunSeconds(1f);
        TestGame.AssertCleanLog();

        ReadSavesAgain();
        Assert.Equal(1, XmlOperation.LoadLevelGradeValue(0));
        Assert.Equal(1, XmlOperation.LoadUnlockLevelValue(0));
        Assert.Equal(1, XmlOperation.GetCurrTargetStageIndex());
        XElement save = TestGame.Saved("SaveData.xml");
        Assert.Equal("1", save.Element("SamLab").Element("TowerItem").Attribute("AlphaLaserGun").Value);
        XElement hero = save.Element("HeroInfomation");
        Assert.Equal(10 * 5 / 2 + 20, int.Parse(hero.Attribute("Gold").Value));
        Assert.Equal("100", hero.Attribute("EXP").Value);
        Assert.Equal("2", hero.Attribute("Level").Value);
    }
}
