/*
 * Drives an enemy that short-circuits a nearby tower. Start takes the tower list from
 * BuildManager, records the current frame value and blocks casting for three seconds. UseSkill
 * then checks every skillFrequency seconds and picks a tower through FindTargetTower. When one is
 * found, the unit faces it, triggers ShortCircuit and starts CoolDown. The effect lands at once,
 * and OnSkillFinish only ends the animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TechControl : EnemyControl
{
    [Tooltip("触发技能频率/间隔时间")]
    public float skillFrequency = 0.5f;
    [SerializeField, Tooltip("短路时间")]
    private float skillDuration = 15;
    [SerializeField] private bool skillUsed = false;					//已经使用技能
	public  Transform firePosition;  									//子弹发射位置
	public GameObject attackEffectPrefab;
    public AudioClip skillClip;//技能音效
    private List<GameObject> towers;			//防御塔（单位）列表
    private TowerControl currTarget;

    public override void Start()
    {
        base.Start();
        towers = BuildManager.Instance.Towers;
        GetFrame = levelManager.GetFrame();
        StartCoroutine(YieldForSkillOnStart(3f));
        StartCoroutine(UseSkill());
    }


    //--------------------------------使用技能"短路“技能---------------------------------//
    IEnumerator UseSkill()
    {
        while (LevelManager.instance.IsRunning)
        {
            yield return Yielders.GetWaitForSeconds(skillFrequency);

            //目标准备就绪
            if(!skillUsed && State != CharacterState.RunAway 
                && State != CharacterState.Dazed
                && State != CharacterState.Dead)
            {
                FindTargetTower();

                if (currTarget != null)
                {
                    // Raised before anything else, so CoolDown is the only thing that frees the
                    // skill again.
                    skillUsed = true;
                    //-------------下面是有目标时的行为--------------------
                    SkillState();
                    ShortCircuit();
                    StopAgent();
                    //--------------------------------------
                    StartCoroutine(CoolDown());
                }
            }
        }
    }
    //刚开始时给一段时间做其他赋值操作
    protected IEnumerator YieldForSkillOnStart(float time)
    {
        skillUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        skillUsed = false;
    }

    void ShortCircuit()
    {
        if (skillClip != null)
        {
            AudioController.Instance.SoundPlay(skillClip, transform);
        }

        currTarget.ShortCircuitBuild(skillDuration);

        GameObject attackEffect = Instantiate(attackEffectPrefab, transform);
        attackEffect.transform.localScale = Vector3.one;
        attackEffect.transform.localRotation = Quaternion.identity;
        attackEffect.AddComponent<ParticleAutoDestruction>().isDestroy = true;
        // Created as a child to pick up local scale and rotation, then detached so it stays at the
        // tower instead of following this unit.
        attackEffect.transform.parent = null;
        attackEffect.transform.position = currTarget.transform.position;
        attackEffect.SetActive(true);
        currTarget = null;
    }

    //寻找技能指定目标
    void FindTargetTower()
    {
        // Skips the search and leaves currTarget unchanged when the level's frame value differs
        // from the one captured in Start, or when no towers exist.
        if (levelManager.GetFrame() != GetFrame || towers.Count == 0)
        {
            return;
        }

        currTarget = null;
        for (int i = 0; i < towers.Count; i++)
        {
            TowerControl t = towers[i].GetComponent<TowerControl>();

            // Towers flagged isBoken are never chosen.
            if (t.isBoken == true)
            {
                continue;
            }

            float distance = Vector3.Distance(towers[i].transform.position, transform.position);

            // The first tower in list order within skillDistance is chosen, not the nearest one.
            if(distance < skillDistance)
            {
                currTarget = t;
                break;
            }
        }
    }


    IEnumerator CoolDown()
    {
        yield return Yielders.GetWaitForSeconds(skillCoolDown);
        skillUsed = false;
    }

    private void SkillState()
    {
        State = CharacterState.Skill;
        gameObject.transform.LookAt(currTarget.transform);
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        animator.SetBool("Skill", true);
    }

    protected override void OnSkillFinish()
    {
        animator.SetBool("Skill", false);
        MovingState();
    }
}
