/*
 * A destructible gasoline object that shows a health bar once hit and explodes when its Combat
 * dies. The first damage creates the bar and then swaps its callback for one that only updates the
 * percentage; death removes the collider and the bar and starts Bomb, which waits bombDelay,
 * damages every live, attackable enemy within bombDistance, plays the blast effect and destroys
 * the object after 3.5 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gasoline : InteractionObj
{
    private Combat combat;
    private GameObject bombEffect;
    private GameObject Obj;
    public float bombDistance = 3.5f;
    public float bombDelay = 0.5f;
    public float damage = 200;
    public float offest = 100;
    private UIInfoPanel blood;
    protected override void Start()
    {
        base.Start();
        combat = GetComponent<Combat>();
        // GetBlood runs only for the first hit; it unregisters itself and registers SetHealthBlood
        // for later hits.
        combat.AddAfterTakeDamageCallBack(GetBlood);
        combat.AddDeadCallBack(StartBomb);
        combat.AddModePositionCallBack(GetModePosition);
        Transform effect = transform.Find("TrapEffect");
        if (effect != null)
        {
            bombEffect = effect.gameObject;
            bombEffect.SetActive(false);
        }
        Obj = transform.Find("Obj").gameObject;
    }
    Vector3 GetModePosition()
    {
        return transform.position;
    }
    private void GetBlood(GameObject sender, GameObject attacker, float damage)
    {
        Transform infoPanelParent = GameObject.Find("Canvas/ChildTransform/BuildBooldParent").transform;
        GameObject prefabBlood = LevelManager.instance.GetPrefabInDict("Prefabs/UI/Other/BuildBlood0");
        GameObject bloodObj = GameObject.Instantiate(prefabBlood, infoPanelParent);
        bloodObj.transform.localScale = Vector3.one;
        blood = bloodObj.GetComponent<UIInfoPanel>();
        // offest is added onto the bar's existing offset, shifting where the bar sits relative to
        // the target.
        blood.offset += offest;
        blood.SetTarget(this.gameObject.transform);
        SetHealthBlood(sender, attacker, damage);
        combat.RemoveAfterTakeDamageCallBack(GetBlood);
        combat.AddAfterTakeDamageCallBack(SetHealthBlood);
    }
    protected virtual void SetHealthBlood(GameObject sender, GameObject attacker, float damage)
    {
        // Ratio of current to original health, e.g. 150 of 200 gives 0.75.
        blood.SetPercent(combat.Health / combat.OrigiHealth);
    }
    private void StartBomb(GameObject sender, GameObject attacker)
    {
        Debug.Log("StartCoroutine(Bomb())");
        Destroy(GetComponent<BoxCollider>());
        blood.DestoryBoold(0);
        StartCoroutine(Bomb());
    }
    IEnumerator Bomb()
    {
        yield return Yielders.GetWaitForSeconds(bombDelay);
        Debug.Log("Enemies: ");
        List<GameObject> all = LevelManager.instance.Enemies;
        List<GameObject> targetList = new List<GameObject>();
        // Targets come from LevelManager's enemy list by straight-line distance, not from physics,
        // so any listed enemy within bombDistance qualifies regardless of layer or collider.
        for (int i = 0; i < all.Count; i++)
        {
            float dis = Vector3.Distance(transform.position, all[i].transform.position);
            if (dis <= bombDistance)
            {
                targetList.Add(all[i]);
            }
        }
        if (bombEffect != null)
        {
            bombEffect.SetActive(true);
            if (Obj != null)
            {
                Obj.SetActive(false);
            }
        }
        Debug.Log("Enemies: " + targetList.Count);
        // Waits one frame after showing the blast before damaging; enemies that died in the
        // meantime are filtered by the checks below.
        yield return null;
        for (int i = 0; i < targetList.Count; i++)
        {
            Combat ec = targetList[i].GetComponent<Combat>();
            if (ec != null && ec.IsDead() == false && ec.CanBeAttacked == true)
            {
                ec.TakeDamage(this.gameObject, damage, true, false, false, false);
            }
        }
        Debug.Log("damage: " + damage);
        yield return Yielders.GetWaitForSeconds(3.5f);
        Destroy(gameObject);
    }
}
