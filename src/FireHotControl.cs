/*
 * A one-shot fire trap: once started it plays a blowing sound, waits fireHotReady seconds, then
 * shows its burning effect and damages enemies around it once per second for the whole seconds of
 * fireDuration. After that it waits out any fractional remainder, leaves the build manager and
 * destroys itself. The level config sets both the duration and the damage, and broadcast attack
 * buffs rescale the damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireHotControl : TrapControl
{
    private LayerMask layer;

    public float fireHotReady = 0.3f;
    public float fireDuration = 15;
    private int damage = 100;

    public override void Start()
    {
        base.Start();

        // The mask limits the sphere cast in DestroySelf to colliders on the Enemy layer.
        layer = layer = LayerMask.GetMask("Enemy");

        StartCoroutine(DestroySelf());
    }


    protected override void SetBuildValue()
    {
        base.SetBuildValue();
        fireDuration = currLvConfig.effect1;
        damage = (int)currLvConfig.Attack1;
    }

    public override void SetAtkBuff(int instanceId, float percent)
    {
        if (atkBuffDict == null)
        {
            atkBuffDict = new Dictionary<int, float>();
        }

        if (!atkBuffDict.ContainsKey(instanceId))
        {
            atkBuffDict.Add(instanceId, percent);
        }
        else
        {
            atkBuffDict[instanceId] = percent;
        }

        atkBuffPercent = 0;
        foreach (var item in atkBuffDict.Values)
        {
            atkBuffPercent += item;
        }

        // Buffs add here rather than compound: buffs of 0.2 and 0.3 give Attack1 × 1.5, truncated
        // to int.
        damage = (int)(currLvConfig.Attack1 * (1f + atkBuffPercent));
    }

    IEnumerator DestroySelf()
    {
        AudioController.Instance.SoundPlay(AudioName.Build_Firehot_Blowing, transform);
        yield return Yielders.GetWaitForSeconds(fireHotReady);
        isInvisible = true;

        AudioController.Instance.SoundPlay(AudioName.Build_Firehot_Burning, transform);

        transform.Find("TrapEffect").gameObject.SetActive(true);
        transform.Find("Bomb").gameObject.SetActive(false);

        // A fractional duration is split: 15.5 gives 15 one-second damage ticks, then the 0.5
        // remainder is waited after the loop.
        int count = (int)fireDuration;
        while (count-- > 0)
        {
            RaycastHit[] enemys = Physics.SphereCastAll(transform.position, skillDistance, Vector3.up, skillDistance, layer);

            for (int i = 0; i < enemys.Length; i++)
            {
                if (enemys[i].transform == null)
                {
                    continue;
                }
                Combat combat = enemys[i].transform.GetComponent<Combat>();
                // Dead enemies and those flagged as not attackable are skipped for this tick but
                // can be hit on a later one.
                if (combat.IsDead() || !combat.CanBeAttacked)
                {
                    continue;
                }

                combat.TakeDamage(this.gameObject, damage, true);
            }

            yield return Yielders.GetWaitForSeconds(1f);
        }
        yield return Yielders.GetWaitForSeconds(fireDuration % 1f);

        BuildManager.Instance.TrapRemove(gameObject);
        Destroy(gameObject);
    }
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The burning sound is started in DestroySelf, so it is stopped here however the object
		// goes away.
		AudioController.Instance.SoundStop(AudioName.Build_Firehot_Burning,transform);
	}
}
