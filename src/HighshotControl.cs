/*
 * Lobs a shell at the current target along an arc and spawns a blast where it lands. SendBullet
 * fires only when the shell is inactive, no Blast object exists and the combat check passes; it
 * then picks a jump height and flight speed from three distance bands based on the sphere
 * collider's radius and starts ShootBullet. ShootBullet tweens X and Z straight to the target
 * while a two-step Y sequence rises and falls. The blast carries the damage, and the shell is
 * hidden after a 0.5 s pause plus the flight time.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HighshotControl : TowerControl
{
    /// <summary>
    /// 爆炸Prefab
    /// </summary>
    public GameObject FireBlastPrefab;
    /// <summary>
    /// 抛物线曲线X
    /// </summary>
    public AnimationCurve curve;
    /// <summary>
    /// 抛物线曲线Y
    /// </summary>
    public AnimationCurve curveY;
    /// <summary>
    /// 抛物线曲线Y2
    /// </summary>
    public AnimationCurve curveY2;

    private GameObject Blast;
    private Tweener upTweener;

    float lowLimit;
    float midLimit;
    [SerializeField]
    private float JumpPower1;
    [SerializeField]
    private float JumpPower2;
    [SerializeField]
    private float JumpPower3;
    [SerializeField]
    private float flySpeed1;
    [SerializeField]
    private float flySpeed2;
    [SerializeField]
    private float flySpeed3;
    private float currJP;
    private float currSP;
    protected override void Start()
    {
        base.Start();
        // The fire point's first child is the muzzle flash and its second the shell.
        muzzleEffect = firePosition.GetChild(0).gameObject;
        bullet = firePosition.GetChild(1);
        // Bands split at 2/5 and 4/5 of the radius, e.g. radius 10 gives 4 and 8, so a target at
        // distance 6 uses JumpPower2 and flySpeed2.
        lowLimit = sphereCollider.radius * 2 / 5;
        midLimit = lowLimit * 2;
    }

    public override void SendBullet(Combat tc)
    {
        if (bullet == null || !bullet.gameObject.activeInHierarchy)
        {
            // Blast == null also holds once the previous blast object has been destroyed, since
            // Unity reports destroyed objects as null.
            if (Blast == null && combat.CheckCanAttack(tc))
            {

                bullet.transform.position = firePosition.position;
                LookAt();
                combat.CurrAttackDeltaTime = 0;
                muzzleEffect.gameObject.SetActive(true);
                //计算距离
                float distance = Vector3.Distance(transform.position, combat.TargetObject.transform.position);
                if (distance < lowLimit)
                {
                    currJP = JumpPower1;
                    currSP = flySpeed1;
                }
                
                else if(distance < midLimit)
                {
                    currJP = JumpPower2;
                    currSP = flySpeed2;
                }else{
                    currJP = JumpPower3;
                    currSP = flySpeed3;
                }
                // Flight time grows with distance, e.g. 6 units at speed 3 takes 2 s.
                float duartion = distance / currSP;
                animator.SetBool("Run", true);
                StartCoroutine(ShootBullet(0.5f, duartion));

                AudioController.Instance.SoundPlay(AudioName.highshotlasergun_shoot , transform);
            }
        }
    }

    /// <summary>
    /// 获取Body层级
    /// </summary>
    public override void GetBody()
    {
        Body1 = transform.Find("Body1").gameObject;
        Body2 = transform.Find("Body2").gameObject;
        Body3 = transform.Find("Body3").gameObject;
        currFire = transform.Find("Fire");
    }

    public override void LevelUp()
    {
        currLv += 1;
        SetBuildValue(currLv);
        obs.enabled = true;
        if (currLv == 2)
        {
            Body1.SetActive(false);
            Body2.SetActive(true);
        }
        else if (currLv == 3)
        {
            Body2.SetActive(false);
            Body3.SetActive(true);
        }
    }

    IEnumerator ShootBullet(float time,float duration)
    {
        bullet.gameObject.SetActive(true);
        if (combat.TargetObject != null)
        {
            // The target position is read once, so the shell lands where the target stood when it
            // fired.
            var pos = combat.TargetObject.transform.position;
            bullet.transform.DOMoveX(pos.x, duration).SetEase(curve);
            bullet.transform.DOMoveZ(pos.z, duration).SetEase(curve).OnComplete(() =>
            {
                AudioController.Instance.SoundPlay(AudioName.highshotlasergun_hit , bullet.transform);
                //造成伤害
                //特效爆炸
                Blast = Instantiate(FireBlastPrefab, bullet.transform.position, Quaternion.identity);
                var bs = Blast.GetComponent<Blast>();
                bs.maxDamage = combat.AttackMax;
            });
            var topY = pos.y + currJP;
            var bottomY = pos.y + 0.5f;
            Sequence sq = DOTween.Sequence();
            // Y peaks currJP above the target halfway through the flight, then drops to 0.5 above
            // it at the end.
            sq.Append(bullet.transform.DOMoveY(topY, duration / 2).SetEase(curveY)).Append(bullet.transform.DOMoveY(bottomY, duration / 2).SetEase(curveY2));
        }
        yield return Yielders.GetWaitForSeconds(time+duration);
        bullet.gameObject.SetActive(false);
    }
}
