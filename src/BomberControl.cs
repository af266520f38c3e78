/*
 * Extends the thief enemy with an explosion on death and a distance check at the end of its path.
 * When the bomber is killed, DeadCb computes awards and calls DeadState, which hides the body,
 * shows the blast effect and damages each live, attackable Combat that a sphere sweep on the Enemy
 * layer finds. On non-fight levels, reaching the last path point counts as escaping only when the
 * enemy is within the agent's stopping distance of it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BomberControl : ThiefControl
{
    [Space(10), Header("炸弹技能")]
    [SerializeField]
    Transform bombTransform;
    [SerializeField, Tooltip("爆炸特效")]
    GameObject bombEffect;
    [SerializeField, Tooltip("爆炸伤害")]
    int combDamage = 50;
    [SerializeField, Tooltip("爆炸距离")]
    float bombDistance = 3.5f;
    [SerializeField, Tooltip("爆炸受击")]
    GameObject bombHitPrefab;
    /// <summary>
    /// Set in Start to the Enemy layer; it limits the blast to objects on that layer.
    /// </summary>
    LayerMask mask;


    public override void Start()
    {
        base.Start();
        mask = LayerMask.GetMask("Enemy");
    }

    /// <summary>
    /// Before the last point the bomber simply advances. At the last point on non-fight levels,
    /// copying its own y onto the end point makes the distance check ignore height.
    /// </summary>
    protected override void OnReachedPoint()
    {
        if (currPointIndex != path.Count - 1)
        {
            NextPoint();
        }
        else
        {
            if (!levelManager.IsFightLevel)
            { //防止地图没有烘焙好寻路每次都寻到同一个点
                Vector3 endPoint = path[path.Count - 1];
                Vector3 pos = transform.position;
                endPoint.y = pos.y;
                float jl = Vector3.Distance(endPoint, pos); ;
                // Still too far from the end point, so arrival does not count: the index is
                // changed and the method returns before any escape message is sent.
                if (jl > agent.stoppingDistance)
                {
                    currPointIndex = Mathf.Clamp(0, path.Count - 2, currPointIndex - 1);
                    return;
                }
                PlayReachedSound();
                // On escape it reports escapeValue, then destroys the health bar and the enemy.
                QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyReached, gameObject, escapeValue);
                if (blood != null)
                {
                    Destroy(blood.gameObject);
                }
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Awards are computed before DeadState sets off the blast, and EnemyDead is sent last along
    /// with them.
    /// </summary>
    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        int energy;
        int gold;
        int exp;
        int score;
        int charge;
        GetAward(out energy, out gold, out exp, out score, out charge);
        if (blood != null)
        {
            blood.DestoryBoold(deadTime);
        }
        DeadState();
        StartCoroutine(DeleteSelf());
        PlayDeadSound();
        QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyDead, gameObject, energy, gold, exp, score, charge);
    }

    /// <summary>
    /// Hides the body and shadow instead of playing a death animation, and deals the blast damage
    /// within the same call.
    /// </summary>
    protected override void DeadState()
    {
        State = CharacterState.Dead;
        StopAgent(true);
        transform.Find("Body").gameObject.SetActive(false);
        transform.Find("Shadow").gameObject.SetActive(false);
        if (OtherEffectParent != null)
        {
            Destroy(OtherEffectParent.gameObject);
        }
        bombEffect.SetActive(true);
        CastBombDamage();
    }

    private void CastBombDamage()
    {
        List<Combat> bombList = new List<Combat>();
        // Sweeps a sphere of radius bombDistance upward from the bomber, filtered by the Enemy
        // layer mask.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, bombDistance, Vector3.up, bombDistance, mask);
        for (int i = 0; i < hits.Length; i++)
        {
            var go = hits[i].transform.gameObject;
            // Skips hits that are inactive, have no Combat, are dead or cannot be attacked; valid
            // ones are all collected before any damage is applied.
            if (!go.activeInHierarchy)
                continue;
            Combat cb = go.GetComponent<Combat>();
            if (cb == null)
            {
                continue;
            }
            if (cb.IsDead() || !cb.CanBeAttacked)
            {
                continue;
            }
            bombList.Add(cb);
        }
        if (bombList.Count > 0)
        {
            for (int i = 0; i < bombList.Count; i++)
            {
                // Reuses one hit effect per target: an existing BombHit under OtherEffect is
                // found, otherwise one is created, and switching it off and on restarts it.
                // Targets without OtherEffect take damage with no effect.
                Transform otherEffect = bombList[i].transform.Find("OtherEffect");
                Transform bombTransform = null;
                if (otherEffect != null)
                {
                    bombTransform = otherEffect.Find("BombHit");
                    if (bombTransform == null)
                    {
                        bombTransform = GetEffect(otherEffect).transform;
                    }
                    bombTransform.gameObject.SetActive(false);
                }
                if (bombTransform != null)
                {
                    bombTransform.gameObject.SetActive(true);
                }
                bombList[i].TakeDamage(gameObject, combDamage, true);
                // Sends one monitor event for each damaged target.
                MonitorData.Instance.MonitorAction(MonitorDataEventType.SuperBomberEvent);
            }
        }
    }

    /// <summary>
    /// Naming the object BombHit lets the Find above reuse it next time; ParticleAutoDestruction is
    /// added to it.
    /// </summary>
    private GameObject GetEffect(Transform parent)
    {
        GameObject go = Instantiate(bombHitPrefab, parent, false);
        go.name = "BombHit";
        go.AddComponent<ParticleAutoDestruction>();
        return go;
    }
}
