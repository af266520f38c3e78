/*
 * A rechargeable canister that sprays a slowing cone in front of it. It charges like a cooldown
 * timer, reporting progress to MissionTipsIcon; OnNCClick is accepted only when fully charged and
 * starts YieldEnable, which restarts the charge, shows the spray and keeps NitrogenActive running
 * for durationTime. Each NitrogenActive pass casts three rays forming the cone, collects distinct
 * live, attackable, not unstoppable enemies and gives each a slow debuff with an attached frost
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NitrogenCanister : InteractionObj
{
    [SerializeField]
    private GameObject firePosition;
    [SerializeField]
    [Tooltip("烟雾特效")]
    private GameObject NitrogenEffect;
    [SerializeField]
    [Tooltip("满充能状态")]
    private GameObject FullChargeEffect;
    private bool NitrogenEffectIsRunning;
    private bool theEffect;
    private LayerMask layer;
    private HashSet<Combat> ECHash;
    [SerializeField]
    [Tooltip("减速debuff的释放间隔")]
    private float slowlyInterval = 0.1f;
    [SerializeField]
    [Tooltip("减速debuff的等级")]
    private float slowlyLevel = 0.5f;
    [SerializeField]
    [Tooltip("减速debuff的时长")]
    private float slowlyDuration = 2;
    [SerializeField]
    [Tooltip("特效准备时间")]
    private float readyTime = 0.25f;
    [SerializeField]
    [Tooltip("运作时间")]
    private float durationTime = 1;
    [SerializeField]
    [Tooltip("关闭延迟")]
    private float closeTime = 0.5f;
    [SerializeField]
    [Tooltip("释放距离")]
    private float RangeDistans = 1.25f;
    [SerializeField]
    [Tooltip("释放角度(这里是实际值的一半)")]
    private int RangeAngle = 30;
    [SerializeField]
    protected float coolDown = 10;
    private float delta = -1;
    protected override void Start()
    {
        RestarCharge();
        layer = LayerMask.GetMask("Enemy");
        ECHash = new HashSet<Combat>();
    }
    protected override void Update()
    {
        // delta -1 means full and idle; a non-negative value means charging, and progress is 1 -
        // delta/coolDown, e.g. 7.5 s left of 10 shows 0.25.
        if (delta >= 0)
        {
            delta -= Time.deltaTime;
            float value = 1 - delta / coolDown;
            if (MissionTipsIcon.Instance != null && (MissionTipsIcon.Instance.currTarget != null) && (MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID()))
            {
                MissionTipsIcon.Instance.SetValueImage(value);
            }
            if (delta <= 0)
            {
                delta = -1;
                FullChargeEffect.SetActive(true);
                if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && (MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID()))
                {
                    MissionTipsIcon.Instance.SetValueImage(1);
                }
            }
        }
        // Editor-only view of the three rays: forward, and forward rotated by plus and minus
        // RangeAngle around Y.
        if (NitrogenEffectIsRunning)
        {
            Debug.DrawRay(firePosition.transform.position, transform.forward.normalized * RangeDistans, Color.yellow);
            Debug.DrawRay(firePosition.transform.position, Quaternion.Euler(0, RangeAngle, 0) * transform.forward.normalized * RangeDistans, Color.yellow);
            Debug.DrawRay(firePosition.transform.position, Quaternion.Euler(0, -RangeAngle, 0) * transform.forward.normalized * RangeDistans, Color.yellow);
        }
    }
    IEnumerator YieldEnable()
    {
        delta = 0;
        // The charge restarts as soon as the spray begins, so the cooldown overlaps the spray and
        // its close delay.
        RestarCharge();
        if (NitrogenEffect != null)
        {
            NitrogenEffect.SetActive(true);
        }
        // Timeline with defaults: spray effect on at 0 s, slowing from 0.25 s to 1.25 s, effect
        // off at 1.75 s.
        yield return Yielders.GetWaitForSeconds(readyTime);
        NitrogenEffectIsRunning = true;
        StartCoroutine(NitrogenActive());
        yield return Yielders.GetWaitForSeconds(durationTime);
        NitrogenEffectIsRunning = false;
        yield return Yielders.GetWaitForSeconds(closeTime);
        if (NitrogenEffect != null)
        {
            NitrogenEffect.SetActive(false);
        }
    }
    IEnumerator NitrogenActive()
    {
        // The flag is checked only between passes, so with a 0.1 s interval and 1 s running time
        // about ten passes apply the slow.
        while (NitrogenEffectIsRunning)
        {
            // Cleared every pass, so the set only merges enemies hit by more than one of the three
            // rays in the same pass.
            ECHash.Clear();
            // The three rays sample the cone at its centre and both edges, so the full spread is
            // twice RangeAngle, 60 degrees by default; only enemies whose colliders cross one of
            // the rays within RangeDistans are caught.
            RaycastHit[] result = LookAround(Quaternion.Euler(0, 0, 0));
            if (result != null)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    AddToHash(result[i]);
                }
            }
            result = LookAround(Quaternion.Euler(0, RangeAngle, 0));
            if (result != null)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    AddToHash(result[i]);
                }
            }
            result = LookAround(Quaternion.Euler(0, -RangeAngle, 0));
            if (result != null)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    AddToHash(result[i]);
                }
            }
            if (ECHash.Count > 0)
            {
                CastSlowly();
            }
            yield return Yielders.GetWaitForSeconds(slowlyInterval);
        }
    }
    private RaycastHit[] LookAround(Quaternion eulerAnger)
    {
        RaycastHit[] result = Physics.RaycastAll(firePosition.transform.position, eulerAnger * transform.forward, RangeDistans, layer);
        if (result != null && result.Length > 0)
        {
            return result;
        }
        // Returns null rather than an empty array when nothing is hit; the callers check for null.
        return null;
    }
    private void AddToHash(RaycastHit hit)
    {
        if (hit.transform == null)
            return;
        Combat ec = hit.transform.GetComponent<Combat>();
        if (ec.IsDead() || ec.CanBeAttacked == false)
            return;
        EnemyControl ecCon = hit.transform.GetComponent<EnemyControl>();
        if (ecCon.unstoppable)
            return;
        ECHash.Add(ec);
    }
    private void CastSlowly()
    {
        foreach (Combat ec in ECHash)
        {
            // Reuses an NC effect child under OtherEffect when present, else instantiates the
            // frost prefab there; that effect object is handed to the debuff along with its
            // duration and level.
            Transform effs = ec.transform.Find("OtherEffect");
            Transform eff = effs.Find("NC");
            if (eff == null)
            {
                eff = GetEffect(effs).transform;
            }
            eff.gameObject.SetActive(true);
            SlowlyDebuffInfo info = new SlowlyDebuffInfo(slowlyDuration, slowlyLevel, "NC", this.gameObject, eff.gameObject);
            ec.AddSlowlyDebuff(info);
        }
    }
    private GameObject GetEffect(Transform target)
    {
        GameObject a = LevelManager.instance.GetPrefabInDict("Effects/Common/effect_hanshuang_buff");
        GameObject b = Instantiate(a, target, false);
        b.name = "NC";
        return b;
    }
    private void RestarCharge()
    {
        FullChargeEffect.SetActive(false);
        theEffect = false;
        delta = coolDown;
    }
    private void LostTarget()
    {
        FullChargeEffect.SetActive(false);
        theEffect = false;
        delta = coolDown;
    }
    public bool OnNCClick()
    {
        // Only the idle value -1 counts as full, so clicks while charging or while the spray runs
        // are refused.
        if (delta != -1)
            return false;
        StartCoroutine(YieldEnable());
        return true;
    }
}
