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
        Assert.True(Host.RunUntil(() => LevelManager.instance.IsRunning, 5f), "level not running\n" + string.Join("\n", Host.LogLines));
    }

    [Fact]
    public void Level1Starts()
    {
        EnterLevel1();
        Host.RunSeconds(5f);
        TestGame.AssertCleanLog();
    }
}
