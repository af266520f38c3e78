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
