/*
 * Enemy that enrages once, when its health falls to 40% of a threshold: Start sets the threshold
 * from starting health and OnHealthChange recomputes it from OrigiHealth, while Update triggers
 * Rage at most once and never while Dazed or RunAway.
 */
using System;
using UnityEngine;

public class GentleControl : EnemyControl
{
    public AudioClip skillClip;
    public float RageSpeedPercent = 2;
    public float RageAttackPercent = 2;
    private float healthLimit;
    private bool Raged;

    public override void Start()
    {
        base.Start();
        // With 500 starting health, the enemy enrages at 200 or below.
        healthLimit = combat.Health * 0.4f;
        levelManager.GetPrefabInDict("Effects/Common/js/effect_Gentle_rage");
    }

    public override void Update()
    {
        base.Update();

        if (!Raged && combat.Health <= healthLimit && State != CharacterState.Dazed && State != CharacterState.RunAway)
        {
            Rage();
        }
    }

    public override void OnHealthChange()
    {
        base.OnHealthChange();
        // The threshold follows a raised maximum, so it stays 40% of the maximum health.
        healthLimit = combat.OrigiHealth * 0.4f;
    }

    void RageState()
    {
        animator.SetTrigger("Rage");
    }

    void Rage()
    {
        // Set first so the Update check cannot fire Rage again.
        Raged = true;
        RageState();
        if (skillClip != null)
        {
            AudioController.Instance.SoundPlay(skillClip, transform, false, true, 1, false, 1);
        }
        
        Transform effectBind = transform.Find("OtherEffect");
        if (effectBind != null)
        {
            GameObject effectGo = levelManager.GetPrefabInDict("Effects/Common/js/effect_Gentle_rage");
            if (effectGo != null)
            {
                GameObject effect = GameObject.Instantiate(effectGo);
                effect.transform.LocalReset(effectBind, true);
                // Drops the suffix that Instantiate adds, so the effect keeps the prefab's name.
                effect.name = effect.name.Replace("(Clone)", string.Empty);
            }
        }
        // The stat boost applies only if the enemy is still alive.
        if (combat.Health > 0)
        {
            combat.moveSpeed = combat.moveSpeed * RageSpeedPercent;
            // The cast truncates the factor, so a value of 2.5 doubles AttackMax.
            combat.AttackMax *= (int)RageAttackPercent;
            combat.AddSlowlyDebuff(new SlowlyDebuffInfo(0.1f, 0f, "Rage", this.gameObject));
        }
    }
}
