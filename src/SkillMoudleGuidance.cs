/*
 * Tightens the skill aim check for guided play. Until the first success, an aim counts as valid
 * only if the base check passes and a live enemy lies within 6 units along the aim direction, or
 * along the direction turned 5 degrees to either side. That first success sets firstFinfish and
 * sends CloseFireArea; from then on the base result is returned unchanged. Init must run first to
 * set the Enemy layer mask the rays use.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkillMoudleGuidance : SkillMoudle
{
    /// <summary>
    /// Private and only ever set to true, so the extra ray checks stop after the first success.
    /// </summary>
    bool firstFinfish;
    LayerMask mask;
    protected override void Update()
    {
        base.Update();
    }
    public override void Init(GameObject sam, PlayerControl samScr, Combat samCombat, Camera mainCam,
        SkillDescrConfig Skill1Descr, SkillDataConfig skill1data, SkillDescrConfig Skill2Descr, SkillDataConfig skill2data,
        float samCoolDownEfficiency, bool isChallenge = false)
    {
        base.Init(sam, samScr, samCombat, mainCam, Skill1Descr, skill1data, Skill2Descr, skill2data, samCoolDownEfficiency, isChallenge);
        mask = LayerMask.GetMask("Enemy");
    }
    public override bool IsValidPointer(out Vector3 dir, out Vector3 pointPosition, SkillPointerType type)
    {
        bool isValid = base.IsValidPointer(out dir, out pointPosition, type);
        if (firstFinfish)
        {
            return isValid;
        }
        Vector3 samPosition = samTr.position;
        // Rays start at the player's x and z but at a fixed height of 0.75, whatever the player's
        // own y.
        samPosition.y = 0.75f;
        Ray ray = new Ray(samPosition, dir);
        RaycastHit[] hits = Physics.RaycastAll(ray, 6.0f, mask);
        if (hits != null && hits.Length > 0)
        {
            //对敌人的射线检测
            for (int i = 0; i < hits.Length; i++)
            {
                Combat enemy = hits[i].transform.GetComponent<Combat>();
                // Dead enemies on the ray are skipped; the first live one decides the result.
                if (!enemy.IsDead())
                {
                    isValid = isValid && true;
                    if (isValid)
                    {
                        firstFinfish = true;
                        QMsgDispatcher.SendGlobalMsg(this, MsgName.CloseFireArea);
                    }
                    // This returns even when the base check failed, so a live enemy combined with
                    // an invalid base result gives false without trying the other rays.
                    return isValid;//有一点命中,返回
                }
            }
        }

        // The second probe turns the aim 5 degrees about the y axis; the third probe turns it by
        // -5.
        ray = new Ray(samPosition, Quaternion.Euler(0, 5, 0) * dir);
        hits = Physics.RaycastAll(ray, 6.0f, mask);
        if (hits != null && hits.Length > 0)
        {
            //对敌人的射线检测
            for (int i = 0; i < hits.Length; i++)
            {
                Combat enemy = hits[i].transform.GetComponent<Combat>();
                if (!enemy.IsDead())
                {
                    isValid = isValid && true;
                    if (isValid)
                    {
                        firstFinfish = true;
                        QMsgDispatcher.SendGlobalMsg(this, MsgName.CloseFireArea);
                    }
                    return isValid;//有一点命中,返回
                }
            }
        }

        ray = new Ray(samPosition, Quaternion.Euler(0, -5, 0) * dir);
        hits = Physics.RaycastAll(ray, 6.0f, mask);
        if (hits != null && hits.Length > 0)
        {
            //对敌人的射线检测
            for (int i = 0; i < hits.Length; i++)
            {
                Combat enemy = hits[i].transform.GetComponent<Combat>();
                if (!enemy.IsDead())
                {
                    isValid = isValid && true;
                    if (isValid)
                    {
                        firstFinfish = true;
                        QMsgDispatcher.SendGlobalMsg(this, MsgName.CloseFireArea);
                    }
                    return isValid;//有一点命中,返回
                }
            }
        }
        // No live enemy was found on any of the three rays, so the aim is rejected even if the
        // base check passed.
        return false;
    }
}
