/*
 * Trap whose death only deactivates it, and which resets its health to 50 whenever disabled, so it
 * can be re-enabled at full health.
 */
using UnityEngine;

public class SmokeControl : TrapControl {
    public override void Start() {
        base.Start();
    }

    private void OnDisable() {
        this.combat.Health = 50f;
        this.combat.OrigiHealth = 50f;
    }

    public override void DeadCb(GameObject sender, GameObject attacker) {
        this.DeleteSelf();
        this.PlayDeadSound();
    }

    protected override void DeleteSelf() {
        base.gameObject.SetActive(false);
    }
}
