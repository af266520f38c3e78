/*
 * A falling-rock trap triggered through Play: it starts the CaronteFX animation, plays a sound
 * picked by object name and runs Damage. Damage hits enemies around the rock at fixed intervals
 * for DamageDuration, then spawns trapPrefab at the stone, moves the stone and model under the new
 * trap and destroys this object.
 */
using CaronteFX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Megalith : InteractionObj
{
    public GameObject trapPrefab;
    private Transform stone;
    private Transform model;

    public float damage = 300;
    public float range = 3;
    public float DamageInvalter = 0.5f;
    public float DamageDuration = 1f;

    protected override void Start()
    {
        // Fixed child index paths; they depend on the exact order of the prefab's hierarchy.
        stone = transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0);
        model = transform.GetChild(0).GetChild(0).GetChild(1);
    }

    protected override void Update()
    {

    }

    public override void Play()
    {
        CRAnimation anim = transform.GetComponentInChildren<CRAnimation>();
        anim.animate = true;
        if (this.gameObject.name == "MegalithA")
        {
            AudioController.Instance.SoundPlay(AudioName.Level8_Megalith_RockA, this.transform);
        }
        else if (this.gameObject.name == "MegalithB")
        {
            AudioController.Instance.SoundPlay(AudioName.Level8_Megalith_RockB, this.transform);
        }
        StartCoroutine(Damage(anim));
    }

    IEnumerator Damage(CRAnimation anim)
    {
        LayerMask layer = LayerMask.GetMask("Enemy");
        float elapsed = 0;
        while (elapsed < DamageDuration)
        {
            // A sphere of radius range swept range units upward, covering a capsule above the rock
            // on the Enemy layer.
            RaycastHit[] result = Physics.SphereCastAll(transform.position, range, Vector3.up, range, layer);
            if (result.Length != 0)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    Combat ec = result[i].transform.GetComponent<Combat>();
                    if (ec.IsDead() || ec.CanBeAttacked == false)
                        continue;
                    ec.TakeDamage(this.gameObject, damage, true, false, false, false);
                }
                AudioController.Instance.SoundPlay(AudioName.Level8_Megalith_Hit, this.transform);
            }
            // Time advances by DamageInvalter per pass, so defaults of 1 s and 0.5 s give two
            // damage passes, up to 600 per enemy.
            elapsed += DamageInvalter;
            yield return Yielders.GetWaitForSeconds(DamageInvalter);
        }
        //ENDPOINT_2生成陷阱
        yield return Yielders.GetWaitForSeconds(DamageInvalter);
        GameObject trap = Instantiate(trapPrefab, stone.position, Quaternion.identity);
        yield return Yielders.GetWaitForSeconds(DamageInvalter);
        stone.GetChild(0).gameObject.SetActive(false);
        // Reparenting under the trap keeps the stone and model alive when this GameObject is
        // destroyed next.
        stone.SetParent(trap.transform);
        model.SetParent(trap.transform);
        Destroy(gameObject);
    }

    private void DeadCb(GameObject sender, GameObject attacker)
    {
        Destroy(gameObject);
    }
}
