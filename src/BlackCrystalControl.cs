/*
 * Controls a stationary crystal enemy that is either destroyed by the player or, after a timer,
 * ignites into a black area and removes itself. Init must run before use: it wires the Combat
 * callbacks, registers the crystal with the level's enemy list, sets health and starts the ignite
 * timer. Both the timer path and a kill lead to DeadCb, which reports the point index to the
 * owner's callbacks and then sinks or destroys the crystal. Ignited decides whether the break
 * animation and the explode effect play. A boss-killed message tears the crystal down at once.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BlackCrystalControl : EnemyControl
{
    private Vector3 modeCenter;

    /// <summary>
    /// Owner-supplied factory that returns the black area object to place at the crystal.
    /// </summary>
    private ActionGo createAreaAc;

    private ActionGoInt setPointAc;

    private ActionGoInt clearAc;

    private int pointIndex;

    /// <summary>
    /// Stays null if the crystal dies before igniting, so setPointAc then receives null.
    /// </summary>
    private GameObject blackArea;

    private Coroutine cor;

    private bool Ignited;

    public override void Start()
    {
        levelManager.GetFightTarget(out FightTarget, out FightTargetCombat);
        ReceiveMsg();
    }

    private void OnEnable()
    {
        EnterAnimation();
    }

    public override void Update()
    {

    }

    /// <summary>
    /// IgniteTime is in seconds. The crystal is added to levelManager.Enemies only when it is
    /// missing, so a repeated Init adds no duplicate entry.
    /// </summary>
    public void Init(int hp,int IgniteTime, int pointIndex, ActionGo createAreaAc, ActionGoInt setPointAc, ActionGoInt clearAc)
    {
        combat = GetComponent<Combat>();
        combat.AddDeadCallBack(DeadCb);
        combat.AddModePositionCallBack(GetModePosition);
        modeCenter = new Vector3(0, 1, 0);
        animator = GetComponent<Animator>();
        GameObject levelShell = GameObject.FindWithTag("LevelManager");
        levelManager = levelShell.GetComponent<LevelManager>();
        IsFightLevel = levelManager.IsFightLevel;
        ReceiveMsg();
        if (!levelManager.Enemies.Contains(gameObject))
        {
            levelManager.Enemies.Add(gameObject);
        }
        this.createAreaAc = createAreaAc;
        this.setPointAc = setPointAc;
        this.pointIndex = pointIndex;
        this.clearAc = clearAc;

        combat.SetHealth(hp, hp);

        cor = StartCoroutine(Ignite(IgniteTime));

        SetEnemyBlood(null, null, 0);
    }

    /// <summary>
    /// After time seconds, places the area at the crystal, tags it with this point index, then
    /// kills the crystal through DeadCb. Ignited is set before DeadCb so that DeadState skips the
    /// break animation and DeleteSelf skips the explode effect.
    /// </summary>
    IEnumerator Ignite(int time)
    {
        yield return Yielders.GetWaitForSeconds(time);
        if(createAreaAc!=null)
        {
            blackArea=createAreaAc();
        }
        if (blackArea != null)
        {
            blackArea.transform.position = transform.position;
            BlackArea area = blackArea.GetComponent<BlackArea>();
            area.SetPointIndex(pointIndex);
        }
        Ignited = true;
        AudioController.Instance.SoundPlay(AudioName.Enemy_King_BlackCrystal_Ignite, transform, false, true, 1f, false, 1f);
        DeadCb(null, null);
    }

    public override Vector3 GetModePosition()
    {
        return modeCenter+transform.position;
    }

    public override float GetModeRange()
    {
        // Uses the x scale as the crystal's range.
        return transform.localScale.x;
    }

    /// <summary>
    /// The crystal never moves, so this and the other agent and movement overrides do nothing.
    /// </summary>
    public override void StopAgent(bool enable = true, bool resetPointIndex = false)
    {
        return;
    }

    public override void OnPortal(bool enable = true, bool resetPointIndex = false)
    {
        return;
    }

    public override void ResumeAgent()
    {
        return;
    }

    public override void SetMoveSpeed(float level)
    {
        return;
    }

    protected void EnterAnimation()
    {
        // Lowers the crystal to y = 0 over half of deadTime each time it is enabled.
        transform.DOMoveY(0,deadTime/2);
    }

    /// <summary>
    /// Stops every running coroutine before starting DeleteSelf, including a pending Ignite, so a
    /// crystal killed early never ignites.
    /// </summary>
    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        if(clearAc!=null)
        {
            clearAc(gameObject, pointIndex);
        }
        if (setPointAc != null)
        {
            setPointAc(blackArea, pointIndex);
        }
        DeadState();
        if (blood != null)
        {
            blood.DestoryBoold(deadTime);
        }
        StopAllCoroutines();
        StartCoroutine(DeleteSelf());
        PlayDeadSound();
        QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyDead, gameObject);
    }

    protected override void DeadState()
    {
        State = CharacterState.Dead;
        if (!Ignited)
        {
            animator.SetTrigger("Breake");
            AudioController.Instance.SoundPlay(AudioName.Enemy_King_BlackCrystal_Break, transform, false, true, 1f, false, 1f);
        }
        if (OtherEffectParent != null)
        {
            Destroy(OtherEffectParent.gameObject);
        }
    }

    public override IEnumerator DeleteSelf()
    {
        GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        GetComponent<Collider>().enabled = false;
        // A zero deadTime, as set by OnBossBeKill, destroys the crystal at once with no sinking.
        if (deadTime == 0)
        {
            Destroy(gameObject);
        }
        else if (!Ignited)
        {
            var explodePrefab = levelManager.GetPrefabInDict("Effects/Common/effect_king_skill2_explode");
            yield return null;
            var excueEf = Instantiate(explodePrefab, transform, false);
            // Sinks by deadTime units over deadTime seconds, then destroys the crystal. With
            // deadTime 2, it moves from y 0 to y -2 in 2 seconds.
            var finalY = transform.position.y - deadTime;
            transform.DOMoveY(finalY, deadTime).SetEase(deadCurve);
            yield return Yielders.GetWaitForSeconds(deadTime);
            Destroy(gameObject);
        }
        else
        {
            var finalY = transform.position.y - deadTime;
            transform.DOMoveY(finalY, deadTime).SetEase(deadCurve);
            yield return Yielders.GetWaitForSeconds(deadTime);
            Destroy(gameObject);
        }
    }

    protected override void ReceiveMsg()
    {
        base.ReceiveMsg();
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BossBeKill, new QMsgDispatcher.VoidDelegate.WithParams(OnBossBeKill));
    }

    /// <summary>
    /// Zeroing deadTime makes DeleteSelf destroy the crystal immediately. Clearing Ignited makes
    /// DeadState play the break animation and sound even after ignition.
    /// </summary>
    private void OnBossBeKill(object[] paramList)
    {
        if(cor!=null)
        {
            StopCoroutine(cor);
            cor = null;
        }
        deadTime = 0;
        Ignited = false;
        DeadCb(null, null);
    }

    protected override void UnReceiveMsg()
    {
        base.UnReceiveMsg();
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BossBeKill);
    }

}
