/*
 * A teddy bomb trap. The first enemy to enter while Running that doesn't ignore traps starts a
 * countdown. Two seconds later the trap damages every attackable enemy around the Ted/Bone001 bone
 * by combat.AttackMax, hides the bear and shows the blast effect, then destroys itself after
 * skillDuration. AttackMax is set from config Attack1, and the base class's attack-buff broadcasts
 * overwrite it as well.
 */
using System.Collections;
using UnityEngine;

public class TeddyControl : TrapControl
{
    private GameObject effect0;
    private GameObject effect;
    private GameObject xiong;
    private Transform bone;
    private bool skilled;

    private LayerMask layer;

    public override void Start()
    {
        base.Start();
        effect0 = transform.Find("Ted/Bone001/Bone002/GlowEffect").gameObject;

        effect = transform.Find("TrapEffect").gameObject;
        xiong = transform.Find("Ted").gameObject;
        bone = transform.Find("Ted/Bone001");

        layer = layer = LayerMask.GetMask("Enemy");
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (State != BuildState.Running)
        {
            return;
        }

        if (skilled)
        {
            return;
        }

        if (other.CompareTag("Enemy") && !other.GetComponent<EnemyControl>().ignoreTrap)
        {
            // skilled ensures only one countdown runs, however many enemies enter afterwards.
            skilled = true;
            StartCoroutine(DestroySelf());
        }
    }

    protected override void SetBuildValue()
    {
        base.SetBuildValue();
		combat.AttackMax = (int)currLvConfig.Attack1;
    }

    void Bomb()
    {
        // The sphere of radius skillDistance, swept upward by skillDistance, covers enemies near
        // the bone and up to that far above it, on the Enemy layer only.
        RaycastHit[] enemys = Physics.SphereCastAll(bone.position, skillDistance, Vector3.up, skillDistance, layer);

        for (int i = 0; i < enemys.Length; i++)
        {
            if (enemys[i].transform == null)
            {
                continue;
            }
            Combat combat = enemys[i].transform.GetComponent<Combat>();
            if (combat.IsDead() || !combat.CanBeAttacked)
            {
                continue;
            }

            combat.TakeDamage(this.gameObject, this.combat.AttackMax, true);
        }
    }


    IEnumerator DestroySelf()
    {

        animator.SetTrigger("Run");
        effect0.SetActive(true);
        // 0.5 + 1.5 seconds from trigger to blast.
        yield return Yielders.GetWaitForSeconds(0.5f);
        AudioController.Instance.SoundPlay(AudioName.Build_Teddy_TimeCount, transform);
        yield return Yielders.GetWaitForSeconds(1.5f);
		AudioController.Instance.SoundPlay(AudioName.Build_Teddy_Boom, transform);
		Bomb();
        // From this point the trap is invisible and only its effect remains, until it is destroyed
        // skillDuration later.
        isInvisible = true;
        effect.SetActive(true);
        xiong.SetActive(false);
        effect0.SetActive(false);
        yield return Yielders.GetWaitForSeconds(skillDuration);
        Destroy(gameObject);
    }
}
