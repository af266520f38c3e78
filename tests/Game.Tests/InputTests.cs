using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InputTests
{
    // PlayerControl.GetTowerSeletionUI: the sell button's onClick marks it selected, and InputManager's
    // UI release path then runs the handler registered for it.
    [Fact]
    public void UiTapReachesButtonAndInputManager()
    {
        Host.Reset();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
        canvas.position = new Vector3(960, 540, 0);
        new GameObject("UICamera").AddComponent<Camera>().transform.SetParent(canvas);
        var seletion = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Game/TowerSeletion"), canvas, false).GetComponent<TowerSeletion>();
        seletion.Init(canvas);
        int sold = 0;
        InputManager.Instance.AddUINormalAction(InputType.Fire1Up, seletion.SaleBtn.gameObject, e => sold++);
        Host.TapUI("Canvas/TowerSeletion(Clone)/SaleBtn");
        Assert.Equal(1, sold);
    }

    // A blast set off on an enemy hits it once, though the enemy stays inside it.
    [Fact]
    public void TriggerEnterFiresOnce()
    {
        Host.Reset();
        Host.LoadScene("Tests/BlastOnEnemy");
        Host.RunFrames(10);
        Assert.Equal(800f, GameObject.Find("Enemy").GetComponent<Combat>().Health);
    }

    // A tap on a stage node of the map reaches its collider on layer Area (WorldMap's raycast);
    // for a new player stage 2 is locked until stage 1 is cleared, so ClickStage shows that tip.
    // The title runs first, as in the program, for the SDK object it keeps across scenes.
    [Fact]
    public void WorldTapReachesStageUnderIt()
    {
        Host.Reset();
        TestGame.NewPlayer();
        Host.LoadScene("Main");
        Host.RunSeconds(1f);
        Host.LoadScene("WorldMap");
        Host.RunSeconds(1f);
        Host.TapWorld(GameObject.Find("Canvas/ChildTransform/ScrollRect/WroldMap/Parent/Level2/Area").transform.position);
        Assert.Equal(string.Format(LTLocalization.GetText("WolrdMap_StageLockTips"), 1), GameObject.Find("Canvas/FrontCanvas/Tips/Text").GetComponent<Text>().text);
        TestGame.AssertCleanLog();
    }
}
