/*
 * Hits every live, attackable enemy around the tower at once. Attack sweeps a sphere of radius
 * skillDistance from the tower, keeps the valid hits in tCbList and calls CastEffect, which resets
 * the cooldown, shows the attack effect and starts CastDamage. CastDamage shows a hit effect on
 * each target halfway through DamageDelay and deals damage at its end. attackFinished keeps Attack
 * from refilling the list until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShockNovaMachineControl : TowerControl
{

    /// <summary>
    /// 特效
    /// </summary>
    [SerializeField]
    private GameObject hitEffectPrefab;

    /// <summary>
    /// 伤害延时
    /// </summary>
    [SerializeField]
    private float DamageDelay = 0.4f;

    /// <summary>
    /// 颜色渐变时间
    /// </summary>
    [SerializeField]
    private float ColorChangeDuraton = 0.2f;

    /// <summary>
    /// 层级
    /// </summary>
    LayerMask layer;

    List<Combat> tCbList;

    /// <summary>
    /// 攻击特效
    /// </summary>
    GameObject attackEffect;

    /// <summary>
    /// Frame captured in Start; Attack runs only while levelManager.GetFrame() still returns it.
    /// </summary>
    int FrameX;
    bool attackFinished = true;

    protected override void Start()
    {
        base.Start();
        layer = LayerMask.GetMask("Enemy");
        tCbList = new List<Combat>();
        attackEffect = transform.Find("AttackEffect").gameObject;
        FrameX = levelManager.GetFrame();
    }

    public override void LevelUp()
    {
        currLv += 1;
        SetBuildValue(currLv);
        obs.enabled = true;
        if (currLv == 2)
        {
            Body1.SetActive(false);
            Body2.SetActive(true);
            // Fire and FirePosition are looked up under the newly shown body, so aiming follows
            // the active model.
            currFire = Body2.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
        }
        else if (currLv == 3)
        {
            Body2.SetActive(false);
            Body3.SetActive(true);
            currFire = Body3.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
        }
    }

    public override void Attack()
    {
        if (FrameX != levelManager.GetFrame())
        {
            return;
        }
        if (combat.CurrAttackDeltaTime < combat.attackSpeed)
        {
            return;
        }
        if (!attackFinished)
        {
            return;
        }
        tCbList.Clear();

        // An empty sweep leaves the cooldown untouched, so Attack tries again on its next call.
        RaycastHit[] infos = Physics.SphereCastAll(transform.position, skillDistance, Vector3.up, skillDistance, layer);

        if (infos.Length != 0)
        {
            for (int i = 0; i < infos.Length; i++)
            {
                Combat combat = infos[i].transform.GetComponent<Combat>();
                if (combat.IsDead() || (!combat.CanBeAttacked))
                {
                    continue;
                }
                tCbList.Add(combat);
            }

            if (tCbList.Count == 0)
            {
                return;
            }

            CastEffect();

        }
    }

    void CastEffect()
    {
        combat.CurrAttackDeltaTime = 0;
        attackFinished = false;
        attackEffect.gameObject.SetActive(true);
        StartCoroutine(CastDamage(DamageDelay));
        AudioController.Instance.SoundPlay(AudioName.Build_ShockNova_Shoot , transform);
    }

    IEnumerator CastDamage(float dealy)
    {
        // The delay is split in two, e.g. 0.4 gives hit effects at 0.2 s and damage at 0.4 s.
        yield return Yielders.GetWaitForSeconds(dealy / 2);

        for (int i = 0; i < tCbList.Count; i++)
        {
            // Targets can die or be destroyed during the wait, so each pass re-checks them.
            if (tCbList[i] == null || tCbList[i].IsDead() || !tCbList[i].CanBeAttacked)
            {
                continue;
            }
            var otherEffectPar = tCbList[i].transform.Find("OtherEffect");
            // An existing effect is found by the prefab's name; a new copy is renamed without
            // "(Clone)" so later casts reuse it instead of instantiating again.
            var trans = otherEffectPar.Find(hitEffectPrefab.name);
            if (trans != null)
            {
                trans.gameObject.SetActive(true);
            }
            else
            {
                var effect = GameObject.Instantiate(hitEffectPrefab);
                ScriptHelper.LocalReset(effect.transform, otherEffectPar);
                effect.name = effect.name.Replace("(Clone)", string.Empty);
            }
        }

        yield return Yielders.GetWaitForSeconds(dealy / 2);
        int hitCount = 0;
        for (int i = 0; i < tCbList.Count; i++)
        {
            if (tCbList[i] == null || tCbList[i].IsDead() || (!tCbList[i].CanBeAttacked))
            {
                continue;
            }
            tCbList[i].TakeDamage(this.gameObject, combat.AttackMax, true, false, true, false);
            hitCount++;
        }
        // The hit sound plays once per cast, and only if at least one target took damage.
        if (hitCount > 0)
        {
            AudioController.Instance.SoundPlay(AudioName.Build_ShockNova_Hit,this.transform);
        }
        attackFinished = true;
    }

    void CloseEffect()
    {
        // Hides the attack effect only if it is currently active in the hierarchy.
        if (attackEffect.activeInHierarchy)
            attackEffect.SetActive(false);
    }
}
