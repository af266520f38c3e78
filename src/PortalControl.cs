/*
 * A timed portal trap that sends attackable enemies who enter it back to the first point of their
 * path. Start builds a cooldown bar and a countdown over skillDuration, which base.Start has
 * already set from config effect1. Each teleport runs in its own Wait coroutine: the enemy is put
 * into its portal state and an effect is attached to it, the enemy is moved, and its agent is
 * resumed. When the countdown ends the state becomes Pause, so no new enemies are taken, and then
 * the bar and the object are destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class PortalControl : TrapControl
{
    private GameObject effect;
    public override void Start()
    {
        base.Start();
        SetCoolDownBlood();
        StartCoroutine(DestroySelf());
        effect = transform.Find("TrapEffect").gameObject;
    }

    void OnTriggerEnter(Collider other)
    {
        if (State != BuildState.Running)
        {
            return;
        }

        if (other.CompareTag("Enemy"))
        {
            if (other == null)
            {
                return;
            }

            Combat e = other.GetComponent<Combat>();
            EnemyControl ec = other.GetComponent<EnemyControl>();
            if (!e.canBeAttack || ec.ignoreTrap || ec.unstoppable)
            {
                return;
            }
            effect.SetActive(true);
            NavMeshAgent nav = other.GetComponent<NavMeshAgent>();
            // The target is captured at entry as the start of the enemy's own route.
            Vector3 pos = ec.path[0];
            StartCoroutine(Wait(1f, nav, ec, pos, other));
            AudioController.Instance.SoundPlay(AudioName.Build_superspring_transfer, transform);
        }
    }

    protected override void SetBuildValue()
    {
        base.SetBuildValue();
        skillDuration = currLvConfig.effect1;
    }

    private void SetCoolDownBlood()
    {
        Transform bloodParent = GameObject.Find("Canvas/ChildTransform/BuildBooldParent").transform;
        GameObject prefab = levelManager.GetPrefabInDict("Prefabs/UI/Other/BuildBlood2");

        // Unlike the base GetBlood, this always uses the BuildBlood2 prefab and is created at
        // Start, so the countdown can draw on it from its first step.
        GameObject go = Instantiate<GameObject>(prefab, bloodParent);
        go.transform.localScale = Vector3.one;
        blood = go.GetComponent<UIInfoPanel>();
        blood.offset = Offest;
        Transform bloodPosition = transform.Find("HpBarPosition");

        blood.SetTarget(bloodPosition.transform, false);
    }

    IEnumerator Wait(float time, NavMeshAgent tn, EnemyControl ec, Vector3 position, Collider other)
    {
        ec.OnPortal(false, true);
        GameObject singlePrefab = levelManager.GetPrefabInDict("Prefabs/Effect/PortalEffect");
        GameObject singleEffect = Instantiate<GameObject>(singlePrefab, other.transform, false);
        // With time 1 the enemy is moved after 0.5 seconds, and its agent resumes 1 second after
        // that, 1.5 seconds in all.
        yield return Yielders.GetWaitForSeconds(time / 2f);
        if (other != null)
        {
            other.transform.position = position;
        }

        yield return Yielders.GetWaitForSeconds(time);
        if (ec != null)
        {
            ec.ResumeAgent();
        }
    }

    IEnumerator DestroySelf()
    {
        float duration = skillDuration;

        while (duration > 0)
        {
            yield return Yielders.GetWaitForSeconds(0.05f);
            // The bar falls by 0.05 / skillDuration per step: with skillDuration 10 that is 0.005,
            // over about 200 steps.
            duration -= 0.05f;
            blood.SetPercent(duration / skillDuration, 0);
        }
        // Pause makes OnTriggerEnter return early during the 1.65-second teardown that follows.
        State = BuildState.Pause;
        Transform IdleEffect = this.transform.Find("ldleEffectct");
        if (IdleEffect != null)
        {
            IdleEffect.gameObject.SetActive(false);
        }

        yield return Yielders.GetWaitForSeconds(0.65f);
        if (blood != null)
        {
            Destroy(blood.gameObject);
        }
        yield return Yielders.GetWaitForSeconds(1f);
        Destroy(this.gameObject);
    }
}
