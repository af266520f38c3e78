/*
 * Fires up to three arcing projectiles at nearby enemies. CheckCanUse fills targetList with
 * living, attackable enemies and must run before Cast, which consumes that list. One frame later,
 * BeforeHit starts the cooldown, keeps the three lowest-health targets and launches the children
 * C1, C2 and C3 at them. Each landing resolves its target and hides its child, and the third
 * landing hides the whole skill.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillC : SkillInstance
{
    private LayerMask layer;
    private List<Combat> targetList;
    private Transform C1;
    private Transform C2;
    private Transform C3;
    private int cCount;

    public override void Init(SkillDataConfig data, GameObject sam, float samOriDamage, SkillMoudle moudle, int UIIndex)
    {
        base.Init(data, sam, samOriDamage, moudle, UIIndex);
        layer = LayerMask.GetMask("Enemy");
        targetList = new List<Combat>();
        C1 = transform.Find("C1");
        C2 = transform.Find("C2");
        C3 = transform.Find("C3");
    }

    public override bool CheckCanUse()
    {
        //找附近，检查是否有可用目标
        targetList.Clear();
        // Sweeps a sphere of radius Skill_Range upward from the owner by the same distance, on the
        // Enemy layer only.
        RaycastHit[] hits = Physics.SphereCastAll(sam.transform.position, config.Skill_Range, Vector3.up, config.Skill_Range, layer);
        if (hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                Combat target = hits[i].transform.GetComponent<Combat>();
                if (target.IsDead() || !target.CanBeAttacked)
                {
                    continue;
                }
                else
                {
                    targetList.Add(target);
                }
            }
            if (targetList.Count > 0)
                return true;
        }

        return false;
    }

    public override void Cast(Vector3 dir, Vector3 targetPosition, Vector3 beforePosition)
    {
        gameObject.SetActive(true);

        // A target at ground height (y == 0) lifts the start point to 1. Otherwise the start takes
        // the target's height.
        if (targetPosition.y == 0)
        {
            beforePosition.y = 1.0f;
        }
        else
        {
            beforePosition.y = targetPosition.y;
        }

        transform.position = beforePosition;

        // Counts landed projectiles for this cast. The skill hides once the count reaches three.
        cCount = 0;

        StartCoroutine(BeforeHit(beforePosition));
    }

    protected override IEnumerator BeforeHit(Vector3 destination)
    {
        yield return null;
        moudle.StartCoolDown(UIIndex);

        AudioController.Instance.SoundPlay(AudioName.SkillCShoot, sam.transform);

        lineFly = true;
        running = true;
        ValidList();
        SetBullet();
    }

    private void SetBullet()
    {
        if (targetList.Count > 0)
        {
            BulletFly(C1, targetList[0]);
        }
        if (targetList.Count > 1)
        {
            BulletFly(C2, targetList[1]);
        }
        if (targetList.Count > 2)
        {
            BulletFly(C3, targetList[2]);
        }
    }

    private void BulletFly(Transform c1, Combat combat)
    {
        c1.gameObject.SetActive(true);
        float dis = Vector3.Distance(c1.position, combat.transform.position);
        // Flight time scales with distance: 12 units at the default flySpeed of 8 gives 1.5 s.
        float fly = dis / flySpeed;

        Vector3 des = GetPosition(combat);

        Sequence s = c1.transform.DOJump(des, 1f, 1, fly, false).OnComplete(() =>
        {
            // SetCoolDown is called with power2 when the target is gone, already dead on landing,
            // or killed by this hit. A target that survives just takes power1.
            if (combat == null)
            {
                moudle.SetCoolDown(UIIndex, power2);
            }
            else if (!combat.IsDead())
            {
                combat.TakeDamage(sam, power1);
                if (combat.IsDead())
                {
                    moudle.SetCoolDown(UIIndex, power2);
                }

                AudioController.Instance.SoundPlay(AudioName.SkillCHit, combat.transform);
            }
            else
            {
                moudle.SetCoolDown(UIIndex, power2);
            }
            // Resetting the child's local transform returns it to the skill's origin for the next
            // cast.
            ScriptHelper.LocalReset(c1.transform);
            c1.gameObject.SetActive(false);
            cCount++;

            if (cCount >= 3)
            {
                gameObject.SetActive(false);
            }
        });
    }

    private void ValidList()
    {
        // Three or fewer targets are all kept in their original order.
        if (targetList.Count <= 3)
            return;

        // Exchange sort by ascending Health. For healths 50, 20, 80, 10, the list becomes 10, 20,
        // 50, 80, and the 80 is dropped.
        for (int i = 0; i < targetList.Count - 1; i++)
        {
            for (int j = i + 1; j < targetList.Count; j++)
            {
                if (targetList[j].Health < targetList[i].Health)
                {
                    Combat c = targetList[j];
                    targetList[j] = targetList[i];
                    targetList[i] = c;
                }
            }
        }

        targetList.RemoveRange(3, targetList.Count - 3);
    }
}
