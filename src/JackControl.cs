/*
 * A jack-in-the-box trap that reacts to an enemy entering or staying in its trigger while Running
 * and not recharging. It makes that enemy, and every other active enemy within skillDistance, run
 * away for skillDuration at slowlyLevel, then recharges over skillCoolDown seconds and shows
 * progress on its bar. While recharging it can be attacked. When its Combat dies it leaves the
 * build manager, shows a death effect and is destroyed after deadTime. A freeze records the
 * attackable flag so that a click thaw can restore it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JackControl : TrapControl
{
    public bool attacked;

    public float slowlyLevel = 3f;
    public float deadTime = 2f;

    private float recoverDelta;

    private bool oriCanbeAttack;
    private GameObject DeadEffect;

    public override void Start()
    {
        base.Start();
        // The death effect is created up front, placed on the trap with LocalReset and hidden
        // until DeadState shows it.
        DeadEffect = Instantiate(levelManager.GetPrefabInDict("Effects/Common/ta/effect_jack_die"));
        ScriptHelper.LocalReset(DeadEffect.transform, transform);
        DeadEffect.SetActive(false);
    }

    protected override void SetBuildValue()
    {
        base.SetBuildValue();
        // effect1 from the level config becomes the run-away time passed to each enemy.
        skillDuration = currLvConfig.effect1;
    }

    public override void DeadCb(GameObject sender, GameObject attacker)
    {
        BuildManager.Instance.TrapRemove(gameObject);
        AudioController.Instance.SoundPlay(AudioName.Build_Jack_Bomb, transform);
        DeadState();
        StartCoroutine(DeleteSelf());
        PlayDeadSound();
    }

    protected override void DeadState()
    {
        base.DeadState();
        DeadEffect.SetActive(true);
    }

    IEnumerator DeleteSelf()
    {
        // With deadTime above zero the collider, rigidbody and Joker child go first, so the body
        // stops interacting while the death effect plays; otherwise the object is destroyed at
        // once.
        if (deadTime > 0)
        {
            Destroy(GetComponent<SphereCollider>());
            Rigidbody rigbody = GetComponent<Rigidbody>();
            if (rigbody != null)
            {
                Destroy(rigbody);
            }
            Transform jocker = transform.Find("Joker");
            if (jocker != null)
            {
                Destroy(jocker.gameObject);
            }
            yield return Yielders.GetWaitForSeconds(deadTime);
            Destroy(gameObject);

        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    void OnTriggerEnter(Collider other)
    {
        SuperJack(other);
    }

    void OnTriggerStay(Collider other)
    {
        // Stay also fires, so an enemy already inside when the recharge ends sets the jack off
        // again without leaving and re-entering.
        SuperJack(other);
    }

    void SuperJack(Collider other)
    {
        if (State != BuildState.Running)
        {
            return;
        }

        if (other.CompareTag("Enemy") &&
            !attacked && !other.GetComponent<EnemyControl>().ignoreTrap)
        {
            if (blood == null)
            {
                // The bar is created on the first trigger, because AttackReady draws the recharge
                // progress on it.
                GetBlood();
            }
            animator.SetBool("Run", true);

            AudioController.Instance.SoundPlay(AudioName.Build_Jack_Pop, transform);

            List<GameObject> enemyList = new List<GameObject>();

            for (int i = 0; i < levelManager.Enemies.Count; i++)
            {
                if (!levelManager.Enemies[i].activeInHierarchy)
                {
                    continue;
                }
                // The enemy that triggered is added by instance ID even if its position is beyond
                // skillDistance from the trap.
                if (levelManager.Enemies[i].GetInstanceID() == other.gameObject.GetInstanceID())
                {
                    enemyList.Add(levelManager.Enemies[i]);
                }
                else
                {
                    float dist = Vector3.Distance(transform.position, levelManager.Enemies[i].transform.position);
                    if (dist < skillDistance)
                    {
                        enemyList.Add(levelManager.Enemies[i]);
                    }
                }
            }

            for (int i = 0; i < enemyList.Count; i++)
            {
                Combat e = enemyList[i].GetComponent<Combat>();
                EnemyControl ec = enemyList[i].GetComponent<EnemyControl>();

                // Enemies that ignore traps, are unstoppable, can't be attacked, are bosses or
                // carry one of the named debuffs are left out.
                if (ec == null || ec.ignoreTrap || ec.unstoppable || !e.canBeAttack || ec.isBoss ||
                    e.HaveSomeDebuff("jack", "InvincibleDebuffInfo"))
                {
                    continue;
                }

                ec.RunAwayState(skillDuration, slowlyLevel, "Jack", gameObject);
            }

            StartCoroutine(AttackReady());
        }
    }

    IEnumerator AttackReady()
    {
        // attacked blocks SuperJack until this coroutine clears it at the end of the recharge.
        attacked = true;
        combat.CanBeAttacked = true;
        recoverDelta = 0;
        blood.SetPercent(0, 1);
        while (true)
        {
            yield return null;
            recoverDelta += Time.deltaTime;
            // With skillCoolDown 10 and recoverDelta 2.5, the bar shows 0.25.
            blood.SetPercent(recoverDelta / skillCoolDown, 1);
            if (recoverDelta >= skillCoolDown)
            {
                blood.SetPercent(1, 1);
                break;
            }
        }
        attacked = false;
        combat.CanBeAttacked = false;
        oriCanbeAttack = false;
    }

    public override void OnClick()
    {
        if (State == BuildState.Freeze)
        {
            // Each click takes two seconds off the freeze; at zero the ice is removed and the
            // attackable flag saved in OnIceStorm is restored.
            freezeDuration -= 2;
            if (freezeDuration <= 0)
            {
                Transform iceStorm = transform.Find("IceStorm");
                if (iceStorm != null)
                {
                    Destroy(iceStorm.gameObject);
                }
                RunningState();
                combat.CanBeAttacked = oriCanbeAttack;
            }
        }
    }

    public override void OnIceStorm(object[] paramList)
    {
        base.OnIceStorm(paramList);
        // The current flag is saved before the freeze so that the OnClick thaw can put it back.
        oriCanbeAttack = combat.CanBeAttacked;
        combat.canBeAttack = true;
    }

    public void OnAnimFinish()
    {
        // Resets the Run flag set in SuperJack.
        animator.SetBool("Run", false);
    }
}
