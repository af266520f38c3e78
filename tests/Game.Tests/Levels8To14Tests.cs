using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Levels8To14Tests
{
    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    // A returning player who cleared every stage before this one (three stars each) picks it on
    // its map (stages 12 on are on map 2); the Battle window's start leads through the loading
    // screen to the level, which runs until its game is under way.
    static LevelManager EnterLevel(int stage)
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f));
        XmlOperation.AutoEquiItem(new List<ItemName> { ItemName.Highshot, ItemName.SuperLaserGun });
        XmlOperation.WriteXmlFile();
        for (int i = 0; i < stage - 1; i++)
        {
            XmlOperation.SaveUnlockLevelValue(i, 1);
            XmlOperation.SaveFirstFinishLevelValue(i, "Done");
            XmlOperation.SaveLevelGradeValue(i, 3);
        }
        XmlOperation.WriteLevelXmlFile();
        Host.LoadScene(stage < 12 ? "WorldMap" : "WorldMap2");
        Host.RunSeconds(1f);
        Host.TapWorld(GameObject.Find("Canvas/ChildTransform/ScrollRect/WroldMap/Parent/Level" + stage + "/Area").transform.position);
        const string start = "Canvas/ChildTransform/Battle(Clone)/Window/ToBattleButton";
        Play(() => GameObject.Find(start) != null, 5f);
        Host.TapUI(start);
        TestGame.RunUntilScene("LoadingScene", 3f);
        TestGame.RunUntilScene("Level" + stage, 10f);
        Play(() => LevelManager.instance.IsRunning, 10f);
        return LevelManager.instance;
    }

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

    // J15 through stages 8-14: each level starts from its map and plays its first wave: its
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
        LevelManager level = EnterLevel(stage);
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

    static GameObject Spawned(LevelManager level, string name)
    {
        Play(() => level.Enemies != null && level.Enemies.Exists(e => e != null && e.name == name), 20f);
        return level.Enemies.Find(e => e != null && e.name == name);
    }

    // J23, the king level (MonitorData.KingLevel, stage 11): the hero fights the King of Ghosts
    // down; his death wins the level at once (BossBeKill), his death scene plays its dialogue,
    // and on this first clear the Victory's continue leads to the closing comic, not the map.
    [Fact]
    public void KingLevelFirstClearLeadsToClosingComic()
    {
        LevelManager level = EnterLevel(11);
        Assert.Equal(MonitorData.Instance.KingLevel, level.CurrLevel);
        GameObject king = Spawned(level, "King");
        Host.RunSeconds(3f);
        Host.TapWorld(king.transform.position + new Vector3(0, 1, 0));
        const string victory = "Canvas/ChildTransform/Victory(Clone)/";
        Play(() => GameObject.Find(victory) != null, 120f);
        Assert.True(king.GetComponent<Combat>().IsDead());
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

    // J23, the moving map: stage 13's data sets MoveMapMode, so the level begins through
    // MoveMapGameBegin, whose round manager brings each round once the last is over and, after
    // the last, sums the level up: won with health left.
    [Fact]
    public void MovingMapLevelPlaysItsRoundsToTheEnd()
    {
        Assert.True(JsonOperation.ReadSceneDataHolder(13).MoveMapMode);
        LevelManager level = EnterLevel(13);
        Play(() => level.CurrRoundNumber == 2, 60f);
        Play(() => level.CurrRoundNumber == 3, 60f);
        Play(() => GameObject.Find("Canvas/ChildTransform/Victory(Clone)") != null, 60f);
        Assert.False(level.IsRunning);
        Assert.True(level.HealthValue > 0);
        Assert.Equal(1, XmlOperation.LoadUnlockLevelValue(12));
        TestGame.AssertCleanLog();
    }
}
