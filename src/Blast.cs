/*
 * Deals a one-off area hit. For the first 0.1 seconds, its trigger collider gives maxDamage to
 * each entering object tagged Enemy and spawns a hit effect on it. Then the collider is switched
 * off, and the object destroys itself once duration has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Blast : MonoBehaviour
{
    public Collider theC;
    public GameObject prefab;
    public float maxDamage = 200;
    public float duration = 1;

    private void Start()
    {
        StartCoroutine(DestroySelf());    
    }

    
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            Combat target = other.GetComponent<Combat>();
            target.TakeDamage(gameObject, maxDamage, true, false, true, false);
            SetHitEffect(other.transform,target);
        }
    }

    private IEnumerator DestroySelf()
    {
        yield return Yielders.GetWaitForSeconds(0.1f);
        theC.enabled = false;
        yield return Yielders.GetWaitForSeconds(duration-0.1f);
        Destroy(gameObject);
    }

    private void SetHitEffect(Transform tr,Combat cb)
    {
     
        Transform EffectParent = tr.Find("OtherEffect");
        
        // The effect is parented to the target's OtherEffect child and then moved to the target's
        // mode position.
        GameObject effect = Instantiate(prefab, EffectParent, false);
        effect.transform.position = cb.GetModePosition();
    }
}
