/*
 * A rechargeable pickup that counts down coolDown seconds, switching between charging,
 * about-to-finish and full visual states, and reports progress to MissionTipsIcon when that icon
 * targets this object. Once full, OnECClick grants EnergyCount energy to the player display and
 * the level, then restarts the charge.
 */
using UnityEngine;

public class EnergyCreator : InteractionObj
{
	[SerializeField]
	[Tooltip("充能完成特效")]
	private GameObject ChargeCompletedEffect;
	[SerializeField]
	[Tooltip("满充能状态")]
	private GameObject FullChargeEffect;
	[SerializeField]
	[Tooltip("正在充能状态")]
	private GameObject ChargeIngEffect;
	private bool NitrogenEffectIsRunning;
	private bool theEffect;
	private LayerMask layer;
	[SerializeField]
	[Tooltip("减速debuff的时长")]
	private int EnergyCount = 15;
	[SerializeField]
	protected float coolDown = 10;
	private float delta = -1;
	protected override void Start()
	{
		samScr = GameObject.Find("SAM").GetComponent<PlayerControl>();
		RestarCharge();
	}
	protected override void Update()
	{
		// delta is -1 when fully charged and idle; any non-negative value means charging. Progress
		// is 1 - delta/coolDown, e.g. 2.5 s left of 10 gives 0.75.
		if (delta >= 0)
		{
			delta -= Time.deltaTime;
			float value = 1 - delta / coolDown;
			if (MissionTipsIcon.Instance != null && (MissionTipsIcon.Instance.currTarget != null) && (MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID()))
			{
				MissionTipsIcon.Instance.SetValueImage(value);
			}
			// theEffect makes the completion effect switch on once, in the last 0.35 s of the
			// charge.
			if (!theEffect&&delta<=0.35f)
			{
				theEffect = true;
				ChargeCompletedEffect.SetActive(true);
			}
			if (delta <= 0)
			{
				delta = -1;
				FullChargeEffect.SetActive(true);
				ChargeIngEffect.SetActive(false);
				ChargeCompletedEffect.SetActive(false);
				if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && (MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID()))
				{
					MissionTipsIcon.Instance.SetValueImage(1);
				}
			}
		}
	}
	private void RestarCharge()
	{
		FullChargeEffect.SetActive(false);
		ChargeIngEffect.SetActive(true);
		theEffect = false;
		delta = coolDown;
	}
	private void LostTarget()
	{
		FullChargeEffect.SetActive(false);
		ChargeIngEffect.SetActive(true);
		theEffect = false;
		delta = coolDown;
	}
	public bool OnECClick()
	{
		// Returns false while still charging, since only the idle value -1 marks a full charge.
		if (delta != -1)
			return false;
		AudioController.Instance.SoundPlay(AudioName.GetEnegry, samScr.transform);
		samScr.DisplayEnergy(EnergyCount);
		LevelManager.instance.AddEnergy(EnergyCount);
		RestarCharge();
        return true;
	}
}
