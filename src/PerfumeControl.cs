/*
 * A one-shot perfume trap. The first enemy to enter that doesn't ignore traps swaps the bottle for
 * the fog effect, makes the trap invisible and starts a timed self-destruct. From then on, each
 * attackable enemy staying in the trigger receives a dazed debuff of duration seconds, until the
 * trap removes itself 1.6 seconds plus fogDuration later.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class PerfumeControl : TrapControl
{
	public bool skilled;
    public float fogDuration = 5f;
    public float duration = 1.5f;

    protected override void SetBuildValue()
    {
        base.SetBuildValue();
        duration = currLvConfig.effect1;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!skilled && other.CompareTag("Enemy") && !other.GetComponent<EnemyControl>().ignoreTrap)
        {
            transform.Find("TrapEffect").gameObject.SetActive(true);
            transform.Find("Perfume").gameObject.SetActive(false);
            isInvisible = true;
            StartCoroutine(DestroySelf());
            // skilled keeps later entries from restarting the coroutine and lets OnTriggerStay
            // start applying the debuff.
            skilled = true;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (skilled && other.CompareTag("Enemy"))
        {
            Combat combat = other.GetComponent<Combat>();
            EnemyControl ec = other.GetComponent<EnemyControl>();
            if (!combat.canBeAttack||ec.ignoreTrap||ec.unstoppable)
            {
                return;
            }
            // This runs on every stay callback, so an enemy that remains in the fog has the debuff
            // added again each time.
            combat.AddDazedDebuff(new DazedDebuffInfo(duration, "Perfume", gameObject));
        }
    }

    IEnumerator DestroySelf()
    {
        //播放喷爆炸声
        AudioController.Instance.SoundPlay(AudioName.Build_Perfume_Boom, transform);
        yield return Yielders.GetWaitForSeconds(1.6f);
        //播放毒雾喷射声
        AudioController.Instance.SoundPlay(AudioName.Build_Perfume_Gas, transform);
        yield return Yielders.GetWaitForSeconds(fogDuration);
        BuildManager.Instance.TrapRemove(gameObject);
        AudioController.Instance.SoundStop(AudioName.Build_Perfume_Gas, transform);
        Destroy(gameObject);
    }
}
