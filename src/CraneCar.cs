/*
 * Trigger hitbox that deals its damage (set by CraneControl.Start) to each live, attackable
 * Enemy-tagged collider entering it.
 */
using UnityEngine;

public class CraneCar : MonoBehaviour {
    [HideInInspector]
    public int damage = 300;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            Combat combat = other.GetComponent<Combat>();
            if (combat == null || combat.IsDead()||!combat.CanBeAttacked)
                return;
            combat.TakeDamage(gameObject, damage);
        }
    }
}
