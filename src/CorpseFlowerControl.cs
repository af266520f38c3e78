/*
 * Runs a biting plant trap that eats an enemy in its trigger whose health is at most its attack,
 * or otherwise hits it for its full attack. After a bite it waits skillCoolDown seconds, showing
 * recovery on a bar, before it can bite again. The bite starts on trigger enter or stay, and the
 * attacked flag keeps bites from overlapping. Clicking a frozen plant shortens the freeze, and on
 * death it sinks into the ground before it is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CorpseFlowerControl : TrapControl
{
    /// <summary>
    /// True from the start of a bite until the cooldown ends; Eat ignores enemies while it is set.
    /// </summary>
    public bool attacked = false;       //是否攻击了
    public float deadTime = 2f;
    /// <summary>
    /// Seconds elapsed since the last bite, driving the recovery bar.
    /// </summary>
    private float recoverDelta;

    public override void Start()
    {
        base.Start();
    }

    protected override void SetBuildValue()
    {
        base.SetBuildValue();
        // effect1 is read as the cooldown between bites.
        skillCoolDown = currLvConfig.effect1;
    }

    public void OnTriggerEnter(Collider other)
    {
        Eat(other);
    }

    public void OnTriggerStay(Collider other)
    {
        // Handling stay as well as enter lets an enemy already inside the trigger be bitten as
        // soon as the cooldown ends.
        Eat(other);
    }

    private void Eat(Collider other)
    {
        if (State != BuildState.Running)
        {
            return;
        }

        if (!attacked && other.CompareTag("Enemy") && !other.GetComponent<EnemyControl>().ignoreTrap)
        {
            Combat tc = other.gameObject.GetComponent<Combat>();
            if (!tc.canBeAttack || combat.TargetIsDead(tc))
            {
                return;
            }
            // Vector3.Angle is 0 to 180, so time runs from 1 s (enemy straight ahead) down to 0.5
            // s (directly behind); at 90 degrees it is 270/360 = 0.75 s.
            float sweepAngle = Vector3.Angle(other.transform.position - transform.position, transform.forward);
            float time = (360f - sweepAngle) / 360f;    //角度转0.5到1 的时间值
            StartCoroutine(AttackState(tc, time));
        }
    }

    private IEnumerator AttackState(Combat tc, float time)
    {
        attacked = true;
        animator.SetBool("Attack", true);
        AudioController.Instance.SoundPlay(AudioName.chomper_bite, transform);
        transform.DOLookAt(tc.transform.position, time);
        // The hit lands 0.35 s into the bite, so the target is checked again because it may have
        // died or left.
        yield return Yielders.GetWaitForSeconds(0.35f);
        if (tc != null && !tc.IsDead() && tc.CanBeAttacked)
        {
            if (blood == null)
            {
                GetBlood();
            }
            // Health at or below AttackMax means the enemy is killed outright instead of damaged.
            // For example, with AttackMax 100, an enemy with 80 health dies and one with 150 takes
            // 100.
            if (tc.Health <= combat.AttackMax)
            {
                combat.TargetObject = null;
                attacked = true;
                tc.Die(gameObject);
                MonitorData.Instance.MonitorAction(MonitorDataEventType.MakeAHeartyMeal);
            }
            else
            {
                attacked = true;
                combat.TargetObject = tc.gameObject;
                combat.SendDamage(combat.AttackMax, true, true);
            }
            recoverDelta = 0f;
            blood.SetPercent(0, 1);
            // The bar fills as recoverDelta / skillCoolDown. The attack animation is turned off
            // one second before the cooldown ends; with skillCoolDown 5 that is at 4 s, and the
            // plant is ready again at 5 s. A cooldown of 1 s or less ends this first loop after
            // one frame.
            while (true)
            {
                yield return null;
                recoverDelta += Time.deltaTime;
                blood.SetPercent(recoverDelta / skillCoolDown, 1);
                if (recoverDelta >= skillCoolDown - 1f)
                {
                    animator.SetBool("Attack", false);
                    break;
                }
            }

            while (true)
            {
                yield return null;
                recoverDelta += Time.deltaTime;
                blood.SetPercent(recoverDelta / skillCoolDown, 1);
                if (recoverDelta >= skillCoolDown)
                {
                    blood.SetPercent(1, 1);
                    break;
                }
            }
            attacked = false;
        }
        else
        {
            attacked = false;
            animator.SetBool("Attack", false);
        }

    }

    /// <summary>
    /// 部署时点击
    /// </summary>
    public override void OnClick()
    {
        if (State == BuildState.Freeze)
        {
            // Each click takes 2 s off the freeze; once it reaches zero, the IceStorm effect child
            // is removed and the plant runs again.
            freezeDuration -= 2f;
            if (freezeDuration <= 0)
            {
                Transform iceStorm = transform.Find("IceStorm");
                if (iceStorm != null)
                {
                    Destroy(iceStorm.gameObject);
                }
                RunningState();
            }
        }
    }

    public override void OnIceStorm(params object[] paramList)
    {
        base.OnIceStorm(paramList);
    }

    public override void DeadCb(GameObject sender, GameObject attacker)
    {
        // Taken off the BuildManager list at once, so it stops counting as a trap while the death
        // animation plays.
        BuildManager.Instance.TrapRemove(gameObject);
        DeadState();
        StartCoroutine(DeleteSelf());
        PlayDeadSound();
    }

    protected override void DeadState()
    {
        base.DeadState();
        animator.SetTrigger("Dead");
    }

    /// <summary>
    /// 删除
    /// </summary>
    private IEnumerator DeleteSelf()
    {
        // These steps run only when deadTime is positive. The collider and rigidbody are removed
        // first so the dying plant triggers nothing. It then waits half of deadTime, sinks 1 unit
        // over the other half and is destroyed; with deadTime 2 that is a 1 s pause and a 1 s
        // sink.
        if (deadTime > 0f)
        {
            Destroy(GetComponent<SphereCollider>());
            Rigidbody rigbody = GetComponent<Rigidbody>();
            if (rigbody != null)
            {
                Destroy(rigbody);
            }
            yield return Yielders.GetWaitForSeconds(deadTime / 2f);
            transform.DOMoveY(transform.position.y - 1f, deadTime / 2f);
            yield return Yielders.GetWaitForSeconds(deadTime / 2f);
            Destroy(gameObject);
        }
    }

}
