using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EngineTests
{
    // WorldMap.InitBattleWindow: the clone's Awake (before Init) and Init work on the clone's own children.
    [Fact]
    public void BattleWindowCloneUsesItsOwnChildren()
    {
        Host.Reset();
        GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/WorldMap/Battle");
        Battle battle = Object.Instantiate(prefab).GetComponent<Battle>();
        battle.Init();
        Assert.Equal(0.82f, battle.transform.Find("Window").localScale.x, 3);
        Assert.Equal(1f, prefab.transform.Find("Window").localScale.x);
        Assert.Equal(LTLocalization.GetText("Mission_ChallengeUnlock"), battle.transform.Find("Window/UnusedTips/Text").GetComponent<Text>().text);
    }

    // At 2x game speed a blast's waits (0.1 s, then the rest of its 1 s) count game time from its Start.
    [Fact]
    public void BlastWaitsInGameTimeFromItsStart()
    {
        Host.Reset();
        TimeScaler.Instance.SetTimeScale(0, 2);
        var go = new GameObject("Blast");
        var blast = go.AddComponent<Blast>();
        blast.theC = go.AddComponent<SphereCollider>();
        Host.RunFrames(3);   // a frame is 1/30 s of game time; Start ran in the first
        Assert.True(blast.theC.enabled);
        Host.RunFrames(1);
        Assert.False(blast.theC.enabled);
        Host.RunFrames(26);
        Assert.True(blast != null);
        Host.RunFrames(1);
        Assert.True(blast == null);
    }

    // Back on the title screen, Main finds the SDKInterface kept from the first visit: the licence is checked once.
    [Fact]
    public void TitleReloadKeepsTheSdkInterface()
    {
        Host.Reset();
        Host.LoadScene("Main");
        Host.RunFrames(1);
        Host.LoadScene("Main");
        Host.RunFrames(1);
        Assert.Single(Host.AndroidCalls, "GetSignature");
    }
}
