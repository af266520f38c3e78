/*
 * Runs a timed strike area in front of the owner. Cast aims the owner and the skill at the target,
 * then YieldEnable shows the effect, enables the box collider for a window, disables it and hides
 * the object. Enemies that enter during that window take power1 and get a pooled hit effect at
 * their model position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillA : SkillInstance
{
    private LayerMask layer;

    private List<GameObject> hitEffList;
    private GameObject hitEffectPrefab;
    private BoxCollider boxCollider;

    /// <summary>
    /// Seconds between disabling the collider and hiding the object, giving the closing animation
    /// time to play.
    /// </summary>
    [SerializeField]
    private float CloseTime = 0.5f;

    public override void Init(SkillDataConfig data, GameObject sam, float samOriDamage, SkillMoudle moudle, int UIIndex)
    {
        base.Init(data, sam, samOriDamage, moudle, UIIndex);
        layer = LayerMask.GetMask("Enemy");
        hitEffList = new List<GameObject>();
        hitEffectPrefab = LevelManager.instance.GetPrefabInDict("Prefabs/Sam/HeroSkillAHit");
        boxCollider = transform.GetComponent<BoxCollider>();

        Transform t = transform.Find("BulletEffect");
        if (t != null)
        {
            this.entityTransform = t.gameObject;
        }
    }

    public override void Cast(Vector3 dir, Vector3 targetPosition, Vector3 beforePosition)
    {
        //enable it
        sam.transform.LookAt(targetPosition);
        transform.position = sam.transform.position;
        transform.rotation = sam.transform.rotation;
        // Levels the target to the skill's own height so LookAt only turns it horizontally.
        targetPosition.y = transform.position.y;
        transform.LookAt(targetPosition);
        gameObject.SetActive(true);
        moudle.StartCoolDown(UIIndex);

        //Sound
        AudioController.Instance.SoundPlay(AudioName.SkillAShoot, sam.transform);

        StartCoroutine(YieldEnable());
    }

    /// <summary>
    /// Total active time is readyTime + deadTime + CloseTime. With the default values 0.25 + 1.5 +
    /// 0.5, the object hides 2.25 s after Cast, and the collider can only hit during the middle 1.5
    /// s.
    /// </summary>
    IEnumerator YieldEnable()
    {
        if (entityTransform != null)
        {
            entityTransform.SetActive(true);
        }
        //wait bullet animation.
        yield return Yielders.GetWaitForSeconds(readyTime);
        //active collider.
        boxCollider.enabled = true;

        //wait for end.
        yield return Yielders.GetWaitForSeconds(deadTime);
        //deactive collider.
        boxCollider.enabled = false;

        //end animation.
        yield return Yielders.GetWaitForSeconds(CloseTime);
        if (entityTransform != null)
        {
            entityTransform.SetActive(false);
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike the base version, this ignores the running flag, so hits are limited only by the
    /// collider window. An enemy that leaves and re-enters is damaged again.
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            var x = other.GetComponent<Combat>();
            if (x.CanBeAttacked && !x.IsDead())
            {
                x.TakeDamage(sam, power1);
                {
                    SetHitEffect(x.GetModePosition());

                    AudioController.Instance.SoundPlay(AudioName.SkillAHit, other.transform);
                }
            }
        }
    }

    private void HitWall()
    {
        AfterHit();
    }

    private void SetHitEffect(Vector3 position)
    {
        if (hitEffectPrefab == null)
            return;

        // Reuses the first inactive effect in the pool. A new one is created only when every
        // existing effect is still active.
        GameObject obj = hitEffList.Find(x => !x.activeInHierarchy);
        if (obj == null)
            obj = CreateHitEffect();

        obj.transform.position = position;
        obj.SetActive(true);
    }

    private GameObject CreateHitEffect()
    {
        GameObject obj = Instantiate(hitEffectPrefab, LevelManager.instance.transform);
        obj.name = obj.name.Replace("(Clone)", string.Empty);
        hitEffList.Add(obj);
        return obj;
    }

}
