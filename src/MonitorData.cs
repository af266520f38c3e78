/*
 * Holds one shared game-wide object that carries fixed tuning values, mutable session state,
 * scene-transition bookkeeping and a small event bus. Callers reach it through the lazily created
 * Instance. SetLoadScene records where to go next and where the player came from. Handlers are
 * registered per MonitorDataEventType in one of four dictionaries, chosen by delegate signature,
 * and each MonitorAction overload fires the matching list in registration order. A pointer handler
 * with empty bodies closes the file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Its constructor is private, so the only instance is the one handed out by Instance, and all
/// scene and handler state lives on that instance.
/// </summary>
public class MonitorData
{
    /// <summary>
    /// Starts as Main, so GetLoadingScene returns Main if nothing has called SetLoadScene yet.
    /// </summary>
    private SceneName LoadSceneName = SceneName.Main;
    private static MonitorData instance;
    public bool OnceTryGet = false;
    public List<ItemName> FinishUnlockItemList;
    /// <summary>
    /// Has no initializer, so GetLastScene returns the SceneName member with value zero until
    /// SetLoadScene runs.
    /// </summary>
    private SceneName LastScene; 
    public readonly bool Commingsoon = false;
    public bool IsNewDay;
    public Vector3 backAnimV3 = Vector3.one;
    public readonly int StarPrice = 1000;//二星卖1000金币
    public readonly int IsNotFightFail = 60;
    public readonly float TowerBaseScaleAtBuild = 2f;
    public readonly float TowerRangePercent = 0.5f;
    public readonly float SkillBDistance = 7f;
    public readonly float TrapColliderCheck = 0.55f;
    public readonly float SAMDragLimit = 100;//英雄偏移量限制

    /// <summary>
    /// These readonly values are set only here, so they cannot change for the life of the
    /// singleton.
    /// </summary>
    public readonly int PromotionStageOpenThreshold = 3;
    public readonly int PromotionStageOpenTotalThreshold = 10;
    public readonly int PromotionGiftCoinsCount = 2000;
    public readonly int PromotionGiftItem1Count = 4;
    public readonly int PromotionGiftItem2Count = 2;
    public readonly int PromotionGiftItem3Count = 1;
    public readonly int PromotionResurgenceTimer = 15;
    public readonly int PromotionStageTimeLimit = 30;
    public readonly int PromotionVideoIntervalMIn = 30;
    public readonly int PromotionVideoAwarad = 300;
    public readonly int PromotionUnlockOneStageCost = 1500;
    public readonly int FaceBookFollowAwarad = 500;

    public readonly int TreasureBoxGold = 300; // 宝箱金币

    public readonly int UpStarLimit = 2; // 升星限制为2
    /// <summary>
    /// Starts true and is public and writable; nothing in this class reads or changes it.
    /// </summary>
    public bool IsFirstMain = true;
    public readonly int SignInAwardMaxIndex = 7;
    /// <summary>
    /// SignInGot and SignInIndex both start at -1 and are only changed by outside code.
    /// </summary>
    public int SignInGot = -1;
    public int SignInIndex = -1;
    public readonly int Rentention1Day = 1;
    public readonly int Rentention3Day = 3;
    public readonly int Rentention7Day = 7;
    public readonly int Loginfor1Day = 1;
    public readonly int Loginfor3Day = 3;
    public readonly int Loginfor7Day = 7;
    public readonly int VideoPointCount1 = 10;
    public readonly int VideoPointCount2 = 30;
    public readonly int VideoPointCount3 = 50;

    public readonly int PromotionCoin1Value = 2000;
    public readonly int PromotionCoin2Value = 10000;
    public readonly int PromotionCoin3Value = 50000;
    public readonly int MaxLevelIndex = 22;
    public readonly int stagePayIndexFirst = 4;
    public readonly int stagePayIndex = 5;
    public readonly int KingLevel = 10;
    public readonly int endlessLevelIndex = 99;
    public readonly int HeroMaxLevel = 30;
    public readonly int EndlessMaxRound = 300;
    public readonly int loadingSpeed = 4;
    //总评难度区间和
    public readonly int TotalLevelGrade = 33;

    public readonly bool Commingsoon2 = true;
    public readonly int CommingsoonIndex = 14;
    public readonly int Map1LevelMax = 11;
    public readonly int Map2LevelMax = 22;
    public readonly int SceneGetEnergy = 10;
    public readonly float BuildOpercationDistance = 2f; // 在多少距离建塔。
    public readonly float ThrowOpercationDistance = 4.5f;
    public readonly float BuildOpercationTime = 0.5f;
    public readonly float UpOpercationTime = 3f;
    public readonly float SellOpercationTime = 3f;
    public readonly float ThrowOpercationTime = 0.5f;
    public readonly float TowerReadyTime = 0.75f;
    public readonly float UITipsDuration = 3;//UI多久消失
    public readonly float UIChangeDuration = 0.25f;//UI出现时间
    public readonly float UIRotateSpeed = 60;
    public readonly float RightLiuHai = 110;
    /// <summary>
    /// Unlike the readonly percentages below, these three multipliers are writable. They start at 1
    /// until other code sets them.
    /// </summary>
    public float easyHealthOnlineParam = 1f;
    public float normalHealthOnlineParam = 1f;
    public float challengeHealthOnlineParam = 1f;
    public readonly float easyModeEnmeyHealthPercent = 0.5f;
    public readonly float normalModeEnmeyHealthPercent = 0.9f;
    public readonly float easyModeGoldPercent = 0.5f;
    public readonly float displayEasyHealth = 0.5f;
    public readonly float displayEastArrmor = 0.1f;
    /// <summary>
    /// These four public fields have no initializers, so they hold their type defaults until
    /// outside code assigns them.
    /// </summary>
    public SceneName battleTargetLoadSceneName;
    public bool needDisplayBattle;
    public GameDifficulty difficulty;
    public GameModeType modeType;

    private MonitorData()
    {
    }

    /// <summary>
    /// Creates the instance on the first read and returns that same object on every later read.
    /// </summary>
    public static MonitorData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MonitorData();
            }
            return instance;
        }
    }
    /// <summary>
    /// Stores the destination and the origin scene. When form is SceneName.Null, the origin is
    /// taken from the active scene's name via Enum.Parse. Enum.Parse throws if that name matches no
    /// SceneName member. The throw comes after LoadSceneName has already been updated.
    /// </summary>
    public void SetLoadScene(SceneName targetScene, SceneName form = SceneName.Null)
    {
        LoadSceneName = targetScene;
        if (form != SceneName.Null)
        {
            LastScene = form;
        }
        else
        {
            var lastScene = (SceneName)Enum.Parse(typeof(SceneName), SceneManager.GetActiveScene().name);
            LastScene = lastScene;
        }
    }
    public void SetBackToWorldMap(SceneName formLevel)
    {
        // Passing SceneName.Null as formLevel still works: SetLoadScene then reads the origin from
        // the active scene.
        SetLoadScene(SceneName.WorldMap,formLevel);
    }
    public SceneName GetLastScene()
    {
        return LastScene;
    }
    public SceneName GetLoadingScene()
    {
        return LoadSceneName;
    }
    /// <summary>
    /// Each dictionary stays null until the first AddAction for its delegate type. Every key maps
    /// to a list kept in registration order, and no stored list is ever empty, because removals
    /// drop the key along with its last handler.
    /// </summary>
    private Dictionary<MonitorDataEventType, List<Action>> actionDict;
    private Dictionary<MonitorDataEventType, List<ActionBuild>> actionBuildDict;
    private Dictionary<MonitorDataEventType, List<ActionValue>> actionValueDict;
    private Dictionary<MonitorDataEventType, List<ActionKillEnemy>> actionEventDict;
    /// <summary>
    /// Lazily creates the dictionary, then starts or extends the list for this key. Duplicates are
    /// not checked, so a delegate added twice runs twice per event. It returns false only if an
    /// exception is caught.
    /// </summary>
    public bool AddAction(MonitorDataEventType name, Action action)
    {
        try
        {
            if (actionDict == null)
            {
                actionDict = new Dictionary<MonitorDataEventType, List<Action>>();
            }
            if (!actionDict.ContainsKey(name))
            {
                actionDict.Add(name, new List<Action>() { action });
            }
            else
            {
                actionDict[name].Add(action);
            }
            return true;
        }
        catch
        {
            return false;
        }
    }
    /// <summary>
    /// Same registration pattern as above, for handlers that take a build name.
    /// </summary>
    public bool AddAction(MonitorDataEventType name, ActionBuild action)
    {
        try
        {
            if (actionBuildDict == null)
            {
                actionBuildDict = new Dictionary<MonitorDataEventType, List<ActionBuild>>();
            }
            if (!actionBuildDict.ContainsKey(name))
            {
                actionBuildDict.Add(name, new List<ActionBuild>() { action });
            }
            else
            {
                actionBuildDict[name].Add(action);
            }
            return true;
        }
        catch
        {
            return false;
        }
    }
    /// <summary>
    /// Same registration pattern, for handlers that take an int value.
    /// </summary>
    public bool AddAction(MonitorDataEventType name, ActionValue action)
    {
        try
        {
            if (actionValueDict == null)
            {
                actionValueDict = new Dictionary<MonitorDataEventType, List<ActionValue>>();
            }
            if (!actionValueDict.ContainsKey(name))
            {
                actionValueDict.Add(name, new List<ActionValue>() { action });
            }
            else
            {
                actionValueDict[name].Add(action);
            }
            return true;
        }
        catch
        {
            return false;
        }
    }
   
    /// <summary>
    /// Same registration pattern, storing into the kill-enemy dictionary that MonitorAction(killer,
    /// beKiller, ...) reads.
    /// </summary>
    public bool AddAction(MonitorDataEventType eventType, ActionKillEnemy action, params object[] paramsList)
    {
        try
        {
            if (actionEventDict == null)
            {
                actionEventDict = new Dictionary<MonitorDataEventType, List<ActionKillEnemy>>();
            }
            if (!actionEventDict.ContainsKey(eventType))
            {
                actionEventDict.Add(eventType, new List<ActionKillEnemy>() { action });
            }
            else
            {
                actionEventDict[eventType].Add(action);
            }
            return true;
        }
        catch
        {
            return false;
        }
    }
    /// <summary>
    /// Drops every plain handler registered under this key at once.
    /// </summary>
    public void RemoveAction(MonitorDataEventType name)
    {
        if (actionDict != null && actionDict.ContainsKey(name))
        {
            actionDict.Remove(name);
        }
    }
    /// <summary>
    /// Removing the whole key when the list has one entry keeps the no-empty-list rule. That sole
    /// entry must be the one found by Contains. Otherwise List.Remove deletes only the first
    /// matching entry, so one copy of a handler added twice stays registered.
    /// </summary>
    public void RemoveAction(MonitorDataEventType name, Action action)
    {
        if (actionDict != null && actionDict.ContainsKey(name) && actionDict[name].Contains(action))
        {
            if (actionDict[name].Count == 1)
            {
                actionDict.Remove(name);
            }
            else
            {
                actionDict[name].Remove(action);
            }
        }
    }
    /// <summary>
    /// Same removal rule as the plain version, applied to build-name handlers.
    /// </summary>
    public void RemoveAction(MonitorDataEventType name, ActionBuild action)
    {
        if (actionBuildDict != null && actionBuildDict.ContainsKey(name) && actionBuildDict[name].Contains(action))
        {
            if (actionBuildDict[name].Count == 1)
            {
                actionBuildDict.Remove(name);
            }
            else
            {
                actionBuildDict[name].Remove(action);
            }
        }
    }
    /// <summary>
    /// Same removal rule, applied to int-value handlers.
    /// </summary>
    public void RemoveAction(MonitorDataEventType name, ActionValue action)
    {
        if (actionValueDict != null && actionValueDict.ContainsKey(name) && actionValueDict[name].Contains(action))
        {
            if (actionValueDict[name].Count == 1)
            {
                actionValueDict.Remove(name);
            }
            else
            {
                actionValueDict[name].Remove(action);
            }
        }
    }
    /// <summary>
    /// Same removal rule, applied to kill-enemy handlers.
    /// </summary>
    public void RemoveAction(MonitorDataEventType name, ActionKillEnemy action)
    {
        if (actionEventDict != null && actionEventDict.ContainsKey(name) && actionEventDict[name].Contains(action))
        {
            if (actionEventDict[name].Count == 1)
            {
                actionEventDict.Remove(name);
            }
            else
            {
                actionEventDict[name].Remove(action);
            }
        }
    }
    /// <summary>
    /// Kill-enemy counterpart of RemoveAction(name): clears every handler for the key.
    /// </summary>
    public void RemoveActionKillEnemy(MonitorDataEventType name)
    {
        if (actionEventDict != null && actionEventDict.ContainsKey(name))
        {
            actionEventDict.Remove(name);
        }
    }
    /// <summary>
    /// Empties the dictionaries but keeps them allocated. The MonitorAction null checks then pass,
    /// and the ContainsKey checks find nothing.
    /// </summary>
    public void RemoveAllAction()
    {
        if (actionDict != null)
            actionDict.Clear();
        if (actionBuildDict != null)
            actionBuildDict.Clear();
        if (actionValueDict != null)
            actionValueDict.Clear();
        if (actionEventDict != null)
            actionEventDict.Clear();
    }
    //运行事件调用
    private void RunAction(MonitorDataEventType name)
    {
        // Indexes the dictionary directly, which throws if the key is absent. The public
        // MonitorAction overloads check ContainsKey first. Count is re-read on each pass, so a
        // handler appended to this list during the run is also called in the same run.
        var actionlist = actionDict[name];

        for (int i =0; i < actionlist.Count;i++)
        {
            actionlist[i]();
        }
    }
    //运行事件调用
    private void RunAction(MonitorDataEventType name, string buildName)
    {
        // Same loop as above, passing buildName unchanged to each handler.
        var actionlist = actionBuildDict[name];
        for (int i = 0; i < actionlist.Count; i++)
        {
            actionlist[i](buildName);
        }
    }
    //运行事件调用
    private void RunAction(MonitorDataEventType name, int value)
    {
        // Same loop, passing value to each handler.
        var actionlist = actionValueDict[name];
        for (int i = 0; i < actionlist.Count; i++)
        {
            actionlist[i](value);
        }
    }
    //运行被杀心怪物死亡事件
    private void RunAction(MonitorDataEventType eventType, GameObject killer, GameObject beKiller, params object[] paramsList)
    {
        // Forwards the killer, the killed object and the params array unchanged to every handler,
        // in registration order.
        var actionList = actionEventDict[eventType];
        for (int i = 0; i < actionList.Count; i++)
        {
            actionList[i](killer, beKiller, paramsList);
        }
    }
    /// <summary>
    /// Does nothing if no plain handler was ever registered or none exists for eventType. Otherwise
    /// it runs them synchronously on the caller's thread.
    /// </summary>
    public void MonitorAction(MonitorDataEventType eventType)
    {
        if (actionDict == null)
        {
            return;
        }
        if (actionDict.ContainsKey(eventType) && actionDict[eventType] != null)
        {
            RunAction(eventType);
        }
    }
    /// <summary>
    /// Build-name variant: returns silently when nothing is registered for eventType.
    /// </summary>
    public void MonitorAction(MonitorDataEventType eventType, string buildName)
    {
        if (actionBuildDict == null)
        {
            return;
        }
        if (actionBuildDict.ContainsKey(eventType) && actionBuildDict[eventType] != null)
        {
            RunAction(eventType, buildName);
        }
    }
    /// <summary>
    /// Int-value variant: returns silently when nothing is registered for eventType.
    /// </summary>
    public void MonitorAction(MonitorDataEventType eventType, int value)
    {
        if (actionValueDict == null)
        {
            return;
        }
        if (actionValueDict.ContainsKey(eventType) && actionValueDict[eventType] != null)
        {
            RunAction(eventType, value);
        }
    }
    /// <summary>
    /// Always fires the KillEnemy event type rather than taking one. It returns false when no
    /// KillEnemy handler is registered, and true after all handlers have run.
    /// </summary>
    public bool MonitorAction(GameObject killer, GameObject beKiller, params object[] paramsList)
    {
        if (actionEventDict == null || !actionEventDict.ContainsKey(MonitorDataEventType.KillEnemy))
        {
            return false;
        }
        RunAction(MonitorDataEventType.KillEnemy, killer, beKiller, paramsList);
        return true;
    }

}
/// <summary>
/// Because it implements the down and click handler interfaces, Unity's event system delivers those
/// pointer events to this object instead of a parent handler, even though both bodies do nothing.
/// </summary>
public class NewGuideEventHandler : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerClickHandler
{
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
    }
}
