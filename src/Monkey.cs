/*
 * A monkey that throws a stone at enemies. While running and not cooling down, Update casts a
 * short ray forward from a fixed point and starts Attack on the first attackable enemy hit; Attack
 * plays a wind-up, launches the stone in a tween arc to hitPosition, then on landing deals damage
 * and may daze the enemy. The attacked flag blocks new attacks until the cooldown ends and also
 * spins the stone while it flies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Monkey : MonoBehaviour
{
    public bool running;
    public bool attacked;
    public GameObject stone;
    public Transform firePosition;
    public Transform hitPosition;

    public float damage = 100;
    public float dazedPercent = 0.25f;
    public float dazedTime = 1;
    public float coolDown = 3;
    public float stoneFlyTime = 0.75f;

    /// <summary>
    /// Used directly as a world-space ray origin, not relative to the monkey's transform.
    /// </summary>
    Vector3 checkPosition = new Vector3(2.8f, 0.6f, 2.8f);
    Vector3 rotate = new Vector3(0, 15, 0);

    LayerMask layer;

    Animator anim;

    RaycastHit hit;
    Sequence tween;

    private int GetFrame;

    private void Start()
    {
        anim = GetComponent<Animator>();
        layer = LayerMask.GetMask("Enemy");
        GetFrame = LevelManager.instance.GetFrame();
    }

    private void Update()
    {
        // Detection runs only while LevelManager.instance.GetFrame() matches the value captured in
        // Start.
        if (running && !attacked && LevelManager.instance.GetFrame() == GetFrame)
        {
            Debug.DrawLine(checkPosition, checkPosition + transform.forward * 3, Color.red);
            Ray ray = new Ray(checkPosition, transform.forward);
            if (Physics.Raycast(ray, out hit, 2, layer))
            {
                GameObject enemy = hit.transform.gameObject;
                Combat ec = enemy.GetComponent<Combat>();
                if (!ec.canBeAttack)
                {
                    return;
                }
                StartCoroutine(Attack(enemy, ec));
            }
        }
        if (attacked && stone.activeInHierarchy)
        {
            stone.transform.Rotate(rotate, Space.World);
        }

    }

    IEnumerator Attack(GameObject enemy, Combat ec)
    {
        stone.transform.position = firePosition.position;
        attacked = true;
        anim.SetBool("Attack", true);

        yield return Yielders.GetWaitForSeconds(0.4f);
        //射出巨石
        anim.SetBool("Attack", false);
        stone.SetActive(true);
        stone.transform.DOJump(hitPosition.position, 0.5f, 1, stoneFlyTime).OnComplete(() =>
        {
            stone.SetActive(false);
            //造成伤害并眩晕
            ec.TakeDamage(this.gameObject, damage, true, false, false, false);
            DazedGhost(ec);
            AudioController.Instance.SoundPlay(AudioName.Level6_MonkeyAttack, this.transform);
        });
        // attacked clears 0.4 s plus coolDown after the attack began; the flight time falls inside
        // that wait, so defaults give 3.4 s between throws.
        yield return Yielders.GetWaitForSeconds(coolDown);
        attacked = false;
    }

    void DazedGhost(Combat ec)
    {
        // Float Random.Range includes both ends, so with dazedPercent 0.25 roughly one throw in
        // four dazes a living, attackable target.
        float rndNum = UnityEngine.Random.Range(0f, 1f);
        if (rndNum <= dazedPercent && ec != null && ec.IsDead() == false && ec.CanBeAttacked == true)
        {
            ec.AddDazedDebuff(new DazedDebuffInfo(dazedTime, "Monkey", this.gameObject));
            MonitorData.Instance.MonitorAction(MonitorDataEventType.GoodFriendsOfHumanBeings);
        }
    }

    public void SetRunning(bool run = true)
    {
        this.running = run;
    }

    public void OnAttackFinfish()
    {
        anim.SetBool("Attack", false);
    }
}
