/*
 * Moves a wind object forward for a set time and dazes enemies it touches. SetWind stores the daze
 * length and caster; a coroutine and a DOMove tween both destroy the object after time seconds. An
 * Enemy-tagged collider with health left that can be attacked gets a DazedDebuffInfo through
 * SendMessage and a small jump in place.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class WindSkill : MonoBehaviour
{
    private float dazed; //眩晕持续时间
    private GameObject Sam; //施放者
    /// <summary>
    /// 释放风
    /// </summary>
    /// <param name="time">持续时间</param>
    /// <param name="forward">方向</param>
    /// <param name="speed">速度</param>
    public void SetWind(float time, float dazedDuration, Vector3 forward, float speed, GameObject sam)
    {
        dazed = dazedDuration;
        Sam = sam;
        StartCoroutine(SetWindOnYield(time));
        // Total travel is forward times speed over the whole duration; a unit forward, speed 6 and
        // time 2 move 6 units at 3 per second.
        transform.DOMove(transform.position + forward * speed, time)
            .OnComplete(() =>
            {
                Destroy(gameObject);
            });
    }

    IEnumerator SetWindOnYield(float time)
    {
        yield return Yielders.GetWaitForSeconds(time);

        Destroy(gameObject);
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {            
            Combat combat = other.GetComponent<Combat>();
            if (combat.Health <= 0 || !combat.CanBeAttacked)
            {
                return;
            }
            GameObject go = other.gameObject;
            Dazed(go);
            other.transform.DOJump(other.transform.position, 0.5f, 1, 0.5f);
        }
    }
    /// <summary>
    /// 添加眩晕
    /// </summary>
    private void Dazed(GameObject go)
    {
        Combat combat = go.GetComponent<Combat>();
        //dazed debuff
        combat.SendMessage("AddDazedDebuff", new DazedDebuffInfo(dazed, "WindSkill", Sam));
    }




}
