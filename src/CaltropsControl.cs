/*
 * Makes a trap that fastens onto the first eligible enemy that enters its trigger while it is
 * Running. It then poisons and, unless the enemy is unstoppable, slows that enemy for
 * skillDuration seconds. It repeats a hit sound every dotInterval seconds and then removes itself.
 * Damage and duration are set by SetBuildValue from the current level's configuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CaltropsControl : TrapControl
{
    public int dotInterval = 1;
    public int dotDamage = 70;
    public float slowlyLevel = 0.5f;
    /// <summary>
    /// The enemy this trap has attached to; while it is set, later trigger entries are refused.
    /// </summary>
    private GameObject currTarget;

    void OnTriggerEnter(Collider other)
    {

        if (State != BuildState.Running)
        {
            return;
        }
        Combat tc = other.GetComponent<Combat>();
        EnemyControl control = other.GetComponent<EnemyControl>();
        // All five checks must hold: Enemy tag, no target yet, enemy not ignoring traps,
        // attackable and alive.
        if (other.CompareTag("Enemy") && currTarget == null && !control.ignoreTrap && tc.CanBeAttacked && !tc.IsDead())
        {
            // Parenting to the enemy makes the trap move with it; x and z are zeroed locally so it
            // sits under the enemy, while its own height is kept.
            transform.parent = other.transform;
            transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
            // The first tick lands at once; over skillDuration seconds it ticks every dotInterval
            // seconds for dotDamage each.
            DotDebuffInfo dotInfo = new DotDebuffInfo(time: skillDuration, interval: dotInterval, damage: dotDamage, Name: "Caltrops", Caster: this.gameObject, FirstDamage: true, CanKill: true, AOE: false, isStack: false, count: 0, e: null);
            tc.AddDotDebuff(dotInfo);
            if (!control.unstoppable)
            {
                SlowlyDebuffInfo info = new SlowlyDebuffInfo(Time: skillDuration, Level: slowlyLevel, Name: "Caltrops", Caster: this.gameObject, Effect: null, needUpdate: false);
                tc.AddSlowlyDebuff(info);
            }
            StartCoroutine(Sound());
            currTarget = transform.parent.gameObject;
            // The collider is removed so no further enemy can trigger this trap; currTarget is a
            // second guard against that.
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                Destroy(col);
            }

            StartCoroutine(DestroySelf());
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Ends the hit sound that Sound keeps replaying.
        AudioController.Instance.SoundStop(AudioName.caltrops_hit, transform);
    }

    protected override void SetBuildValue()
    {
        base.SetBuildValue();
        // effect1 is read as the effect duration; Attack1 is truncated to int, so 70.9 becomes 70.
        skillDuration = currLvConfig.effect1;
        dotDamage = (int)currLvConfig.Attack1;
    }

    IEnumerator Sound()
    {
        // Replays the hit sound once per dotInterval while the object is active; it ends when the
        // object is destroyed.
        while (gameObject.activeInHierarchy)
        {
            AudioController.Instance.SoundPlay(AudioName.caltrops_hit, transform);
            yield return Yielders.GetWaitForSeconds(dotInterval);
        }
    }

    IEnumerator DestroySelf()
    {
        // Lasts exactly as long as the debuffs, then takes the trap off the BuildManager list
        // before destroying it.
        yield return Yielders.GetWaitForSeconds(skillDuration);
        BuildManager.Instance.TrapRemove(gameObject);
        Destroy(gameObject);
    }
}
