/*
 * Applies a timed attack buff to the owner. Cast sets attack speed to Skill_Value3, adds a flat
 * attack bonus and turns on the owner's skill bullets, and a coroutine undoes all three after
 * Skill_Value1 seconds. Recasting stops the running coroutine and starts a new one, so the timer
 * restarts from the latest cast.
 */
using System.Collections;
using UnityEngine;

public class SkillD : SkillInstance
{
    private PlayerControl samScr;
    private Combat samCombat;
    private float AtkSpeedOri;
    private Coroutine cor;

    public override void Init(SkillDataConfig data, GameObject sam, float samOriDamage, SkillMoudle moudle, int UIIndex)
    {
        base.Init(data, sam, samOriDamage, moudle, UIIndex);
        samCombat = sam.GetComponent<Combat>();
        AtkSpeedOri = samCombat.AtkSpeedOri;
        ScriptHelper.LocalReset(transform, sam.transform, false);
        samScr = sam.GetComponent<PlayerControl>();
        samScr.SetSkillDBulletControl();
    }

    public override void Cast(Vector3 dir, Vector3 targetPosition, Vector3 beforePosition)
    {
        float attackSpeed = config.Skill_Value1;
        float attack = config.Skill_Value3;
        samCombat.attackSpeed = attack;
        // The bonus is truncated to an integer: AttackOri 50 with Skill_Value2 0.3 gives 15.
        samScr.SetAtkBuff((int)(samCombat.AttackOri * config.Skill_Value2));
        AddEffectD();
        samScr.ActiveSkillBullet(true);
        if (cor != null)
        {
            StopCoroutine(cor);
        }
        cor = StartCoroutine(ResumeAtkSpeed(attackSpeed));
        moudle.StartCoolDown(UIIndex);
        AudioController.Instance.SoundPlay(AudioName.SkillDBegin, sam.transform);
    }

    private void AddEffectD()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// The first second passes before the loop sound starts, so the two waits together equal
    /// duration.
    /// </summary>
    IEnumerator ResumeAtkSpeed(float duration)
    {
        yield return Yielders.GetWaitForSeconds(1f);
        AudioController.Instance.SoundPlay(AudioName.SkillDLoop, sam.transform, true, false);

        yield return Yielders.GetWaitForSeconds(duration - 1f);
        RemoveEffectD();
        samScr.ActiveSkillBullet(false);
        samScr.SetAtkBuff(0);
        samCombat.attackSpeed = samCombat.AtkSpeedOri;
        AudioController.Instance.SoundStop(AudioName.SkillDLoop, sam.transform);
    }

    private void RemoveEffectD()
    {
        gameObject.SetActive(false);
    }
}
