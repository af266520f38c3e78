using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Starts the game for a test as a new run of the program would, on the save files in
// Application.persistentDataPath/Data (XmlOperation's paths), and reads back what the game saved.
static class TestGame
{
    static string DataFolder { get { return Path.Combine(Application.persistentDataPath, "Data"); } }

    // A player who has never started the game: no save files yet, then a new run.
    public static void NewPlayer()
    {
        if (Directory.Exists(DataFolder))
            Directory.Delete(DataFolder, true);
        NewRun();
    }

    // The state the game keeps for a whole run starts over (the save files stay): the save data is
    // read again and the title is visited for the first time. Call after Host.Reset().
    public static void NewRun()
    {
        XmlOperation.isLoaded = false;
        MonitorData.Instance.IsFirstMain = true;
        MonitorData.Instance.IsNewDay = false;
        MonitorData.Instance.easyHealthOnlineParam = MonitorData.Instance.normalHealthOnlineParam = MonitorData.Instance.challengeHealthOnlineParam = 1f;
    }

    // A returning player (new, or with the saves of the runs before) who has the tutorial's two
    // towers equipped and has cleared the stages before this one (three stars each), whose save
    // the test may change first, taps the stage on its map (stages 12 on are on map 2); the Battle
    // window's start (after its difficulty tag, if given) leads through the loading screen to the
    // level, run until its game is under way.
    public static LevelManager EnterLevel(int stage, System.Action save = null, bool newPlayer = true, string difficultyTag = null)
    {
        Host.Reset();
        if (newPlayer)
            NewPlayer();
        else
            NewRun();
        Host.LoadScene("Main");
        Assert.True(Host.RunUntil(() => GameObject.Find("Homepage/PressKey/StartButton") != null, 10f));
        EmptyLoadout();
        XmlOperation.AutoEquiItem(new List<ItemName> { ItemName.Highshot, ItemName.SuperLaserGun });
        if (save != null)
            save();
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
        Assert.True(RunTappingTalk(() => GameObject.Find(start) != null, 5f), "no Battle window");
        if (difficultyTag != null)
            Host.TapUI("Canvas/ChildTransform/Battle(Clone)/Window/" + difficultyTag);
        Host.TapUI(start);
        RunUntilScene("LoadingScene", 3f);
        RunUntilScene("Level" + stage, 10f);
        Assert.True(RunTappingTalk(() => LevelManager.instance.IsRunning, 10f), "level not running");
        return LevelManager.instance;
    }

    // Runs until done() is true, tapping through the dialogues (TalkWindow) shown meanwhile: the
    // map's story, a level's entry story.
    static bool RunTappingTalk(System.Func<bool> done, float seconds)
    {
        return Host.RunUntil(() =>
        {
            GameObject talk = GameObject.Find("TalkWindow(Clone)");
            if (talk != null && !done())
            {
                string path = talk.name;
                for (Transform t = talk.transform.parent; t != null; t = t.parent)
                    path = t.name + "/" + path;
                Host.TapUI(path);
            }
            return done();
        }, seconds);
    }

    public static Transform TowerBase(int i) { return GameObject.Find("TowerBase/TowerBase" + i).transform; }

    // Builds the icon's tower or trap on the spot (a free base, or the road): in the click control a
    // placement is a touch there whose finger moves a little, as the ghost follows the pointer's moves.
    public static void Build(string icon, Vector3 spot)
    {
        Host.TapUI("Canvas/ChildTransform/LeftBottom/ItemParent/" + icon);
        Host.DragWorld(spot + new Vector3(0, 0, -0.3f), spot);
        Host.RunSeconds(1f);
    }

    // Empties the lab's slots, which a new player's save fills with the tutorial's towers and skill.
    public static void EmptyLoadout()
    {
        XmlOperation.SaveLabSelectionInfo(new Dictionary<ItemName, string> { { ItemName.Build0, "Null" }, { ItemName.Build1, "Null" } });
        XmlOperation.SaveSeletionSkill(ItemName.Skill0, "Null");
    }

    // The Archive section of a save file (SaveData.xml, MonitorData2.xml, …).
    public static XElement Saved(string file)
    {
        return XDocument.Load(Path.Combine(DataFolder, file)).Root.Element("Archive");
    }

    public static string Scene { get { return SceneManager.GetActiveScene().name; } }

    // Runs until the scene is loaded, then one frame more, for its scripts to start.
    public static void RunUntilScene(string name, float seconds)
    {
        Assert.True(Host.RunUntil(() => Scene == name, seconds), "scene " + name + " not reached, at " + Scene);
        Host.RunFrames(1);
    }

    // No script exception, error or warning was logged.
    public static void AssertCleanLog()
    {
        Assert.DoesNotContain(Host.LogLines, l => l.StartsWith("Error") || l.StartsWith("Warning"));
    }
}
