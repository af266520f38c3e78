using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialEndlessTests
{
    const string EndlessButton = "Canvas/ChildTransform/UI/RB/EndlessButton";
    const string Battle = "Canvas/ChildTransform/Battle(Clone)/Window/";

    // A returning player who has played the tutorial and cleared the first map's stages (the King
    // level among them, so the endless button shows), on the map.
    static void OnMap(int stagesCleared)
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => XmlOperation.isLoaded, 5f));
        XmlOperation.AutoEquiItem(new List<ItemName> { ItemName.Highshot, ItemName.SuperLaserGun });
        XmlOperation.WriteXmlFile();
        for (int i = 0; i < stagesCleared; i++)
        {
            XmlOperation.SaveUnlockLevelValue(i, 1);
            XmlOperation.SaveFirstFinishLevelValue(i, "Done");
            XmlOperation.SaveLevelGradeValue(i, 1);
        }
        XmlOperation.WriteLevelXmlFile();
        Host.LoadScene("WorldMap");
        Host.RunSeconds(1f);
    }

    // The map's endless button opens the Battle window for Level99.
    static void OpenEndlessWindow()
    {
        OnMap(MonitorData.Instance.Map1LevelMax);
        Host.TapUI(EndlessButton);
        Host.RunSeconds(1f);
    }

    // The Battle window's start leads through the loading screen to Level99, run until its game is
    // under way.
    static void StartEndless()
    {
        Host.TapUI(Battle + "ToBattleButton");
        TestGame.RunUntilScene("LoadingScene", 3f);
        TestGame.RunUntilScene("Level99", 10f);
        Assert.True(Host.RunUntil(() => LevelManager.instance.IsRunning, 5f), "level not running");
    }

    static void EnterEndless()
    {
        OpenEndlessWindow();
        StartEndless();
    }

    const string Icons = "Canvas/ChildTransform/LeftBottom/ItemParent/";

    static Transform TowerBase(int i) { return GameObject.Find("TowerBase/TowerBase" + i).transform; }

    // Builds the tower of the icon on a free base (a touch on the base whose finger moves a little).
    static void Build(string icon, Transform towerBase)
    {
        Host.TapUI(Icons + icon);
        Host.DragWorld(towerBase.position + new Vector3(0, 0, -0.3f), towerBase.position);
        Host.RunSeconds(1f);
    }

    const string Victory = "Canvas/ChildTransform/EndlessVictory(Clone)/";

    // J24: the map's endless button opens the Battle window's endless panel (the best wave so far),
    // whose start leads to Level99. A tower clears wave 1 (its kills and the wave's score); wave 2,
    // stronger, gets through and ends the run: EndlessVictory shows the wave held, continue leads
    // to the map. Saved: MaxWave 2 (each wave begun), MaxScore (kills and finished waves), EXP.
    [Fact]
    public void EndlessRunSavesMaxWaveAndScore()
    {
        OpenEndlessWindow();
        Assert.Equal(string.Format(LTLocalization.GetText("Mission_EndlessMaxRoundDescr"), 0),
            GameObject.Find(Battle + "EndlessContent/EndlessContent(Clone)/Info1/Description").GetComponent<Text>().text);
        StartEndless();

        Build("Highshot", TowerBase(0));
        Assert.True(Host.RunUntil(() => GameObject.Find(Victory + "MaskButton") != null, 90f));
        Assert.Equal(0, LevelManager.instance.HealthValue);
        Assert.Equal(string.Format(LTLocalization.GetText("Battle_FinishRoundDescr"), 1), GameObject.Find(Victory + "Window/Wave").GetComponent<Text>().text);
        Host.TapUI(Victory + "MaskButton");   // the EXP bar's animation
        Host.RunSeconds(1f);
        Host.TapUI(Victory + "Window/ContinueButton");
        TestGame.RunUntilScene("WorldMap", 5f);
        Host.RunSeconds(1f);
        Assert.Equal("2", GameObject.Find(EndlessButton + "/WaveText").GetComponent<Text>().text);
        XElement hero = TestGame.Saved("SaveData.xml").Element("HeroInfomation");
        Assert.Equal("2", hero.Attribute("MaxWave").Value);
        Assert.Equal(2 * 10 + 50, int.Parse(hero.Attribute("MaxScore").Value));
        Assert.Equal("20", hero.Attribute("EXP").Value);
        TestGame.AssertCleanLog();
    }

    // J24's lock: before the King level is cleared the endless button is hidden and a tap on it
    // opens nothing.
    [Fact]
    public void EndlessLockedBeforeKingLevel()
    {
        OnMap(MonitorData.Instance.KingLevel);
        Assert.Equal(0f, GameObject.Find(EndlessButton).GetComponent<CanvasGroup>().alpha);
        Host.TapUI(EndlessButton);
        Host.RunSeconds(1f);
        Assert.Null(GameObject.Find(Battle));
        Assert.Equal("WorldMap", TestGame.Scene);
        TestGame.AssertCleanLog();
    }

    const string Upgrade = "Canvas/ChildTransform/UpgradeSelection(Clone)/";
    const string Locker = "Canvas/ChildTransform/LockerSelection(Clone)/";

    // J24, EndlessManager: a tap on the hero opens the upgrade popup (level, cost); its upgrade
    // button sends the hero to work and, when done, his attack rises by the level's value and the
    // cost is paid in energy.
    [Fact]
    public void HeroUpgradePaidWithEnergy()
    {
        EnterEndless();
        GameObject sam = GameObject.Find("SAM");
        Host.TapWorld(sam.transform.position + new Vector3(0, 1, 0));
        Assert.Equal("50", GameObject.Find(Upgrade + "LvUpBtn/Text").GetComponent<Text>().text);
        Host.TapUI(Upgrade + "LvUpBtn");
        Assert.Null(GameObject.Find(Upgrade));
        Host.RunSeconds(MonitorData.Instance.SellOpercationTime + 0.5f);
        Assert.Equal(400 - 50, LevelManager.instance.EnergyValue);
        Assert.Equal(20 * 1.1f, sam.GetComponent<Combat>().AttackOri, 3);
        TestGame.AssertCleanLog();
    }

    static void TapTowerUpgrade() { Host.TapWorld(GameObject.Find("TowerUpgrade").transform.position + new Vector3(0, 1, 0)); }

    // EndlessManager's other operations, each paid in energy when done: a locked base's popup
    // unlocks it (its collider on, the locker gone); the tower upgrade, whose cost rises with its
    // level, buffs the towers built later by the sum of the levels' values; an upgrade whose cost
    // the energy can't pay is refused (button off, the popup closed, nothing paid).
    [Fact]
    public void BaseUnlockAndTowerUpgradePaidOrRefused()
    {
        EnterEndless();
        LevelManager level = LevelManager.instance;
        Transform locked = TowerBase(2);
        Assert.False(locked.GetComponent<BoxCollider>().enabled);
        Host.TapWorld(locked.position);
        Assert.Equal("100", GameObject.Find(Locker + "LvUpBtn/Text").GetComponent<Text>().text);
        Host.TapUI(Locker + "LvUpBtn");
        Host.RunSeconds(MonitorData.Instance.SellOpercationTime + 0.5f);
        Assert.Equal(400 - 100, level.EnergyValue);
        Assert.True(locked.GetComponent<BoxCollider>().enabled);
        Assert.Equal(1, locked.childCount);

        TapTowerUpgrade();
        Assert.NotNull(GameObject.Find(Upgrade + "Tower"));
        Assert.Null(GameObject.Find(Upgrade + "Sam"));
        Assert.Equal("60", GameObject.Find(Upgrade + "LvUpBtn/Text").GetComponent<Text>().text);
        Host.TapUI(Upgrade + "LvUpBtn");
        Host.RunSeconds(MonitorData.Instance.SellOpercationTime + 0.5f);
        TapTowerUpgrade();
        Assert.Equal("90", GameObject.Find(Upgrade + "LvUpBtn/Text").GetComponent<Text>().text);
        Host.TapUI(Upgrade + "LvUpBtn");
        Host.RunSeconds(MonitorData.Instance.SellOpercationTime + 0.5f);
        Assert.Equal(300 - 60 - 90, level.EnergyValue);
        Build("Highshot", locked);
        Combat tower = locked.GetChild(1).GetComponent<Combat>();
        Assert.Equal(tower.AttackOri * 1.2f, tower.AttackMax, 3);

        TapTowerUpgrade();
        Assert.False(GameObject.Find(Upgrade + "LvUpBtn").GetComponent<Button>().interactable);
        int energy = level.EnergyValue;
        Host.TapUI(Upgrade + "LvUpBtn");
        Assert.Null(GameObject.Find(Upgrade));
        Assert.False(BuildManager.Instance.IsBuilding);
        Assert.Equal(energy, level.EnergyValue);
        TestGame.AssertCleanLog();
    }
}
