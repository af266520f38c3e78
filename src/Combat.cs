/*
 * Tracks a unit's health, armor, attack range and cooldown, and its debuffs, and deals damage
 * between units. An attacker calls SendDamage, which forwards to the target's TakeDamage; that
 * method scales the damage by vulnerability and armor, updates Health and raises the hit and death
 * events. Each frame Update advances the attack cooldown and runs DebuffUpdate. DebuffUpdate works
 * out move speed from active slows and ends stuns, and reports both to other components on the
 * same GameObject through SendMessage("SetMoveSpeed") and SendMessage("SetDazed").
 * Damage-over-time debuffs run as coroutines that stop once their entry leaves DotDebuffList.
 * Start must run before slows are processed, because it caches the NavMeshAgent that DebuffUpdate
 * reads.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using System;
using Debug = UnityEngine.Debug;
// 战斗基类
public class Combat : MonoBehaviour
{
    /// <summary>
    /// Kept in step with targetCombat by the TargetObject setter, which looks the component up, or
    /// by SetTargetObject, which takes both from the caller.
    /// </summary>
    private GameObject targetObject = null;
    private Combat targetCombat;

    #region Public
    /// <summary>
    /// The hit, after-damage, after-hit and dodge events are attached through Add* methods that
    /// remove the handler before adding it, so a handler never runs twice. The dead, dead-skill and
    /// mode-position events are replaced outright by their Add* methods, so each holds at most the
    /// last handler given.
    /// </summary>
    public virtual event TakeDamageCallBack takeDamageCallBack = null;
    public virtual event DeadCallBack deadCallBack = null;
    public virtual event DeadSkillCallBack deadSkillCallBack = null;
    public virtual event AfterTakeDamageCallBack afterTakeDamageCallBack = null;
    public virtual event AfterHitCallBack afterHitCallBack = null;
    public virtual event DodgeAttackCallBack dodgeCallBack = null;
    public virtual event ModePositionCallBack modePositionDeletage = null;

    [SerializeField]
    [Tooltip("当前生命值")]
    public float health = 100;
    [SerializeField]
    [Tooltip("最大生命值")]
    public float origiHealth = 100;
    [SerializeField]
    [Tooltip("警戒范围")]
    public float alertDistance = 2f;
    [SerializeField]
    [Tooltip("攻击范围")]
    public float attackDistance = 0.2f;
    [SerializeField]
    [Tooltip("攻击角度(远)")]
    public float attackAngleL = 25;
    [SerializeField]
    [Tooltip("攻击角度(中)")]
    public float attackAngleM = 50;
    [SerializeField]
    [Tooltip("攻击角度(近)")]
    public float attackAngleS = 75;
    [SerializeField]
    [Tooltip("攻击间隔时间")]
    public float attackSpeed = 1.0f;
    [SerializeField]
    [Tooltip("最大攻击力")]
    public float attackMax = 14;
    [SerializeField]
    [Tooltip("护甲")]
    private ArmorValueType armor; 
    public ArmorValueType Armor
    {
        get { return armor; }
        set { armor = value; }
    }
    [SerializeField]
    [Tooltip("基础移速")]
    public float moveSpeed = 1f;
    [SerializeField]
    [Tooltip("可以被攻击的")]
    public bool canBeAttack = true;
    public bool CanBeAttacked
    {
        get { return canBeAttack; }
        set { canBeAttack = value; }
    }
    /// <summary>
    /// Multiplier on outgoing damage in SendDamage; this class never reassigns it, so it stays 1.
    /// </summary>
    private float EDLevel = 1f;
    /// <summary>
    /// Multiplier on incoming damage, applied before armor in TakeDamage and IfWillDie; this class
    /// never reassigns it.
    /// </summary>
    private float VulnerabilityLevel = 1f;
    public float AttackDistance
    {
        get { return attackDistance; }
        set { attackDistance = value; }
    }

    [SerializeField]
    private float currAttackDeltaTime;
    [SerializeField]
    [Tooltip("精英怪")]
    public bool IsElite = false;
    protected List<SlowlyDebuffInfo> SlowlyDebuffList;
    protected List<DotDebuffInfo> DotDebuffList;
    protected List<BodyTypeDebuffInfo> BodyTypeDebuffList;
    protected List<AttackDebuffInfo> AttackDebuffList;
    protected List<ArmorDebuffInfo> ArmorDebuffList;
    protected List<InvincibleDebuffInfo> InvincibleDebuffList;
    protected List<VulnerabilityDebuffInfo> VulnerabilityDebuffList;
    private float oriScale;
    private float currDazedTime;
    /// <summary>
    /// Total stun length. While it is non-zero, DebuffUpdate advances currDazedTime and ends the
    /// stun once currDazedTime passes it.
    /// </summary>
    private float DazedTime = 0f;

    [HideInInspector]
    public float AttackDistanM = 0;
    [HideInInspector]
    public float AttackDistanS = 0;

    #region Attack interface

    // 目标对象
    public GameObject TargetObject
    {
        get { return targetObject; }
        set {
            targetObject = value;
            if(value == null)
            {
                targetCombat = null;
            }
            else
            {
                targetCombat = targetObject.GetComponent<Combat>();
            }
        }
    }

    /// <summary>
    /// Sets both fields without calling GetComponent, so the caller must pass the Combat that
    /// belongs to go.
    /// </summary>
    public void SetTargetObject(GameObject go, Combat goCambat)
    {
        targetObject = go;
        targetCombat = goCambat;
    }

    // 目标对象的战斗组件
    public Combat TargetCombat
    {
        get { return targetCombat; }
    }

    // 当前生命值
    public float Health
    {
        get { return health; }
        // Clamps to the range 0 to origiHealth, so origiHealth must be set before raising health
        // above the old maximum.
        set
        {
            health = value;
            if (health < 0)
            {
                health = 0;
            }
            if (health > origiHealth)
            {
                health = origiHealth;
            }
        }
    }

    // 初始生命值
    public float OrigiHealth
    {
        get { return origiHealth; }
        // Never drops below the current health: setting 60 while health is 80 leaves the maximum
        // at 80.
        set
        {
            origiHealth = value;
            if (origiHealth < health)
            {
                origiHealth = health;
            }
        }
    }

    /// <summary>
    /// Writes both fields directly and skips the clamping in the Health and OrigiHealth setters, so
    /// hp above oriHp is kept as given.
    /// </summary>
    public void SetHealth(float hp, float oriHp)
    {
        health = hp;
        origiHealth = oriHp;
    }

    /// <summary>
    /// Scales both ranges by 30% of the size change. For example, scale 2 turns an alertDistance of
    /// 2 into 2 + 2 * 0.3 = 2.6. Scale 1 leaves them unchanged, and a scale below 1 shrinks them.
    /// Each call compounds on the current values.
    /// </summary>
    public void SetDistance(float scale)
    {
        alertDistance += alertDistance * ((scale-1) * 0.3f);
        attackDistance += attackDistance * ((scale-1) * 0.3f);
    }

    private float attackOri = 0;
    public float AttackOri
    {
        get { return attackOri; }
        set
        {
            attackOri = value;
        }
    }

    private float atkSpeedOri = 0;
    public float AtkSpeedOri
    {
        get { return atkSpeedOri; }
        set
        {
            atkSpeedOri = value;
        }
    }

    // 最大攻击力
    public float AttackMax
    {
        get { return attackMax; }
        set
        {
            attackMax = value;
            if (attackMax < 0)
            {
                attackMax = 0;
            }
        }
    }

    public float CurrDazedTime
    {
        get { return currDazedTime; }
        set
        {
            currDazedTime = value;
            if (currDazedTime < 0)
            {
                currDazedTime = 0;
            }
        }
    }

    // 警戒范围
    public float AlertDistance
    {
        get { return alertDistance; }
        set { alertDistance = value; }
    }

    // 当前攻击间隔时间
    public float CurrAttackDeltaTime
    {
        get { return currAttackDeltaTime; }
        set
        {
            currAttackDeltaTime = value;
            if (currAttackDeltaTime < 0)
            {
                currAttackDeltaTime = 0;
            }
        }
    }

    #endregion
    #endregion

    #region Unity lifecycle

    void Start()
    {
        // Starting the timer at attackSpeed lets the first attack pass CheckCanAttack at once
        // instead of waiting a full interval.
        CurrAttackDeltaTime = attackSpeed;
        // Throws if no object is tagged MainCamera, because GetComponent is called on the result
        // without a check.
        GameObject tCamera = GameObject.FindGameObjectWithTag("MainCamera");
        cam = tCamera.GetComponent<Camera>();

        agent = gameObject.GetComponent<NavMeshAgent>();
        oriScale = this.transform.localScale.y;
        // Keeps the starting attack and attack interval so that later changes to AttackMax or
        // attackSpeed can be measured against them.
        attackOri = AttackMax;
        atkSpeedOri = attackSpeed;

        AttackDistanM = AttackDistance * 0.66f;
        AttackDistanS = AttackDistance * 0.33f;
    }

    void Update()
    {
        // This class never resets the timer after an attack; it only counts up here.
        CurrAttackDeltaTime += Time.deltaTime;
        DebuffUpdate();
    }
    #endregion

    #region public methods
    public virtual void SendDamage(float attackMax, bool cantKill=true, bool ignoreArmor=false, bool AOE=false, GameObject tarObj=null, Combat tarCom=null)
    {
        // Explicit tarObj and tarCom override the stored target. Each one falls back separately,
        // so a caller that passes only one of them gets a mix of the given and the stored target.
        GameObject targetObject = tarObj == null ? TargetObject : tarObj;
        Combat targetCombat = tarCom == null ? TargetCombat : tarCom;

        if (targetObject != null && targetCombat != null)
        {
            float damage = attackMax*EDLevel;
            // Passes the attacker's flags on unchanged. The target can still ignore the hit if it
            // is invulnerable or already dead.
            targetCombat.TakeDamage(this.gameObject, damage, cantKill, ignoreArmor, AOE);

            if (afterHitCallBack != null)
            {
                // Fires after every TakeDamage call, whether or not the target actually lost
                // health.
                afterHitCallBack(this.gameObject, targetObject);
            }
        }
    }

    public virtual void Die(GameObject attacker, bool silence = false)
    {
        // Uses the clamping setter. Unlike TakeDamage, it does not check whether the unit was
        // already dead, so calling it twice raises the death events twice.
        Health = 0;
        if (deadSkillCallBack != null&&!silence)
        {
            deadSkillCallBack(this.gameObject, attacker);
        }
        if (deadCallBack != null)
        {
            deadCallBack(this.gameObject, attacker);
        }
    }

    /// <summary>
    /// Predicts a kill using whole-number damage and its own armor factors (0.9, 0.7 and 0.5),
    /// which are separate from the ones TakeDamage applies. For example, 25 damage against Medium
    /// armor gives (int)(0.7 * 25) = 17, so a unit at 17 health returns true.
    /// </summary>
    public bool IfWillDie(int damage)
    {
        if (!CanBeAttacked)
            return false;

        damage =(int) (damage * VulnerabilityLevel);
        if (Armor == ArmorValueType.Low)
        {
            damage =(int) (0.9 * damage);
        }
        else if (Armor == ArmorValueType.Medium)
        {
            damage = (int)(0.7 * damage);
        }
        else if (Armor == ArmorValueType.Hight)
        {
            damage = (int)(0.5 * damage);
        }

        float hpNext = Health;
        hpNext -= damage;
        if (hpNext <= 0)
        {
            return true;
        }
        return false;
    }
    // 扣除生命值
    public virtual void TakeDamage(GameObject attacker, float damage, bool cantKill=true, bool ignoreArmor=false, bool AOE=false, bool ignoreCanBeAttack=false)
    {
        // A dead unit, meaning Health of 0 or less, takes no further hits. This also stops the
        // death events from firing a second time.
        if (!CanBeAttacked && !ignoreCanBeAttack)
            return;
        if (Health <= 0)
        {
            return;
        }
        damage =damage* VulnerabilityLevel;
		// With Low, Medium or Hight armor the damage is cut to 60%, 50% or 40%. For example, 100
		// damage against Medium armor becomes 50. Any other armor value leaves the damage
		// unchanged.
		if (!ignoreArmor)
		{
			if (Armor == ArmorValueType.Low)
			{
				damage = 0.6f * damage;
			}
			else if (Armor == ArmorValueType.Medium)
			{
				damage = 0.5f * damage;
			}
			else if (Armor == ArmorValueType.Hight)
			{
				damage = 0.4f * damage;
			}
		}

        // Raised before any health is removed, and only when an attacker is known.
        if (takeDamageCallBack != null && attacker != null)
        {
            takeDamageCallBack(this.gameObject, attacker);
        }

        // Checked again because the hit handler above may have made the unit invulnerable; in that
        // case the hit is dropped.
        if (!CanBeAttacked && !ignoreCanBeAttack)
            return;

        // When cantKill is true, health is simply reduced and can reach 0. When it is false,
        // health is held at 1 or more, so the hit cannot kill.
        if (cantKill)
        {
            Health -= damage;
        }
        else
        {
            Health = Mathf.Clamp(Health - damage, 1, float.PositiveInfinity);
        }

        // Reports the damage after vulnerability and armor, not the health actually lost; with the
        // clamp at 1, the health lost can be less.
        if (afterTakeDamageCallBack != null)
            afterTakeDamageCallBack(this.gameObject, attacker, damage);
        // Both death events fire here, with no silence option unlike Die.
        if (Health <= 0)
        {
            if (deadSkillCallBack != null)
            {
                deadSkillCallBack(this.gameObject, attacker);
            }
            if (deadCallBack != null)
            {
                deadCallBack(this.gameObject, attacker);
            }
        }
    }

    private void DodgeAttack(GameObject attacker)
    {
        if (dodgeCallBack != null)
        {
            dodgeCallBack(this.gameObject, attacker);
        }
    }
    #endregion

    #region Callback
    private void OnDestroy()
    {

    }

    /// <summary>
    /// Removing the handler before adding it makes repeated registration harmless.
    /// </summary>
    public void AddBeHittedCallBack(TakeDamageCallBack cb)
    {
        takeDamageCallBack -= cb;
        takeDamageCallBack += cb;
    }

    /// <summary>
    /// Clears every earlier handler, so only cb remains.
    /// </summary>
    public void AddDeadCallBack(DeadCallBack cb)
    {
        deadCallBack = null;
        deadCallBack += cb;
    }

    public void AddDeadSkillCallBack(DeadSkillCallBack cb)
    {
        deadSkillCallBack = null;
        deadSkillCallBack += cb;
    }

    public void AddAfterTakeDamageCallBack(AfterTakeDamageCallBack cb)
    {
        afterTakeDamageCallBack -= cb;
        afterTakeDamageCallBack += cb;
    }

    public void AddAfterHitCallBack(AfterHitCallBack cb)
    {
        afterHitCallBack -= cb;
        afterHitCallBack += cb;
    }

    public void AddDodgeCallBack(DodgeAttackCallBack cb)
    {
        dodgeCallBack -= cb;
        dodgeCallBack += cb;
    }

    public void RemoveAfterTakeDamageCallBack(AfterTakeDamageCallBack cb)
    {
        afterTakeDamageCallBack -= cb;
    }

    public void AddModePositionCallBack(ModePositionCallBack cb)
    {
        modePositionDeletage = null;
        modePositionDeletage += cb;
    }

    /// <summary>
    /// Returns Vector3.zero when no provider is registered.
    /// </summary>
    public Vector3 GetModePosition()
    {
        if (modePositionDeletage != null)
        {
            return modePositionDeletage();
        }
        return Vector3.zero;
    }

    // 判断是否进入警戒范围
    public bool IsInAlertkRange(Combat targetCombat)
    {
        if (targetCombat == null)
        {
            return false;
        }
        // Inclusive test: a target at exactly alertDistance counts as in range.
        if (Vector3.Distance(transform.position, targetCombat.transform.position) <= alertDistance)
        {
            return true;
        }
        return false;
    }

    // 判断是否进入攻击范围
    public bool IsInAttackRange(Combat targetCombat)
    {
        if (targetCombat == null)
        {
            return false;
        }
        float distance = Vector3.Distance(transform.position, targetCombat.transform.position);
        if (distance <= AttackDistance)
        {
            return true;
        }
        return false;
    }

    // 是否可以攻击
    public bool CheckCanAttack(Combat targetCombat)
    {
        if (targetCombat == null)
        {
            return false;
        }
        if (CurrAttackDeltaTime < attackSpeed)
        {
            return false;
        }
        if (!IsInAttackRange(targetCombat))
        {
            return false;
        }
        if (this.TargetIsDead(targetCombat))
        {
            return false;
        }
        if (!targetCombat.CanBeAttacked)
        {
            return false;
        }
        return true;
    }

    // 是否可以攻击
    public bool CheckCanAttackWithOutAtkSpeed(Combat targetCombat)
    {
        if (targetCombat == null)
        {
            return false;
        }
        if (!IsInAttackRange(targetCombat))
        {
            return false;
        }
        if (this.TargetIsDead(targetCombat))
        {
            return false;
        }
        if (!targetCombat.CanBeAttacked)
        {
            return false;
        }
        return true;
    }
    #endregion

    #region tools

    // 是否死亡
    public bool IsDead()
    {
        if (Health <= 0)
        {
            return true;
        }
        return false;
    }

    // 是否死亡
    public bool TargetIsDead(Combat targetCombat)
    {
        if (targetCombat == null)
        {
            return true;
        }
        if (targetCombat.Health <= 0)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region CachCombat
    protected Camera cam;
    protected NavMeshAgent agent;

    #endregion
    #region delgate
    public delegate void TakeDamageCallBack(GameObject sender, GameObject attacker);
    public delegate void DeadCallBack(GameObject sender, GameObject attacker);
    public delegate void DeadSkillCallBack(GameObject sender, GameObject attacker);
    public delegate void AfterTakeDamageCallBack(GameObject sender, GameObject attacker, float damage);
    public delegate void AfterHitCallBack(GameObject SenderObj, GameObject TargetObj);
    public delegate void DodgeAttackCallBack(GameObject sender, GameObject attacker);
    public delegate Vector3 ModePositionCallBack();
    #endregion
    #region debuff function
    /// <summary>
    /// With isUpdate set, an existing slow from the same caster gets the new level and duration,
    /// and its timer restarts. Otherwise any slow from that caster is replaced, so each caster has
    /// at most one slow.
    /// </summary>
    public void AddSlowlyDebuff(SlowlyDebuffInfo info)
    {
        if (SlowlyDebuffList == null)
            SlowlyDebuffList = new List<SlowlyDebuffInfo>();
        if (info.isUpdate)
        {
            var b = SlowlyDebuffList.Find(p => p.caster == info.caster);
            if (b != null)
            {
                b.slowlyLevel = info.slowlyLevel;
                b.slowlyTime = info.slowlyTime;
                b.currTime = 0;
                return;
            }
        }
        SlowlyDebuffList.RemoveAll(p => p.caster == info.caster);
        SlowlyDebuffList.Add(info);
    }

    public void RefreshSlowlyDebuff(string name, GameObject caster)
    {
        if (SlowlyDebuffList == null)
            SlowlyDebuffList = new List<SlowlyDebuffInfo>();

        // Matches on both name and caster instance, and only resets the timer; the level and
        // duration stay as they were.
        var b = SlowlyDebuffList.Find(p => p.name.Equals(name) && p.caster != null && p.caster.GetInstanceID() == caster.GetInstanceID());
        if (b == null)
        {
            Debug.Log("Null");
            return;
        }
        b.currTime = 0;
        Debug.Log("Refresh");
    }


    public void AddDazedDebuff(DazedDebuffInfo info)
    {
        // Stun time adds up but is capped at 5 seconds. For example, 4 seconds plus 3 gives 5.
        // currDazedTime is not reset, so a new stun during an existing one extends the remaining
        // time instead of restarting it.
        DazedTime = Mathf.Clamp(DazedTime += info.dazedTime, 0, 5);
        SendMessage("SetDazed", true);
    }

    public void AddDotDebuff(DotDebuffInfo info)
    {
        if (DotDebuffList == null)
            DotDebuffList = new List<DotDebuffInfo>();

        // A stacking dot from the same caster adds one stack up to stackCount, and its tick damage
        // becomes stacks times the base damage. For example, base 5 with a cap of 3 gives 10, then
        // 15, then stays at 15. dotTime is reset, and the running coroutine sees these changes
        // because it holds the same object.
        if (info.IsStack)
        {
            var a = DotDebuffList.Find(p => p.caster == info.caster);
            if (a != null)
            {
                if (a.currStackCount < info.stackCount)
                {
                    a.currStackCount += 1;
                }
                a.dotDamage = a.currStackCount * info.dotDamage;
                a.dotTime = info.dotTime;
                return;
            }
        }
        // A dot from the same caster is replaced. The old coroutine exits at its next tick because
        // its entry is no longer in the list.
        DotDebuffList.RemoveAll(p => p.caster == info.caster);
        DotDebuffList.Add(info);
		StartCoroutine(DotDamage (info));
	}

    public void AddArmorDebuff(ArmorDebuffInfo info)
    {
        if (ArmorDebuffList == null)
            ArmorDebuffList = new List<ArmorDebuffInfo>();

        // Only the first debuff with a given name counts. The armor shift applies only if the
        // resulting enum value is between 0 and 3. The entry is still recorded when the shift is
        // out of range.
        if (ArmorDebuffList.Find(p => p.name == info.name) != null)
            return;
        ArmorDebuffList.Add(info);
        int temp = (int)Armor + info.level;
        if (temp <= 3 && temp >= 0)
        {
            Armor = (ArmorValueType)((int)Armor + info.level);
        }
    }

    public void AddInvincibleDebuff(InvincibleDebuffInfo info)
    {
        if (InvincibleDebuffList == null)
            InvincibleDebuffList = new List<InvincibleDebuffInfo>();

        // Any active invincible entry makes the unit unattackable. Duplicate names are ignored, so
        // one RemoveInvincibleDebuff call with that name clears it.
        if (InvincibleDebuffList.Find(p => p.name == info.name) == null)
        {
            InvincibleDebuffList.Add(info);
            CanBeAttacked = false;
        }

    }
    
    public void RemoveInvincibleDebuff(string Name)
    {
        InvincibleDebuffList.RemoveAll(p => p.name == Name);
        // Attackability comes back only when no invincible entries remain.
        if (InvincibleDebuffList.Count == 0)
        {
            CanBeAttacked = true;
        }
    }

    public void RemoveSlowlyDebuff(string Name)
    {
        SlowlyDebuffList.RemoveAll(p => p.name == Name);
        // When the last slow is removed, the base speed is restored here, because DebuffUpdate
        // skips an empty list.
        if (SlowlyDebuffList.Count == 0)
        {
            SendMessage("SetMoveSpeed", moveSpeed);
        }
    }
    public void RemoveDotDebuff(string Name)
    {
        // The matching coroutines notice the removal at their next tick and stop without dealing
        // that tick.
        DotDebuffList.RemoveAll(p => p.name == Name);
    }

	/// <summary>
	/// Ticks ignore armor. info.canKill is passed as TakeDamage's cantKill argument. With
	/// firstDamage set there is an immediate hit, then one hit per dotInterval while dotTime stays
	/// positive. For example, dotTime 3 and interval 1 give the first hit plus three ticks.
	/// </summary>
	IEnumerator DotDamage(DotDebuffInfo info)
	{
		if (info.firstDamage)
		{
			TakeDamage(info.caster, info.dotDamage, info.canKill, true);
		}

		while (info.dotTime > 0)
		{
			yield return Yielders.GetWaitForSeconds(info.dotInterval);
			if (!DotDebuffList.Contains(info))
				break;
			TakeDamage(info.caster, info.dotDamage, info.canKill, true);
			info.dotTime -= info.dotInterval;
		}
		DotDebuffList.Remove(info);
		// The shared visual effect is hidden only when no remaining dot uses the same effect
		// object.
		if (info.effect != null)
		{
			var temp = DotDebuffList.FindAll(p => p.effect != null && p.effect.GetInstanceID() == info.effect.GetInstanceID());
			if (temp.Count == 0)
				info.effect.SetActive(false);
		}
		info = null;
	}

    /// <summary>
    /// The typeName string picks which list to search. The Armor case ignores Name and reports
    /// whether any armor debuff exists. An unknown typeName returns false.
    /// </summary>
    public bool HaveSomeDebuff(string Name, string typeName)
    {
        bool result = false;
        switch (typeName)
        {
            case "SlowlyDebuffInfo":
                if (SlowlyDebuffList == null)
                    SlowlyDebuffList = new List<SlowlyDebuffInfo>();
                result = SlowlyDebuffList.Find(p => p.name == Name)!=null;
                break;
            case "InvincibleDebuffInfo":
                if (InvincibleDebuffList == null)
                    InvincibleDebuffList = new List<InvincibleDebuffInfo>();
                result = InvincibleDebuffList.Find(p => p.name == Name) != null;
                break;
            case "DotDebuffInfo":
                if (DotDebuffList == null)
                    DotDebuffList = new List<DotDebuffInfo>();
                result = DotDebuffList.Find(p => p.name == Name) != null;
                break;
            case "ArmorDebuffInfo":
                if (ArmorDebuffList == null)
                    ArmorDebuffList = new List<ArmorDebuffInfo>();
                result = ArmorDebuffList.Count != 0;
                break;
        }
        return result;
    }


    void DebuffUpdate()
    {
        if (SlowlyDebuffList != null)
        {
            if (SlowlyDebuffList.Count != 0)
            {
                // temp is the speed factor. A slow of level exactly 1 stops the unit completely
                // (factor 0). Otherwise only the largest positive level and the most negative
                // level count.
                float temp = 1;
                float currspeed = agent.speed;
                bool Stopboom = false;
                var minustemp = 0f;
                var raisetemp = 0f;
                for (int i = 0; i < SlowlyDebuffList.Count; i++)
                {
                    SlowlyDebuffList[i].currTime += Time.deltaTime;
                    // An expired slow is removed here; its effect is hidden only if no other slow
                    // still shares it.
                    if (SlowlyDebuffList[i].currTime > SlowlyDebuffList[i].slowlyTime)
                    {
                        var info = SlowlyDebuffList[i];
                        SlowlyDebuffList.Remove(info);
                        if (info.effect != null)
                        {
                            var temp1 = SlowlyDebuffList.FindAll(p => p.effect != null && p.effect.GetInstanceID() == info.effect.GetInstanceID());
                            if (temp1.Count == 0)
                                info.effect.SetActive(false);
                        }
                    }
                    else
                    {
                        if (SlowlyDebuffList[i].slowlyLevel == 1)
                        {
                            Stopboom = true;
                            temp = 0.0f;
                            break;
                        }
                        else
                        {
                            if (SlowlyDebuffList[i].slowlyLevel > 0 && SlowlyDebuffList[i].slowlyLevel > raisetemp)
                            {
                                raisetemp = SlowlyDebuffList[i].slowlyLevel;
                            }
                            else if (SlowlyDebuffList[i].slowlyLevel < 0 && SlowlyDebuffList[i].slowlyLevel < minustemp)
                            {
                                minustemp = SlowlyDebuffList[i].slowlyLevel;
                            }
                        }
                    }
                }
                if (!Stopboom)
                {
                    // For example, levels 0.4 and -0.5 give 1 - 0.4 + 0.5 = 1.1 times moveSpeed.
                    // The result is limited to between 0.3 and 3 times moveSpeed.
                    temp = Mathf.Clamp(temp - raisetemp - minustemp, 0.3f, 3f);
                }
                float newSpeed = (temp) * moveSpeed;
                // The speed is sent only when it differs from the agent's current speed. A
                // component on this GameObject must handle SetMoveSpeed, because SendMessage by
                // default logs an error when nothing receives it.
                if (currspeed != newSpeed)
                {
                    SendMessage("SetMoveSpeed", newSpeed);
                }
            }
        }

        if (DazedTime != 0)
        {
            CurrDazedTime += Time.deltaTime;
            // Once the stun time is used up, both timers reset and SetDazed(false) is sent to the
            // components on this GameObject.
            if (CurrDazedTime > DazedTime)
            {
                CurrDazedTime = 0;
                DazedTime = 0;
                SendMessage("SetDazed", false);
            }
        }
    }
    #endregion
}

/// <summary>
/// Slow entry; currTime counts up in DebuffUpdate until it passes slowlyTime. A slowlyLevel of 1
/// stops the unit, a positive level slows it and a negative level speeds it up.
/// </summary>
public class SlowlyDebuffInfo
{
    // 来源
    public string name;
    public GameObject caster;
    public GameObject effect;
    public float currTime;
    public float slowlyTime;
    public float slowlyLevel;
    public bool isUpdate;
    public SlowlyDebuffInfo(float Time, float Level,string Name,GameObject Caster,GameObject Effect=null, bool needUpdate=false)
    {
        slowlyTime = Time;
        slowlyLevel = Level;
        name = Name;
        caster = Caster;
        effect = Effect;
        isUpdate = needUpdate;
    }
}

/// <summary>
/// Only dazedTime is read by AddDazedDebuff.
/// </summary>
public class DazedDebuffInfo
{
    public string name;
    public GameObject caster;
    public float dazedTime;

    public DazedDebuffInfo(float time,string Name, GameObject Caster)
    {
        dazedTime = time;
        name = Name;
        caster = Caster;
    }
}

/// <summary>
/// dotTime is the remaining duration and is reduced by dotInterval on each tick. currStackCount
/// starts at 1 and grows through AddDotDebuff up to stackCount.
/// </summary>
public class DotDebuffInfo
{
    // 来源
    public string name;
    public GameObject caster;
    public float dotTime;
    public float dotInterval;
    public float dotDamage;
    public bool firstDamage;
    public bool canKill;
    public bool IsAOE;
    public bool IsStack;
    public int stackCount;
    public int currStackCount=1;
    public GameObject effect;

    public DotDebuffInfo(float time,float interval,float damage,string Name, GameObject Caster, bool FirstDamage=true,bool CanKill=true,bool AOE=false,bool isStack=false,int count=0,GameObject e=null)
    {
        dotTime = time;
        dotInterval = interval;
        dotDamage = damage;
        name = Name;
        caster = Caster;
        firstDamage = FirstDamage;
        canKill = CanKill;
        IsAOE = AOE;
        IsStack = isStack;
        stackCount = count;
        effect = e;
    }
}

public class BodyTypeDebuffInfo
{
    // 来源
    public string name;
    public GameObject caster;
    public float currTime;
    public float debuffTime;
    public float level;

    public BodyTypeDebuffInfo(float time,float Level, string Name, GameObject Caster)
    {
        debuffTime = time;
        level = Level;
        name = Name;
        caster = Caster;
    }
}
public class AttackDebuffInfo
{
    // 来源
    public string name;
    public GameObject caster;
    public float currTime;
    public float debuffTime;
    public float level;

    public AttackDebuffInfo(float time, float Level, string Name, GameObject Caster)
    {
        debuffTime = time;
        level = Level;
        name = Name;
        caster = Caster;
    }
}

public class VulnerabilityDebuffInfo
{
    // 来源
    public string name;
    public GameObject caster;
    public float currTime;
    public float debuffTime;
    public float level;

    public VulnerabilityDebuffInfo(float time,float Level, string Name, GameObject Caster)
    {
        debuffTime = time;
        level = Level;
        name = Name;
        caster = Caster;
    }
}

/// <summary>
/// level is added to the armor enum's integer value by AddArmorDebuff.
/// </summary>
public class ArmorDebuffInfo
{
    // 来源
    public string name;
    public GameObject caster;
    public int level;

    public ArmorDebuffInfo(int Level, string Name, GameObject Caster)
    {
        level = Level;
        name = Name;
        caster = Caster;
    }
}

/// <summary>
/// Identified by name; any active entry keeps the owner unattackable.
/// </summary>
public class InvincibleDebuffInfo
{
    // 来源
    public string name;
    public GameObject caster;

    public InvincibleDebuffInfo(string Name, GameObject Caster)
    {
        name = Name;
        caster = Caster;
    }
}
