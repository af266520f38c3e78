/*
 * Runs the hero's two equipped skills and the shop items used during a level. Init stores each
 * skill's data, builds a SkillInstance or a passive or attack hook for it, creates the aiming
 * pointer it needs and sets its cooldown. The pointer methods share currTr and follow:
 * ReadyMovePointer shows a pointer, Update keeps it on the hero, MoveArrow aims it at the floor
 * under the cursor, IsValidPointer reads its Head, and ClosePointer parks it again. Cooldowns for
 * UI slots 1 and 2 count down in delta1 and delta2, with -1 meaning ready, and are mirrored to
 * GameUISkillWindow. Shop items arrive as a global UseShopItem message, run as coroutines, and are
 * then tracked and consumed.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.AI;

/// <summary>
/// Subscribes to UseShopItem through QMsgDispatcher in Init, unsubscribes in OnDestroy, and sends
/// ShopItemConsumption from Consumption.
/// </summary>
public class SkillMoudle : MonoBehaviour,IMsgSender,IMsgReceiver
{
    private GameObject Sam;
    protected Transform samTr;
    private PlayerControl samScr;
    private Combat samCom;
    private GameObject powerfulEffect;
    /// <summary>
    /// Skill_Range of the skill being aimed, set in ReadyMovePointer and used by SetHaloPoint to
    /// clamp the halo.
    /// </summary>
    private float maxRange;
    private ShopItemType currType;

    /// <summary>
    /// Aiming pointers. InitPointer creates each one at most once, and both slots share it when
    /// they use the same pointer type; a type that no equipped skill uses stays null.
    /// </summary>
    protected Transform ArrowTr;
    protected Transform Arrow2Tr;
    private Transform HaloTr;
    private Transform PressTr;
    /// <summary>
    /// When true, Update moves currTr onto the hero each frame. ReadyMovePointer sets it for every
    /// pointer except Halo, and ClosePointer clears it.
    /// </summary>
    private bool follow;
    private Transform infinityTr;
    private Transform infinityHead;
    private Transform currTr;
    private Camera cam;

    /// <summary>
    /// Keyed by skill id. They are created only when Init gets at least one skill, so they stay
    /// null for a hero with no skills.
    /// </summary>
    private Dictionary<int, SkillDataConfig> idToDataDict;
    private Dictionary<int, SkillDescrConfig> idToDescrDict;
    private Dictionary<int, SkillInstance> idToInstanceDIct;
    /// <summary>
    /// Holds the same instances as idToInstanceDIct but keyed by UI slot 1 or 2. Only skills that
    /// build a SkillInstance appear, so ids 2 and 6 have no entry here.
    /// </summary>
    private Dictionary<int, SkillInstance> indexToInstanceDict;
    private int id1;
    private int id2;
    /// <summary>
    /// Base cooldowns in seconds from Skill_Cd; coolDown1 and coolDown2 hold the value after
    /// SetCoolDownValue applies efficiency and round.
    /// </summary>
    private int oriCoolDown1;
    private int oriCoolDown2;
    private int coolDown1 = -1;
    private int coolDown2 = -2;
    /// <summary>
    /// Seconds left on each slot's cooldown. Exactly -1 means ready, which CheckInCD tests with !=,
    /// so every path that ends a countdown writes -1 rather than 0.
    /// </summary>
    private float delta1 = -1f;
    private float delta2 = -1f;
    /// <summary>
    /// Scales how fast cooldowns shrink with the round number in SetCoolDownValue.
    /// </summary>
    private float samCoolDownEfficiency;

    //open Passive skill
    private List<Action> PassiveAction;
    private LayerMask layer;
    /// <summary>
    /// Towers that currently hold the SkillB attack buff; checkTrSet is scratch space reused by
    /// each SkillB pass.
    /// </summary>
    private HashSet<Transform> ownTrSet;
    private HashSet<Transform> checkTrSet;
    private GameObject skillBEffectPrefab;
    /// <summary>
    /// Parking spot for hidden pointers and the Halo's starting position.
    /// </summary>
    private Vector3 oriPoint = new Vector3(0, 30, 0);
    private GameObject powerfulShow;
    private GameObject currClickEffect;
    private Transform hitTranform;
    private Text hitText;
    /// <summary>
    /// Clicks counted during one PowerfulBean use and shown in hitText.
    /// </summary>
    private int hitCount;
    private GameObject freezeShow;
    /// <summary>
    /// Built once in FreezeShow and kept alive so it can be restarted for each use.
    /// </summary>
    private Sequence freezeSeq;
    /// <summary>
    /// Ice effects shown by the latest TheFrostFalls use, hidden when its duration ends.
    /// </summary>
    private List<GameObject> iceList;
    /// <summary>
    /// Reused output of the floor raycast in MoveArrow.
    /// </summary>
    private RaycastHit Hit;


    /// <summary>
    /// Wires the hero references and each non-null skill into its slot. Each skill's data is added
    /// to idToDataDict before InitSkillInstance runs, because that method reads the data back by
    /// id. Skill1Descr and Skill2Descr must be non-null whenever their data is. In challenge mode a
    /// cooldown starts at the round-1 value from SetCoolDownValue; otherwise it is the full
    /// Skill_Cd. The subscription at the end happens even when no skill is given.
    /// </summary>
    public virtual void Init(GameObject sam, PlayerControl samScr, Combat samCombat,Camera mainCam, SkillDescrConfig Skill1Descr, SkillDataConfig skill1data, SkillDescrConfig Skill2Descr, SkillDataConfig skill2data,float samCoolDownEfficiency,bool isChallenge = false)
    {
        this.Sam = sam;
        samTr = sam.transform;
        this.samScr = samScr;
        this.samCom = samCombat;
        this.cam = mainCam;
        this.samCoolDownEfficiency = samCoolDownEfficiency;
        if (skill1data != null || skill2data != null)
        {
            idToDataDict = new Dictionary<int, SkillDataConfig>();
            idToDescrDict = new Dictionary<int, SkillDescrConfig>();
            idToInstanceDIct = new Dictionary<int, SkillInstance>();
            indexToInstanceDict = new Dictionary<int, SkillInstance>();

            if (skill1data != null)
            {
                id1 = skill1data.Skill_Id;
                idToDataDict.Add(skill1data.Skill_Id, skill1data);
                idToDescrDict.Add(Skill1Descr.Skill_Id, Skill1Descr);

                InitSkillInstance(skill1data.Skill_Id, 1);
                InitPointer(Skill1Descr.Skill_PointerType);
                oriCoolDown1 = skill1data.Skill_Cd;
                if (isChallenge)
                {
                    SetCoolDownValue(1, 1);
                }
                else
                {
                    coolDown1 = oriCoolDown1;
                }
            }
            if (skill2data != null)
            {
                id2 = skill2data.Skill_Id;
                idToDataDict.Add(skill2data.Skill_Id, skill2data);
                idToDescrDict.Add(Skill2Descr.Skill_Id, Skill2Descr);

                InitSkillInstance(skill2data.Skill_Id, 2);
                InitPointer(Skill2Descr.Skill_PointerType);
                oriCoolDown2 = skill2data.Skill_Cd;
                if (isChallenge)
                {
                    SetCoolDownValue(2, 1);
                }
                else
                {
                    coolDown2 = oriCoolDown2;
                }
            }
        }

        ReceiveMsg();
    }

    private void OnDestroy()
    {
        UnReceiveMsg();
    }

    /// <summary>
    /// Passes the new attack value to each slot that has a SkillInstance. In challenge mode it also
    /// recomputes that slot's cooldown for roundNumber; otherwise cooldowns stay as they are. Slots
    /// whose skill has no instance (ids 2 and 6) are skipped.
    /// </summary>
    public void SetSkillValueWithAtkChange(float samDamage, int roundNumber = -1, bool isChallenge = false)
    {
        // Null when Init got no skills.
        if (indexToInstanceDict != null)
        {
            if (indexToInstanceDict.ContainsKey(1))
            {
                indexToInstanceDict[1].SetSkillValue(samDamage);
                var a = idToDataDict[id1];
                if (isChallenge)
                {
                    SetCoolDownValue(1, roundNumber);
                }
            }
            if (indexToInstanceDict.ContainsKey(2))
            {
                indexToInstanceDict[2].SetSkillValue(samDamage);
                var a = idToDataDict[id2];
                if (isChallenge)
                {
                    SetCoolDownValue(2, roundNumber);
                }
            }
        }
    }

    /// <summary>
    /// Builds the runtime side of one skill by id. Ids 1, 3, 4, 5, 7 and 8 instantiate a prefab
    /// holding a SkillInstance, initialise it with the data, the hero and its attack origin, and
    /// record it under both its id and its UI slot. An id outside 1 to 8 does nothing.
    /// </summary>
    private void InitSkillInstance(int id, int UIIndex)
    {
        GameObject skillA;
        GameObject skill;
        SkillInstance instance;
        switch (id)
        {
            case 1://回魂针
                skillA = Resources.Load<GameObject>("Prefabs/Sam/HeroSkillA");
                skill = Instantiate(skillA);
                instance = skill.GetComponent<SkillInstance>();
                instance.Init(idToDataDict[id],samScr.gameObject,samCom.AttackOri,this,UIIndex);
                idToInstanceDIct.Add(id, instance);
                indexToInstanceDict.Add(UIIndex, instance);
                break;

            case 2://超级修养
                // Id 2 gets no instance. It registers SkillB as a passive hook and sets up the
                // Tower layer mask and the two sets that SkillB compares between passes.
                if (PassiveAction == null)
                {
                    PassiveAction = new List<Action>();
                }
                PassiveAction.Add(SkillB);

                skillBEffectPrefab = LevelManager.instance.GetPrefabInDict("Prefabs/Sam/HeroSkillB");
                layer = LayerMask.GetMask("Tower");
                ownTrSet = new HashSet<Transform>();
                checkTrSet = new HashSet<Transform>();
                break;

            case 3://坚信
                skillA = Resources.Load<GameObject>("Prefabs/Sam/HeroSkillC");
                skill = Instantiate(skillA);
                instance = skill.GetComponent<SkillInstance>();
                instance.Init(idToDataDict[id], samScr.gameObject, samCom.AttackOri, this, UIIndex);
                idToInstanceDIct.Add(id, instance);
                indexToInstanceDict.Add(UIIndex, instance);
                break;

            case 4://减伤
                skillA = LevelManager.instance.GetPrefabInDict("Prefabs/Sam/HeroSkillD");
                skill = Instantiate(skillA);
                instance = skill.GetComponent<SkillInstance>();
                instance.Init(idToDataDict[id], samScr.gameObject, samCom.AttackOri, this, UIIndex);
                idToInstanceDIct.Add(id, instance);
                indexToInstanceDict.Add(UIIndex, instance);
                break;

            case 5://分裂
                skillA = Resources.Load<GameObject>("Prefabs/Sam/HeroSkillE");
                skill = Instantiate(skillA);
                instance = skill.GetComponent<SkillInstance>();
                instance.Init(idToDataDict[id], samScr.gameObject, samCom.AttackOri, this, UIIndex);
                idToInstanceDIct.Add(id, instance);
                indexToInstanceDict.Add(UIIndex, instance);
                break;

            case 6://致
                // Id 6 replaces any existing attack handler with SkillF. It then moves the
                // prefab's gun child onto the hand bone under the hero so the gun follows the
                // hand.
                samScr.attackAction = null;
                samScr.attackAction += SkillF;
                skillA = Resources.Load<GameObject>("Prefabs/Sam/HeroSkillF");
                skill = Instantiate(skillA,samTr,false);
                skill.transform.LocalReset();
                Transform gun = skill.transform.Find("gun");
                Transform gunParent = samTr.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand/Bone016/Object001");
                gun.SetParent(gunParent);
                gun.LocalReset();
                break;

            case 7://凝冻
                skillA = Resources.Load<GameObject>("Prefabs/Sam/HeroSkillG");
                skill = Instantiate(skillA);
                instance = skill.GetComponent<SkillInstance>();
                instance.Init(idToDataDict[id], samScr.gameObject, samCom.AttackOri, this, UIIndex);
                idToInstanceDIct.Add(id, instance);
                indexToInstanceDict.Add(UIIndex, instance);
                break;

            case 8://感知
                skillA = Resources.Load<GameObject>("Prefabs/Sam/HeroSkillH");
                skill = Instantiate(skillA);
                instance = skill.GetComponent<SkillInstance>();
                instance.Init(idToDataDict[id], samScr.gameObject, samCom.AttackOri, this, UIIndex);
                idToInstanceDIct.Add(id, instance);
                indexToInstanceDict.Add(UIIndex, instance);
                break;
        }
    }

    /// <summary>
    /// Creates the pointer object for a type once and hides it. When a second skill has the same
    /// type, the null checks skip creation and the pointer is reused. Null and Click need no
    /// object.
    /// </summary>
    private void InitPointer(SkillPointerType type)
    {
        if (type == SkillPointerType.Null || type == SkillPointerType.Click)
        {
            return;
        }
        else if (type == SkillPointerType.Arrow && ArrowTr == null)
        {
            var a = Instantiate(Resources.Load<GameObject>("Prefabs/Sam/Arrow"));
            ArrowTr = a.transform;
            ArrowTr.Reset(true);
            ArrowTr.gameObject.SetActive(false);
        }
        else if (type == SkillPointerType.Arrow2 && Arrow2Tr == null)
        {
            var a = Instantiate(Resources.Load<GameObject>("Prefabs/Sam/Arrow2"));
            Arrow2Tr = a.transform;
            Arrow2Tr.Reset(true);
            Arrow2Tr.gameObject.SetActive(false);
        }
        else if (type == SkillPointerType.Halo && HaloTr == null)
        {
            var a = Instantiate(Resources.Load<GameObject>("Prefabs/Sam/Halo"));
            HaloTr = a.transform;
            HaloTr.Reset(true);
            HaloTr.gameObject.SetActive(false);
        }
        else if (type == SkillPointerType.Press && PressTr == null)
        {
            var a = Instantiate(Resources.Load<GameObject>("Prefabs/Sam/Press"));
            PressTr = a.transform;
            PressTr.Reset(true);
            PressTr.gameObject.SetActive(false);
        }
        else if (type == SkillPointerType.ArrowInfinity && infinityTr == null)
        {
            var a = Instantiate(Resources.Load<GameObject>("Prefabs/Sam/Infinity"));
            infinityTr = a.transform;
            infinityHead = infinityTr.Find("Head");
            infinityTr.Reset(true);
            infinityTr.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// An index other than 1 or 2 changes nothing.
    /// </summary>
    private void SetCoolDownValue(int index, int round)
    {
        if (index == 1)
        {
            // Cooldown shrinks as round × efficiency grows: with base 20, round 3 and efficiency
            // 0.5, k = 1.5 and the value is 20 − 20·1.5/2.5 = 8. The result is truncated to an
            // int, so a short base can reach 0; a slot with no cooldown is ready again at once.
            coolDown1 = (int)(oriCoolDown1 - oriCoolDown1 * (round * samCoolDownEfficiency) / (round * samCoolDownEfficiency + 1));
        }
        if (index == 2)
        {
            coolDown2 = (int)(oriCoolDown2 - oriCoolDown2 * (round * samCoolDownEfficiency) / (round * samCoolDownEfficiency + 1));
        }
    }


    /// <summary>
    /// Each frame, keeps a following pointer on the hero and counts each slot's cooldown down by
    /// Time.deltaTime. The fill fraction and the whole seconds left are pushed to the skill window.
    /// </summary>
    protected virtual void Update()
    {
        if (follow && currTr != null)
        {
            currTr.transform.position = Sam.transform.position;
        }

        if (delta1 > 0)
        {
            delta1 -= Time.deltaTime;

            // A cooldown of 0 or less also ends the count, so the division below never uses it.
            if (delta1 <= 0 || coolDown1 <= 0)
            {
                delta1 = -1f;
                GameUISkillWindow.instance.SetCoolDown(1,0,0);
            }
            else
            {
                // Caps the remaining time at the current cooldown so the fill never exceeds 1,
                // which matters when SetCoolDownValue shortens the cooldown mid-count. Example:
                // coolDown1 is 10 and 4 s have passed, so delta1 is 6, the fill is 0.6 and the
                // label reads 6.
                if (delta1 > coolDown1)
                {
                    delta1 = coolDown1;
                }
                float t = delta1 / coolDown1;
                GameUISkillWindow.instance.SetCoolDown(1,t, (int)delta1);
            }
        }

        // Slot 2 follows the same steps as slot 1.
        if (delta2 > 0)
        {
            delta2 -= Time.deltaTime;

            if (delta2 <= 0 || coolDown2 <= 0)
            {
                delta2 = -1f;
                GameUISkillWindow.instance.SetCoolDown(2,0,0);
            }
            else
            {
                if (delta2 > coolDown2)
                {
                    delta2 = coolDown2;
                }
                float t = delta2 / coolDown2;
                GameUISkillWindow.instance.SetCoolDown(2, t, (int)delta2);
            }
        }
    }

    /// <summary>
    /// ReadyMovePointer sets this true once aiming starts; nothing in this class sets it back to
    /// false.
    /// </summary>
    public bool IsSkilling
    {
        get; set;
    }

    /// <summary>
    /// Returns true when the slot is ready (delta exactly -1) and false while it counts down. Any
    /// index other than 1 is treated as slot 2.
    /// </summary>
    public bool CheckInCD(int UIIndex)
    {
        if (UIIndex == 1)
        {
            if (delta1 != -1)
            {
                return false;
            }
        }
        else
        {
            if (delta2 != -1)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A ready slot still has to pass its SkillInstance's CheckCanUse; a slot without an instance
    /// (ids 2 and 6) only needs to be off cooldown.
    /// </summary>
    public bool CheckCanUseSkill(int UIIndex)
    {
        if (!CheckInCD(UIIndex))
        {
            return false;
        }
        if (!indexToInstanceDict.ContainsKey(UIIndex)) return true;
        return indexToInstanceDict[UIIndex].CheckCanUse();
    }

    /// <summary>
    /// Sends an active cast to the SkillInstance for that id, firing from firePosition. Ids without
    /// an instance match no case and do nothing.
    /// </summary>
    public void UseHeroSkill(int id, Vector3 dir, Vector3 pointPosition, Transform firePosition, SkillDataConfig config)
    {
        switch (id)
        {
            case 1:
            case 3:
            case 4:
            case 5:
            case 7:
            case 8:
                idToInstanceDIct[id].Cast(dir, pointPosition, firePosition.position);
                break;
        }
    }

    /// <summary>
    /// Runs each registered passive once per call. A hero without a passive skill has a null list
    /// and returns at once.
    /// </summary>
    public void UsePassiveSkill()
    {
        if (PassiveAction == null)
        {
            return;
        }
        for (int i = 0; i < PassiveAction.Count; i++)
        {
            if (PassiveAction[i] != null)
            {
                PassiveAction[i]();
            }
        }
    }

    /// <summary>
    /// Starts a slot's countdown at its full current cooldown; a cooldown of 0 or less leaves the
    /// slot ready at -1. Any index other than 1 starts slot 2.
    /// </summary>
    public void StartCoolDown(int UIIndex)
    {
        if (UIIndex == 1)
        {
            delta1 = coolDown1 > 0 ? coolDown1 : -1f;
        }
        else
        {
            delta2 = coolDown2 > 0 ? coolDown2 : -1f;
        }
        // Starts the UI at full fill with the whole number of seconds left, or empty when there is
        // no cooldown.
        float d = UIIndex == 1 ? delta1 : delta2;
        GameUISkillWindow.instance.SetCoolDown(UIIndex, d > 0 ? 1 : 0, d > 0 ? (int)d : 0);
    }

    /// <summary>
    /// Cuts running cooldowns by a fraction of their own length. Example: fillAmount 0.25 on an 8 s
    /// cooldown with 5 s left leaves 3 s, a fill of 0.375 and a label of 3. Both slots that are
    /// counting down are reduced, and a slot that drops to 0 or below is marked ready.
    /// </summary>
    public void SetCoolDown(int UIIndex, float fillAmount)
    {
        if (delta1 != -1)
        {
            delta1 -= fillAmount * coolDown1;

            if (delta1 <= 0)
            {
                delta1 = -1f;
                GameUISkillWindow.instance.SetCoolDown(1, 0, 0);
            }
            else
            {
                float t = delta1 / coolDown1;
                GameUISkillWindow.instance.SetCoolDown(1, t, (int)delta1);
            }
        }

        if (delta2 != -1)
        {
            delta2 -= fillAmount * coolDown2;

            if (delta2 <= 0)
            {
                delta2 = -1f;
                GameUISkillWindow.instance.SetCoolDown(2, 0, 0);
            }
            else
            {
                float t = delta2 / coolDown2;
               GameUISkillWindow.instance.SetCoolDown(2, t, (int)delta2);
            }
        }
    }

    /// <summary>
    /// Buffs towers near the hero and removes the buff from towers that left. Towers on the Tower
    /// layer are gathered by a sphere cast of radius 7 swept 7 units upward from the hero, then
    /// kept only if closer than SkillBDistance. With nothing hit and nothing buffed there is no
    /// work.
    /// </summary>
    private void SkillB()
    {
        RaycastHit[] hits = Physics.SphereCastAll(samTr.position, 7, Vector3.up, 7, layer);
        if (hits.Length == 0 && ownTrSet.Count == 0)
        {
            return;
        }
        checkTrSet.Clear();
        for (int i = 0; i < hits.Length; i++)
        {
            float dis = Vector3.Distance(samTr.position, hits[i].transform.position);
            if (dis < MonitorData.Instance.SkillBDistance)
            {
                checkTrSet.Add(hits[i].transform);
            }
        }
        // After this, checkTrSet holds only changes: towers newly in range and buffed towers that
        // are no longer in range. Example: owned {A, B} and in range {B, C} gives {A, C}, so A
        // loses the buff, C gains it and B is untouched.
        checkTrSet.SymmetricExceptWith(ownTrSet);
        foreach (var item in checkTrSet)
        {
            if (ownTrSet.Contains(item))
            {
                RemoveEffectB(item);
                ownTrSet.Remove(item);
                // A destroyed tower compares equal to null, so it is only dropped from the set.
                if (item != null)
                {
                    TowerControl tc = item.GetComponent<TowerControl>();
                    // The buff is keyed by this component's instance id; a tower gets 0 when it
                    // leaves and skill 2's Skill_Value1 when it enters.
                    tc.SetAtkBuff(this.GetInstanceID(), 0);
                }
            }
            else
            {
                AddEffectB(item);
                ownTrSet.Add(item);
                TowerControl tc = item.GetComponent<TowerControl>();
                tc.SetAtkBuff(this.GetInstanceID(), idToDataDict[2].Skill_Value1);
            }
        }
    }

    /// <summary>
    /// Hides the tower's HeroSkillB effect instead of destroying it, so AddEffectB can reactivate
    /// it.
    /// </summary>
    private void RemoveEffectB(Transform tr)
    {
        if (tr == null)
        {
            return;
        }
        Transform effect = tr.Find("HeroSkillB");
        if (effect == null)
        {
            return;
        }
        effect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reuses a child named HeroSkillB if one exists. On creation the clone suffix is stripped so
    /// later Find calls match the name.
    /// </summary>
    private void AddEffectB(Transform tr)
    {
        if (skillBEffectPrefab == null)
        {
            return;
        }
        Transform effect = tr.Find("HeroSkillB");
        if (effect == null)
        {
            GameObject effectGo = Instantiate(skillBEffectPrefab, tr, false);
            effectGo.transform.LocalReset();
            effectGo.name = effectGo.name.Replace("(Clone)", string.Empty);
        }
        else
        {
            effect.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Attack hook for skill 6. It deals AttackMax × (1 + Skill_Value2) when the target's health
    /// fraction after that hit would be at or below Skill_Value1, and plain AttackMax otherwise.
    /// Example: AttackMax 100 and Value2 0.5 give 150; a target at 300 of 1000 with Value1 0.2
    /// gives (300 − 150)/1000 = 0.15, so 150 is dealt.
    /// </summary>
    private void SkillF()
    {
        if(samScr.bulletCon == null)
        {
            return;
        }
        var target = samScr.lastUsedBulletCon.GetCurrTargetCombat();
        if (target == null) return;
        EnemyControl targetScr = target.GetComponent<EnemyControl>(); 
        var damage = samCom.AttackMax*(1 + idToDataDict[6].Skill_Value2);
        if ((target.Health - damage) / target.OrigiHealth <= idToDataDict[6].Skill_Value1)
        {
            target.TakeDamage(Sam, damage, true,false,false,false);
        }
        else
        {
            target.TakeDamage(Sam, samCom.AttackMax, true,false,false,false);
        }
        AudioController.Instance.SoundPlay(AudioName.Sam_Hit, target.transform, false, true, 1f, false, 1f);
    }

    /// <summary>
    /// Handler for the global UseShopItem message; paramList[0] must be a ShopItemType.
    /// </summary>
    private void OnUseShopItem(object[] paramList)
    {
        ShopItemType type = (ShopItemType)paramList[0];
        currType = type;
        switch (type)
        {
            case ShopItemType.PowerfulBean:
                UsePowerfulBean();
                break;
            case ShopItemType.TheFrostFalls:
                StartCoroutine(TheFrostFalls());
                break;
            case ShopItemType.GreenBean:
                UseGreenBean();
                break;
        }
        // Tracking and Consumption run for every type after the switch, whichever branch ran. The
        // level reported is CurrLevel + 1.
        var Lm = LevelManager.instance;
        TrackEvent.Instance.TrackShopItem(type, Lm.CurrLevel + 1, Lm.CurrRoundNumber, MonitorData.Instance.difficulty);
        Consumption(type); 
    }

    private void UsePowerfulBean()
    {
        StartCoroutine(InfiniteClickDuration());
    }

    /// <summary>
    /// Runs the PowerfulBean state. It hides the four corner UI groups, shows the click counter and
    /// makes the hero unattackable. For the configured duration each Fire1Up becomes a hit on every
    /// enemy through ByOneClick. UI lookups and the glow effect are made once and kept in fields.
    /// </summary>
    private IEnumerator InfiniteClickDuration()
    {
        var canvas = GameObject.Find("Canvas/ChildTransform").transform;
        GameObject ui1 = canvas.Find("LeftTop").gameObject;
        GameObject ui3 = canvas.Find("RightTop").gameObject;
        GameObject ui4 = canvas.Find("LeftBottom").gameObject;
        GameObject ui5 = canvas.Find("RightBottom").gameObject;
        if (powerfulShow == null)
        {
            powerfulShow = canvas.Find("PowerFulShow").gameObject;
            hitTranform = powerfulShow.transform.Find("HitTips");
            hitText = powerfulShow.transform.Find("HitTips/HitText").GetComponent<Text>();
        }
        ui1.SetActive(false);
        ui3.SetActive(false);
        ui4.SetActive(false);
        ui5.SetActive(false);
        powerfulShow.SetActive(true);
        hitTranform.transform.localScale = Vector3.one;
        hitText.text = "0";
        hitCount = 0;
        AudioController.Instance.SoundPlay(AudioName.ShopItem_PowerfulBeanBegin, transform, false, true, 0f, false, 1f);
        if (powerfulEffect == null)
        {
            powerfulEffect = Instantiate(LevelManager.instance.GetPrefabInDict("Effects/Common/ta/effect_prop03_sam_glow"));
            powerfulEffect.transform.LocalReset(Sam.transform, true);
        }
        powerfulEffect.SetActive(true);
        samCom.CanBeAttacked = false;
        samScr.PowerfulState(true);
        // Waits for the end of the frame before starting the loop sound and taking clicks.
        yield return Yielders.EndOfFrame;
        AudioController.Instance.SoundPlay(AudioName.ShopItem_PowerfulBeanLoop, transform, true, true, 0f, false, 1f);
        float delta = 0;
        float duration = float.Parse(JsonOperation.ReadShopItemJson(false)["PowerfulBean"][ShopItemDataType.Duration]);
       
        InputManager.Instance.AddPriorityAction(InputType.Fire1Up, ByOneClick, false);
        // Time advances by deltaTime times the TimeScaler speed, so at speed 2 a 10 s duration
        // ends after 5 real seconds.
        while (delta <= duration)
        {
            delta += Time.deltaTime * TimeScaler.Instance.Speed;
            yield return null;
        }

        // Restores everything the start changed: input, sound, hero state, attackability, glow and
        // UI.
        InputManager.Instance.RemovePriorityAction(InputType.Fire1Up, ByOneClick);
        AudioController.Instance.SoundStop(AudioName.ShopItem_PowerfulBeanLoop, transform);
        AudioController.Instance.SoundPlay(AudioName.ShopItem_PowerfulBeanEnd, transform, false, true, 0f, false, 1f);
        samScr.IdleState();
        samCom.CanBeAttacked = true;
        powerfulEffect.SetActive(false);
        ui1.SetActive(true);
        ui3.SetActive(true);
        ui4.SetActive(true);
        ui5.SetActive(true);
        powerfulShow.SetActive(false);
    }

    /// <summary>
    /// Handles one click during PowerfulBean. It shows the shared burst effect at the cursor, bumps
    /// and pulses the counter, and deals 50 damage to each active enemy in LevelManager.Enemies. It
    /// then registers itself for Fire1Up again.
    /// </summary>
    private void ByOneClick(PointerEventData eventData)
    {
        if (currClickEffect == null)
        {
            var particle = LevelManager.instance.GetPrefabInDict("Effects/Common/ta/effect_prop03_bomb");
            var canvasTra = GameObject.Find("Canvas").transform;
            if (particle != null)
            {
                var particleObj = Instantiate(particle);
                particleObj.transform.LocalReset(canvasTra,true);
                particleObj.AddComponent<ParticleAutoDestruction>();
                currClickEffect = particleObj;
            }
        }

        var cursorpos = Input.mousePosition;
        // Shifts the cursor from the bottom-left screen origin to coordinates measured from the
        // screen centre before using it as the effect's local position.
        cursorpos.x -= Screen.width / 2;
        cursorpos.y -= Screen.height / 2;
        currClickEffect.transform.localPosition = cursorpos;
        currClickEffect.SetActive(true);
        AudioController.Instance.SoundPlay(AudioName.ShopItem_PowerfulBean_Click, transform, false, true, 0f, false, 1f);
        hitCount++;
        hitText.text = hitCount.ToString();
        // The counter pulse grows to 1.5 in 0.05 s and returns to 1 in 0.15 s. It starts only when
        // no tween is running on the counter, so fast clicks don't stack pulses.
        if (!DOTween.IsTweening(hitTranform,false))
        {
            hitTranform.DOScale(1.5f, 0.05f).OnComplete(
                  () =>
                  {
                      hitTranform.DOScale(1f, 0.15f);
                  });
        }

        var currEnemies = LevelManager.instance.Enemies;
        for (int i = 0; i < currEnemies.Count; i++)
        {
            if (!currEnemies[i].activeInHierarchy)
            {
                continue;
            }
            currEnemies[i].GetComponent<Combat>().TakeDamage(Sam, 50, true, true, false, true);
        }
        InputManager.Instance.AddPriorityAction(InputType.Fire1Up, ByOneClick, false);
    }

    /// <summary>
    /// Applies only when the hero is alive, hurt and attackable, so it can't be used at full health
    /// or during PowerfulBean, when CanBeAttacked is false. Otherwise it plays the can't-use sound.
    /// </summary>
    private void UseGreenBean()
    {
        float duration = float.Parse(JsonOperation.ReadShopItemJson(false)["GreenBean"][ShopItemDataType.Duration]);
        if (!samCom.IsDead() && samCom.OrigiHealth != samCom.Health && samCom.CanBeAttacked)
        {
            StartCoroutine(GreenBean(duration));
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemUse, transform, false, true, 0f, false, 1f);
        }
        else
        {        
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true, 0f, false, 1f);
        }    
    }

    /// <summary>
    /// Adds the heal amount from the JSON Other field straight to Health and refreshes the bar. One
    /// frame later it plays the sound and spawns a self-destroying effect on the hero.
    /// </summary>
    private IEnumerator GreenBean(float duration)
    {
        var info = JsonOperation.ReadShopItemJson(false);
        string oriStr = info["GreenBean"][ShopItemDataType.Other];
        samCom.Health += int.Parse(oriStr);
        samScr.DisplayHealth(null, null, 0f);
        yield return null;
        AudioController.Instance.SoundPlay(AudioName.ShopItem_GreenBean, transform, false, true, 0f, false, 1f);
        var eff = Instantiate(LevelManager.instance.GetPrefabInDict("Effects/Common/js/effect_Doctor_skill1"));
        eff.transform.LocalReset(Sam.transform, true);
        var destroy = eff.AddComponent<ParticleAutoDestruction>();
        destroy.isDestroy = true;
    }

    /// <summary>
    /// Slows each living, active enemy for the configured duration and puts an ice effect on it,
    /// while FreezeShow shows the screen-edge frost. With no enemies it only plays the can't-use
    /// sound.
    /// </summary>
    private IEnumerator TheFrostFalls()
    {
        var info = JsonOperation.ReadShopItemJson(false);
        float duration = float.Parse(info["TheFrostFalls"][ShopItemDataType.Duration]);
        var list =LevelManager.instance.Enemies;
        if (list != null && list.Count > 0)
        {
            // Copies the list because the loop yields a frame per enemy, so changes to
            // LevelManager.Enemies during those frames don't affect this loop.
            var enemies = new List<GameObject>(list);
            FreezeShow();
            AudioController.Instance.SoundPlay(AudioName.ShopItem_TheFrostFalls, transform, false, true, 0f, false, 1f);
            yield return null;
            if(iceList == null)
            {
                iceList = new List<GameObject>();
            }
            iceList.Clear();
            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i] == null)
                {
                    continue;
                }
                if(!enemies[i].activeInHierarchy)
                {
                    continue;
                }
                var cb = enemies[i].GetComponent<Combat>();
                if(cb.IsDead())
                {
                    continue;
                }
                enemies[i].GetComponent<Combat>().AddSlowlyDebuff(new SlowlyDebuffInfo(duration, 1, "FreeazenBottle", Sam, null));
                Transform effectParent = enemies[i].GetComponent<EnemyControl>().OtherEffectParent;
                // Each enemy keeps one Effect_Frozen child, found by name. The first time it is
                // created with the clone suffix stripped, and each use gives it a random turn
                // around Y.
                Transform iceEffect = effectParent.Find("Effect_Frozen");               
                if (iceEffect == null)
                {
                    iceEffect = Instantiate(LevelManager.instance.GetPrefabInDict("Prefabs/Effect/Effect_Frozen"), effectParent, false).transform;
                    iceEffect.name = iceEffect.name.Replace("(Clone)", string.Empty);
                }
                var randomY = UnityEngine.Random.Range(0, 360);
                var ro = Quaternion.Euler(90, randomY, 0);
                iceEffect.transform.localRotation = ro;
                iceEffect.gameObject.SetActive(true);
                iceList.Add(iceEffect.gameObject);
                yield return null;
            }
            // The ice effects are hidden once the duration passes.
            yield return Yielders.GetWaitForSeconds(duration);
            for (int i = 0; i < iceList.Count; i++)
            {
                if(iceList[i] != null)
                {
                    iceList[i].SetActive(false);
                }
            }
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true, 0f, false, 1f);
        }      
    }

    /// <summary>
    /// Shows the frost frame. The first call finds the four edge pieces and their start (0) and end
    /// (1) markers and snaps each piece to its start. It then builds a paused sequence that slides
    /// all four in over 0.5 s, holds 3 s, slides them back over 0.5 s and hides the frame, 4 s in
    /// all. Later calls only restart it.
    /// </summary>
    private void FreezeShow()
    {
        if (freezeShow == null)
        {
            var canvas = GameObject.Find("Canvas/ChildTransform");
            freezeShow = canvas.transform.Find("FreezeShow").gameObject;
            var left = freezeShow.transform.Find("left");
            var right = freezeShow.transform.Find("right");
            var bottom = freezeShow.transform.Find("bottom");
            var up = freezeShow.transform.Find("up");

            var left0 = freezeShow.transform.Find("left0");
            var left1 = freezeShow.transform.Find("left1");
            var right0 = freezeShow.transform.Find("right0");
            var right1 = freezeShow.transform.Find("right1");
            var bottom0 = freezeShow.transform.Find("bottom0");
            var bottom1 = freezeShow.transform.Find("bottom1");
            var up0 = freezeShow.transform.Find("up0");
            var up1 = freezeShow.transform.Find("up1");
            left.transform.localPosition = left0.transform.localPosition;
            right.transform.localPosition = right0.transform.localPosition;
            bottom.transform.localPosition = bottom0.transform.localPosition;
            up.transform.localPosition = up0.transform.localPosition;
            freezeSeq = DOTween.Sequence().SetAutoKill(false).Pause();
            freezeSeq.Append(left.transform.DOLocalMove(left1.transform.localPosition, 0.5f))
                .Join(right.transform.DOLocalMove(right1.transform.localPosition, 0.5f))
                .Join(bottom.transform.DOLocalMove(bottom1.transform.localPosition, 0.5f))
                .Join(up.transform.DOLocalMove(up1.transform.localPosition, 0.5f))
                .AppendInterval(3)
                .Append(left.transform.DOLocalMove(left0.transform.localPosition, 0.5f))
                .Join(right.transform.DOLocalMove(right0.transform.localPosition, 0.5f))
                .Join(bottom.transform.DOLocalMove(bottom0.transform.localPosition, 0.5f))
                .Join(up.transform.DOLocalMove(up0.transform.localPosition, 0.5f))
                .AppendCallback(() =>
               {
                   freezeShow.SetActive(false);
               });

        }
        freezeShow.SetActive(true);
        freezeSeq.Restart();
    }

    /// <summary>
    /// Tells LevelManager the item was used. It then broadcasts ShopItemConsumption with the type
    /// and its cooldown, read from the JSON entry named after the enum value.
    /// </summary>
    private void Consumption(ShopItemType type)
    {
        LevelManager.instance.UseShopItem(type);
        var cdStr = JsonOperation.ReadShopItemJson(false)[type.ToString()][ShopItemDataType.CoolDown];
        float cd = float.Parse(cdStr);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.ShopItemConsumption, new object[] { type, cd });
    }


    /// <summary>
    /// Starts aiming. It shows the pointer for the type at the hero (Halo at oriPoint until
    /// MoveArrow places it), makes it current, stores the skill's range and places it once under
    /// the cursor. The pointer must already exist from InitPointer. Null logs and returns before
    /// IsSkilling is set; Click has no pointer but still counts as aiming.
    /// </summary>
    public void ReadyMovePointer(SkillPointerType type, int id)
    {
        switch (type)
        {
            case SkillPointerType.Arrow:
                ArrowTr.transform.position = samTr.position;
                ArrowTr.gameObject.SetActive(true);
                currTr = ArrowTr;
                follow = true;
                break;
            case SkillPointerType.Arrow2:
                Arrow2Tr.transform.position = samTr.position;
                Arrow2Tr.gameObject.SetActive(true);
                currTr = Arrow2Tr;
                follow = true;
                break;
            case SkillPointerType.Halo:
                HaloTr.transform.position = oriPoint;
                HaloTr.gameObject.SetActive(true);
                currTr = HaloTr;
                break;
            case SkillPointerType.Press:
                PressTr.transform.position = Sam.transform.position;
                PressTr.gameObject.SetActive(true);
                currTr = PressTr;
                follow = true;
                break;
            case SkillPointerType.ArrowInfinity:
                infinityTr.transform.position = Sam.transform.position;
                infinityTr.gameObject.SetActive(true);
                currTr = infinityTr;
                follow = true;
                break;
            case SkillPointerType.Click:
                currTr = null;
                break;
            case SkillPointerType.Null:
                currTr = null;
                Debug.Log("Type Null");
                return;
        }
        maxRange = idToDataDict[id].Skill_Range;
        MoveArrow(type);
        IsSkilling = true;
    }

    /// <summary>
    /// Aims the pointer at the floor point under the cursor and returns that point. It returns a
    /// zero vector when the ray misses the Floor layer within 50 units or the type is Click or
    /// Null.
    /// </summary>
    public Vector3 MoveArrow(SkillPointerType type)
    {
        Transform currPointer = null;
        switch (type)
        {
            case SkillPointerType.Arrow:
                currPointer = ArrowTr;
                break;
            case SkillPointerType.Arrow2:
                currPointer = Arrow2Tr;
                break;
            case SkillPointerType.Halo:
                currPointer = HaloTr;
                break;
            case SkillPointerType.Press:
                currPointer = PressTr;
                break;
            case SkillPointerType.ArrowInfinity:
                currPointer = infinityTr;
                break;
            case SkillPointerType.Click:
                return new Vector3();
            case SkillPointerType.Null:
                Debug.Log("Type Null");
                return new Vector3();
        }

        Vector2 cursorPos = Input.mousePosition;
        LayerMask layer = LayerMask.GetMask("Floor");
        Ray ray;
        ray = cam.ScreenPointToRay(cursorPos);
        if (Physics.Raycast(ray, out Hit, 50, layer))
        {
            Vector3 v3 = Hit.point;
            // Flattens the target to the hero's height so pointers turn only around the vertical
            // and dir stays horizontal; the returned value is the unflattened hit. Press is
            // neither turned nor moved here, because Update keeps it on the hero.
            v3.y = samTr.position.y;
            Vector3 dir = v3 - samTr.position;
            if (type == SkillPointerType.Arrow)
            {
                PointLookAt(currPointer, v3);
            }
            else if (type == SkillPointerType.Arrow2)
            {
                PointLookAt(currPointer, v3);
            }
            else if (type == SkillPointerType.ArrowInfinity)
            {
                PointLookAt(currPointer, v3);
                SetInfinityHead(v3,dir);
            }
            else if (type == SkillPointerType.Halo)
            {
                SetHaloPoint(v3,dir);
            }
            return Hit.point;
        }
        return new Vector3();
    }

    /// <summary>
    /// Keeps the infinity head at least 5.3 units out along dir. A cursor 2 units away puts the
    /// head 5.3 units out; one 8 units away puts it at the cursor. In click control the head is
    /// pushed one more unit along dir. Only x and z change, so the head keeps its height.
    /// </summary>
    private void SetInfinityHead(Vector3 v3,Vector3 dir)
    {
        var oriPos = infinityHead.position;
        Vector3 dest;
        if (dir.magnitude < 5.3f)
        {          
            var newDir = dir.normalized * 5.3f;
            dest = infinityTr.position + newDir;
        }
        else
        {
            dest = v3;
        }
        if(XmlOperation.GetControlType() == ControlType.Click)
        {
            dest += dir.normalized;
        }
        oriPos.Set(dest.x, oriPos.y, dest.z);
        infinityHead.position = oriPos;
    }

    /// <summary>
    /// Clamps the halo to maxRange around the hero. With range 6 and a cursor 10 units away, it
    /// sits 6 units out in the same direction.
    /// </summary>
    private void SetHaloPoint(Vector3 v3,Vector3 dir)
    {
        Vector3 dest;
        if(dir.magnitude > maxRange)
        {
            var newDir = dir.normalized * maxRange;
            dest = Sam.transform.position + newDir;
        }
        else
        {
            dest = v3;
        }
        HaloTr.position = dest;

    }

    /// <summary>
    /// Reports where the skill goes: the world position of the pointer's Head child and the
    /// normalized direction from the hero to it. Press and Click return true with zero vectors, and
    /// Null is the only type that returns false. Every other pointer prefab must have a Head child.
    /// </summary>
    public virtual bool IsValidPointer(out Vector3 dir, out Vector3 pointPosition, SkillPointerType type)
    {
        dir = new Vector3();
        pointPosition = new Vector3();
        Transform currPointer = null;
        switch (type)
        {
            case SkillPointerType.Arrow:
                currPointer = ArrowTr;
                break;
            case SkillPointerType.Arrow2:
                currPointer = Arrow2Tr;
                break;
            case SkillPointerType.Halo:
                currPointer = HaloTr;
                break;
            case SkillPointerType.Press:
                currPointer = PressTr;
                break;
            case SkillPointerType.ArrowInfinity:
                currPointer = infinityTr;
                break;
            case SkillPointerType.Click:
                currPointer = null;
                return true;
            case SkillPointerType.Null:
                Debug.Log("Type Null");
                return false;
        }
        if (type == SkillPointerType.Press)
        {
            return true;
        }

        Vector3 point = currPointer.Find("Head").transform.position;
        var pos = samTr.transform.position;
        dir = (point - samTr.position).normalized;
        pointPosition = point;
        return true;
    }

    private void PointLookAt(Transform pointer, Vector3 hitPoint)
    {
        pointer.LookAt(hitPoint);
    }

    /// <summary>
    /// Stops following and parks the pointer, hidden, at oriPoint. Click only stops following, and
    /// Null only logs.
    /// </summary>
    public void ClosePointer(SkillPointerType type)
    {
        Transform currPointer = null;
        switch (type)
        {
            case SkillPointerType.Arrow:
                currPointer = ArrowTr;
                break;
            case SkillPointerType.Arrow2:
                currPointer = Arrow2Tr;
                break;
            case SkillPointerType.Halo:
                currPointer = HaloTr;
                break;
            case SkillPointerType.Press:
                currPointer = PressTr;
                break;
            case SkillPointerType.ArrowInfinity:
                currPointer = infinityTr;
                break;

            case SkillPointerType.Click:
                follow = false;
                return;

            case SkillPointerType.Null:
                Debug.Log("Type Null");
                return;
        }

        follow = false;
        currPointer.position = oriPoint;
        currPointer.gameObject.SetActive(false);
    }

    #region Msg

    /// <summary>
    /// Maps skill ids 1 to 8 to SkillA to SkillH; any other id gives Skill0.
    /// </summary>
    private ItemName IdToItemName(int id)
    {
        switch (id)
        {
            case 1:
                return ItemName.SkillA;
            case 2:
                return ItemName.SkillB;
            case 3:
                return ItemName.SkillC;
            case 4:
                return ItemName.SkillD;
            case 5:
                return ItemName.SkillE;
            case 6:
                return ItemName.SkillF;
            case 7:
                return ItemName.SkillG;
            case 8:
                return ItemName.SkillH;
            default:
                return ItemName.Skill0;
        }
    }

    /// <summary>
    /// Called at the end of Init; the matching UnReceiveMsg runs from OnDestroy.
    /// </summary>
    public void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.UseShopItem, OnUseShopItem);
    }

    public void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.UseShopItem);
    }
    #endregion
}
