/*
 * Gives every built tower a temporary attack buff on click, then runs a cooldown. Run applies the
 * buff keyed by this totem's instance ID, shows a "Violent" effect on each tower, waits duration
 * seconds, then sets the buff to 0 and hides the effects. delta is shared with OnClick and Update:
 * -1 means ready, 0 means active, and a positive value is the remaining cooldown, which Update
 * reports to MissionTipsIcon as progress from 0 to 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ViolentTotem : InteractionObj 
{
    [SerializeField]
    private GameObject towerEffestPrefab;
    [SerializeField, Tooltip("攻击力增长百分比")]
    private float AttackAddPercent=1;
    [SerializeField]
    private float duration=12f;
    [SerializeField]
    private float coolDown=12f;
    [SerializeField]
    private float delta=-1f;
    [SerializeField]
    private GameObject RaderEffect;
    [SerializeField]
    private GameObject IdleEffect;
    [SerializeField]
    private GameObject StartEffect;

    private bool running;
    private List<TowerControl> tcList;
    private List<GameObject> towerList;
    private List<GameObject> effestList;

    protected override void Start()
    {
        tcList = new List<TowerControl>();
        // Stores the list object BuildManager returns at Start; OnClick and Run read it on every
        // use, so its contents at that moment decide which towers get the buff.
        towerList = BuildManager.Instance.Towers;
        effestList = new List<GameObject>();
    }

    protected override void Update()
    {
        if (delta>0)
        {
            delta  -= Time.deltaTime;
            float t = 1 - delta / coolDown;
            if (MissionTipsIcon.Instance!=null&&MissionTipsIcon.Instance.currTarget!=null&&MissionTipsIcon.Instance.currTarget.GetInstanceID()==GetInstanceID())
            {
                MissionTipsIcon.Instance.SetValueImage(t);
            }
            if (delta <= 0)
            {
                delta = -1;
                StartEffect.SetActive(true);
                IdleEffect.SetActive(true);

                if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID())
                {
                    MissionTipsIcon.Instance.SetValueImage(1);
                }
                
            }
        }
    }

    public bool OnClick()
    {
        if (delta!=-1)
        {
            return false;
        }
        // With no towers there is nothing to buff, so the click is refused and no cooldown starts.
        if(towerList.Count==0)
        {
            return false;
        }

        StartCoroutine(Run());
        return true;
    }


    IEnumerator Run()
    {
        tcList.Clear();
        effestList.Clear();
        RaderEffect.SetActive(true);
        running = true;
        delta = 0;

        AudioController.Instance.SoundPlay(AudioName.Level8_WindLoop,transform,true,true);
        for (int i = 0; i < towerList.Count; i++)
        {
            if(towerList[i]==null)
            {
                continue;
            }

            TowerControl ct = towerList[i].GetComponent<TowerControl>();
            // Remembers each buffed tower so that exactly those towers have the buff cleared after
            // the wait.
            tcList.Add(ct);
            // Keyed by this totem's instance ID; the same key is passed again with 0 after the
            // wait.
            ct.SetAtkBuff(GetInstanceID(), AttackAddPercent);
            // Reuses a child named "Violent" from an earlier run; GetEffect gives new instances
            // that name so they are found next time.
            Transform effest = towerList[i].transform.Find("Violent");
            if(effest==null)
            {
                effest = GetEffect(towerList[i].transform).transform;
            }
            effestList.Add(effest.gameObject);
            effest.gameObject.SetActive(true);
        }

        yield return Yielders.GetWaitForSeconds(duration);

        for (int i = 0; i < tcList.Count; i++)
        {
            // Skips towers destroyed while the buff was active.
            if(tcList[i]==null)
            {
                continue;
            }
            tcList[i].SetAtkBuff(GetInstanceID(), 0);
        }
        for (int i = 0; i < effestList.Count; i++)
        {
            if(effestList[i]==null)
            {
                continue;
            }
            effestList[i].SetActive(false);
        }
        running = false;
        delta = coolDown;
        RaderEffect.SetActive(false);
        IdleEffect.SetActive(false);
        AudioController.Instance.SoundStop(AudioName.Level8_WindLoop,transform);
    }

    GameObject GetEffect(Transform target)
    {
        // Instantiates the effect as a child of the tower, placed by the prefab's local transform
        // rather than kept at its world position.
        GameObject go = GameObject.Instantiate(towerEffestPrefab, target, false);
        ScriptHelper.LocalReset(go.transform, null, true);
        go.name = "Violent";
        return go;
    }
}
