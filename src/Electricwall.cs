/*
 * Damages every enemy crossing the line between two anchor transforms at a fixed interval. Start
 * caches the segment length, direction and Enemy layer mask once, then launches an endless
 * coroutine that raycasts along that segment, damages each live, attackable hit and shows a hit
 * effect on it. Update only draws the ray in the editor.
 */
using UnityEngine;

public class Electricwall : MonoBehaviour {
    [Tooltip("击中特效预制件")]
    public GameObject hitEffectPrefab;
    public Transform Apex1;
    public Transform Apex2;
    [Tooltip("伤害")]
    public int damage = 5;
    [Tooltip("电击间隔")]
    public float interval = 0.25f;

    private float ApesDistance;
    private LayerMask mask;
    private Vector3 castDir;

    private void Start()
    {
        // Cached once, so moving Apex1 or Apex2 after Start does not change the damage line.
        ApesDistance = Vector3.Distance(Apex1.position, Apex2.position);
        mask = LayerMask.GetMask("Enemy");
        castDir = Apex2.position - Apex1.position;

        StartCoroutine(CastElectricAttack());
    }

    private void Update()
    {
        Debug.DrawLine(Apex1.position + Vector3.up, Apex1.position + Vector3.up + castDir, Color.yellow);
    }

    System.Collections.IEnumerator CastElectricAttack()
    {
        while (true) {
            yield return Yielders.GetWaitForSeconds(interval);

            // The cast starts one unit above Apex1 and runs the apex distance along castDir,
            // covering the segment to just above Apex2; with defaults, 5 damage every 0.25 s gives
            // 20 per second to each enemy on the line.
            RaycastHit[] result = Physics.RaycastAll(Apex1.position + Vector3.up, castDir, ApesDistance, mask);
            if (result.Length > 0) {

                for (int i = 0; i < result.Length; i++) {
                    if (result[i].transform == null)
                        continue;
                    Combat ec = result[i].transform.GetComponent<Combat>();
                    if (ec.IsDead() || ec.CanBeAttacked == false)
                        continue;
                    ec.TakeDamage(this.gameObject, damage, true, false, false, false);

                    // Reuses an existing ElectricHit child under OtherEffect and only instantiates
                    // one when absent, so repeated hits don't pile up copies.
                    Transform effs = ec.transform.Find("OtherEffect");
                    Transform eff = effs.Find("ElectricHit");
                    if (eff == null) {
                        eff = GetEffect(effs).transform;
                    }
                    eff.gameObject.SetActive(true);
                    DestorySelf self = eff.GetComponent<DestorySelf>();
                    self.Recycle(0.55f, result[i].transform);
                }
            }
        }
    }

    private GameObject GetEffect(Transform target)
    {
        GameObject a = Instantiate(hitEffectPrefab, target, false);
        ScriptHelper.LocalReset(a.transform);
        a.name = "ElectricHit";
        return a;
    }
}
