/*
 * Lobs a projectile to the target point and applies slow and damage-over-time to enemies around
 * the landing spot. Cast puts both ends at height 1 and starts BeforeHit, which waits readyTime
 * and jumps to the target. On landing, it debuffs each valid enemy within spurtingRange and
 * attaches a pooled effect to it. Close then runs the overridden YieldToClose, which waits
 * deadTime before hiding the landing effect and the skill.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillG : SkillInstance
{
    private GameObject eff;
    private LayerMask layer;
    private GameObject hitPrefab;
    private List<GameObject> effectList;

    [SerializeField]
    private float spurtingRange = 4f;
    [SerializeField]
    private float duration = 4f;

    public override void Init(SkillDataConfig data, GameObject sam, float samOriDamage, SkillMoudle moudle, int UIIndex)
    {
        base.Init(data, sam, samOriDamage, moudle, UIIndex);
        layer = LayerMask.GetMask("Enemy");
        hitPrefab = LevelManager.instance.GetPrefabInDict("Prefabs/Sam/HeroSkillGHit");
        effectList = new List<GameObject>();

        Transform effect = transform.Find("effect_sam_skill_description7_1");
        if (effect != null)
        {
            this.eff = effect.gameObject;
        }
    }

    public override void Cast(Vector3 dir, Vector3 targetPosition, Vector3 beforePosition)
    {
        gameObject.SetActive(true);
        beforePosition.y = 1.0f;
        targetPosition.y = 1.0f;
        transform.position = beforePosition;
        moudle.StartCoolDown(UIIndex);

        //Sound
        AudioController.Instance.SoundPlay(AudioName.SkillGShoot, sam.transform);

        StartCoroutine(BeforeHit(targetPosition));
    }

    protected override IEnumerator BeforeHit(Vector3 destination)
    {
        yield return Yielders.GetWaitForSeconds(readyTime);
        float dis = Vector3.Distance(transform.position, destination);
        // Jump time is distance over flySpeed, so unlike the base skill this travels to the target
        // point rather than a fixed Skill_Range.
        float fly = dis / flySpeed;
        transform.DOJump(destination, 1f, 1, fly, false).OnComplete(() =>
        {
            if (eff != null)
            {
                eff.SetActive(true);
            }

            //Sound
            AudioController.Instance.SoundPlay(AudioName.SkillGHit, transform);

            RaycastHit[] hits = Physics.SphereCastAll(transform.position, spurtingRange, Vector3.up, spurtingRange, layer);
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].transform.gameObject.activeInHierarchy == false)
                    continue;
                var c = hits[i].transform.GetComponent<Combat>();
                if (c.IsDead() || !c.CanBeAttacked)
                {
                    continue;
                }
                else
                {
                    // Slow strength is the negated power1, and both debuffs last duration seconds.
                    c.AddSlowlyDebuff(new SlowlyDebuffInfo(this.duration, -power1, "SkillG", gameObject, null, false));
                    // The damage value is passed as the integer power2 / duration: 90 over 4 s
                    // gives 22, and the remainder is dropped.
                    c.AddDotDebuff(new DotDebuffInfo(duration, 1, (int)(power2 / duration), "SkillG", gameObject, true, true, false, false, 0, null));

                    Transform parent = c.transform.Find("OtherEffect");
                    SetEffect(parent, parent.position);
                }
            }
            Close();
        });
    }

    /// <summary>
    /// Destroyed effects compare equal to null, so they are pruned before the first inactive one is
    /// reused. A new effect is created only when none is free.
    /// </summary>
    private void SetEffect(Transform parent, Vector3 position)
    {
        //移除空引用
        effectList.RemoveAll(p => p == null);

        GameObject obj = effectList.Find(x => !x.activeInHierarchy);
        if (obj == null)
            obj = CreateEffect();
        // Parenting to the enemy's OtherEffect child makes the effect follow that enemy.
        obj.transform.SetParent(parent);
        ScriptHelper.LocalReset(obj.transform);
        obj.transform.position = position;
        obj.SetActive(true);

        DestorySelf destroy = obj.GetComponent<DestorySelf>();
        // Hands the effect to DestorySelf with the debuff duration and the level root.
        destroy.Recycle(duration, LevelManager.instance.transform);
    }

    private GameObject CreateEffect()
    {
        GameObject obj = Instantiate(hitPrefab);
        obj.name = "SkillGEffect";
        effectList.Add(obj);
        return obj;
    }

    protected override IEnumerator YieldToClose()
    {
        yield return Yielders.GetWaitForSeconds(deadTime);
        if (eff != null)
        {
            eff.SetActive(false);
        }

        gameObject.SetActive(false);
    }
}
