/*
 * Drives the hero screen. It shows level, experience, health and attack, lists the role skills
 * with lock state and red "new" markers, and manages two equip slots keyed Skill0 and Skill1. The
 * slot data is a dictionary whose value is a skill name or the string "Null". OnEnable reloads
 * every data source and then rebuilds buttons, slots, stats and markers. Skill buttons open a
 * sliding description panel through DisplaySkillDescr. That panel's action button equips or
 * unequips the shown skill. Clicking the dimmed mask closes the panel. Changes are written to XML
 * only on leaving through BtnBack, and only if something changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Hero : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform SamRect;
    public RectTransform SkillListWindow;
    public Button CloseBtn;
    public GameObject DescrWindowMask;
    public Image mask;
    public GameObject tipsGo;
    /// <summary>
    /// Resolved from tipsGo on the first DisplayTips call, together with tipsText and the first
    /// sequence.
    /// </summary>
    private CanvasGroup tipsCG;
    private Text tipsText;

    public Button SkillDescrButton;
    public Text SkillDescrText;
    public Image Skill1Image;
    public Image Skill2Image;
    public Button Skill1Button;
    public Button Skill2Button;
    public RectTransform SkillChoiseWindow;

    public RectTransform heroWindowParent;
    public Image levelPercentImage;
    public Text levelText;
    public Text expText;
    public Text hpText;
    public Text hpValueText;
    public Text atkText;
    public Text atkValueText;
    public Sprite UnUsedSp;

    public RectTransform skillInfoWindowParent;
    public Image skillIconImage;
    public Text skillNameText;
    public Text coolDownLabelText;//冷卻時間的前面文字
    public Text skillDescrText;//desc

    public AnimationCurve curve;
    public float curveDurataion = 0.25f;

    /// <summary>
    /// Holds the skill currently shown in the description panel. ItemName.Skill0 is used as the
    /// value for "no skill shown".
    /// </summary>
    protected ItemName currDisplaySkillName;

    /// <summary>
    /// Maps the two slot keys, Skill0 and Skill1, to an equipped skill name, or to the literal
    /// "Null" when the slot is empty.
    /// </summary>
    private Dictionary<ItemName, string> seletionSkillData;
    private List<HeroDataConfig> attributeData;
    private Dictionary<HeroInfomationType, int> heroData;
    private int currLevel;
    /// <summary>
    /// Zero-based row into attributeData, always currLevel - 1, so level 1 reads row 0.
    /// </summary>
    private int levelIndex;//陣列的值
    private float currAtk;


    /// <summary>
    /// Set by any equip or unequip. SaveData writes the slots only when this flag is true.
    /// </summary>
    private bool isChange = false;
    /// <summary>
    /// Reset to false in OnEnable and checked by every click handler and BtnBack; no shown code
    /// ever sets it to true.
    /// </summary>
    private bool pressed = false;
    private float oriAphla;

    private AsyncOperation oc;

    /// <summary>
    /// The running tip fade sequence, kept so a new tip can cancel the old one.
    /// </summary>
    private Sequence seq;
    #region 生命週期

    protected virtual void Awake()
    {
        // Scaling runs in Awake, so the panels are sized before Start and the first frame.
        CheckResolution();
    }

    protected virtual void Start()
    {
        CloseBtn.onClick.AddListener(BtnBack);
        SkillDescrButton.onClick.AddListener(OnSkillDescrButtonClick);


        // Stores the mask's designed alpha, which DisplaySkillDescr fades back to each time the
        // panel opens.
        oriAphla = mask.color.a;
    }

    private void OnEnable()
    {
        pressed = false;
        // Data is reloaded on every enable, and the Set* calls below read these fields, so the
        // loads must come first.
        seletionSkillData = XmlOperation.LoadSeletionSkillInfo();
        attributeData = JsonOperation.ReadHeroDataHolder().AttributeData;
        heroData = XmlOperation.LoadHeroInfoData();
        currLevel = heroData[HeroInfomationType.Level];
        levelIndex = currLevel - 1;
        currAtk = attributeData[levelIndex].Atk;

        SetSkillButtonActive();
        SetSelection();
        SetHeroInfo();
        SetRedTips();
    }

    // 進入技能說明
    private void OnSkillDescrButtonClick()
    {
        // Skill0 is the "nothing shown" marker, so the button does nothing when no description is
        // open.
        if(currDisplaySkillName == ItemName.Skill0)
        {
            return;
        }

        ItemName index;
        string currShowSkill = currDisplaySkillName.ToString();

        // isSelection reports which slot, if any, holds the shown skill. Equipping is refused when
        // both slots are taken, and a tip is shown instead.
        bool isSel = isSelection(currShowSkill, out index);

        //若是當前裝備的話，則是卸除，反之則是嘗試裝備
        if (isSel)
        {
            //卸除Skill
            seletionSkillData[index] = "Null";

            // Slot Skill0 is drawn by Skill1Image and slot Skill1 by Skill2Image.
            if(index == ItemName.Skill0)
            {
                Skill1Image.sprite = UnUsedSp;
            }
            else
            {
                Skill2Image.sprite = UnUsedSp;
            }

            isChange = true;
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);

        }
        else
        {
            bool IsEmpty = HasEmpty(out index);

            if (IsEmpty)
            {
                //有空裝備
                //裝備Skill
                seletionSkillData[index] = currShowSkill;

                ItemName selectionSKill = (ItemName)Enum.Parse(typeof(ItemName), currShowSkill);
                string skillIcon = JsonOperation.ReadSkillDescr(selectionSKill).Skill_SkillIcon;
                Sprite skillsp = Resources.Load<Sprite>("Sprite/SkillPicture/" + skillIcon);

                if (index == ItemName.Skill0)
                {
                    Skill1Image.sprite = skillsp;    
                }
                else
                {
                    Skill2Image.sprite = skillsp;    
                }

                isChange = true;
                AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
            }
            else
            {
                //沒空位
                AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
                DisplayTips(LTLocalization.GetText("Hero_CantEquip"));
                // This returns before the close animation, so the description panel stays open
                // when both slots are full.
                return;
            }
        }

        //關閉技能說明視窗
        skillInfoWindowParent
            .DOLocalMoveY(1300, curveDurataion)
            .SetEase(curve)
            .OnComplete(() =>
            {
                skillInfoWindowParent.gameObject.SetActive(false);
                DescrWindowMask.SetActive(false);
            });

        mask.DOFade(0, curveDurataion);
        // Resetting to the marker value makes further clicks on the action button ignored until
        // another skill is shown.
        currDisplaySkillName = ItemName.Skill0;

    }

    private void DisplayTips(string content)
    {
        if(tipsCG == null)
        {
            tipsCG = tipsGo.GetComponent<CanvasGroup>();
            tipsText = tipsCG.transform.GetChild(0).GetComponent<Text>();
            seq = DOTween.Sequence();
        }

        // A tip still fading is killed so the new text restarts the fade from its current alpha
        // rather than running two sequences together.
        if (seq.IsPlaying())
        {
            seq.Kill();  
        }
    

        LTLocalization.SetText(tipsText, content);
        //動態調整圖片長度
        float width = tipsText.preferredWidth;
        RectTransform rect = tipsGo.GetComponent<RectTransform>();
        // The background is 450 units wider than the text's preferred width. For example, text 300
        // wide gives a 750-wide tip.
        width += 450;
        Vector2 size = rect.sizeDelta;
        size.x = width;
        rect.sizeDelta = size;

        seq = DOTween.Sequence();

        // Fades in, holds for one second, then fades out, each fade taking UIChangeDuration.
        seq.Append(tipsCG.DOFade(1, MonitorData.Instance.UIChangeDuration))
            .AppendInterval(1)
            .Append(tipsCG.DOFade(0,MonitorData.Instance.UIChangeDuration));
    }

    // Update is called once per frame
    private void Update()
    {
        // The Escape key, which is the Android back key in Unity, takes the same path as the close
        // button, including saving.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BtnBack();
            return;
        }
    }

    #endregion

    #region 技能欄位相關

    /// <summary>
    /// 設置技能Button可按性
    /// </summary>
    private void SetSkillButtonActive()
    {
        
        // The lab's RoleSkill entries decide each button. A value of 0 wires the handler that
        // shows the unlock-level tip. Any other value wires the description handler and sets the
        // skill icon.
        Dictionary<ItemName, int> roleSkillData = XmlOperation.LoadLabInfo()[LabType.RoleSkill];
        foreach (ItemName SkillName in roleSkillData.Keys)
        {
            string SkillNameStr = SkillName.ToString();
            ItemName skill = (ItemName)Enum.Parse(typeof(ItemName), SkillNameStr);

            bool isUnlock = roleSkillData[SkillName] == 0;

            // Each key's name must match a child under "window" in SkillListWindow; the handlers
            // later parse that child's name back into ItemName.
            Transform buttonTransform = SkillListWindow.Find("window/" + SkillNameStr);

            
            if (isUnlock)
            {
                //不可點擊按鈕
                Button originButton = buttonTransform.GetComponent<Button>();
                // Listeners are cleared first because this runs on every enable, and repeated
                // wiring would stack handlers.
                originButton.onClick.RemoveAllListeners();
                originButton.onClick.AddListener(OnUnActiveSkillButtonClick);
            }
            else
            {
                //可點擊按鈕
                Button originButton = buttonTransform.GetComponent<Button>();
                originButton.onClick.RemoveAllListeners();
                originButton.onClick.AddListener(OnSkillButtonClick);


                //指定技能圖片
                string skillIcon = JsonOperation.ReadSkillDescr(skill).Skill_SkillIcon;
                Sprite skillsp = Resources.Load<Sprite>("Sprite/SkillPicture/" + skillIcon);
                Image image = buttonTransform.GetComponent<Image>();
                image.sprite = skillsp;                   
            }
        }
    }

    private void OnUnActiveSkillButtonClick()
    {
        if (pressed == true)
            return;

        // The clicked button is found through the selected object, and its name must parse as an
        // ItemName or Enum.Parse throws.
        GameObject go = EventSystem.current.currentSelectedGameObject;
        if(go == null)
        {
            Debug.Log(go);
            return;      
        }

        ItemName skillItemName = (ItemName)Enum.Parse(typeof(ItemName), go.name);
        
        SkillDescrConfig descr = JsonOperation.ReadSkillDescr(skillItemName);
        int unlockLv = descr.Skill_UnlockLv;


        //若沒解鎖的話顯示沒解鎖的技能
        DisplayTips(string.Format(LTLocalization.GetText("Hero_SkillUnlock"),unlockLv));
       
        // Any marker on this button is cleared even while the skill is still locked.
        ClickRedTips(go.transform, go.name);
        //聲音
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
    }

    /// <summary>
    /// 顯示該技能說明
    /// </summary>
    private void OnSkillButtonClick()
    {
        if (pressed == true)
            return;

        //遊戲內移除紅點提示
        GameObject go = EventSystem.current.currentSelectedGameObject;
        if(go == null)
        {
            Debug.Log(go);
            return;        
        }

        ItemName skillItemName = (ItemName)Enum.Parse(typeof(ItemName), go.name);
        DisplaySkillDescr(skillItemName);


        ClickRedTips(go.transform, go.name);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    /// <summary>
    /// 展示目前已裝備的技能
    /// </summary>
    private void OnSelectionButtonClick()
    {
        if (pressed == true)
            return;

        GameObject go = EventSystem.current.currentSelectedGameObject;
        if(go == null)
        {
            Debug.Log(go);
            return;       
        }
        // The slot button's own name, Skill0 or Skill1, is the key into the slot dictionary.
        ItemName index = (ItemName)Enum.Parse(typeof(ItemName), go.name);
        // Tapping an empty slot plays the reject sound and opens nothing.
        if (seletionSkillData[index] == "Null") 
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
            return;
        }

        ItemName skillItemName = (ItemName)Enum.Parse(typeof(ItemName), seletionSkillData[index]);
        DisplaySkillDescr(skillItemName);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    /// <summary>
    /// 設置英雄資訊
    /// </summary>
    private void SetHeroInfo()
    {
        //Lv.N
        LTLocalization.SetText(levelText, currLevel.ToString());

        //經驗要去算
        int exp = heroData[HeroInfomationType.EXP];
        if (currLevel < MonitorData.Instance.HeroMaxLevel)
        {
            // RequireExp is treated as the total needed to reach the current level, so progress is
            // exp minus that. For example, exp 150, RequireExp 100 and ToNextLevelExp 200 show "50
            // / 200" and a fill of 0.25.
            int currExp = exp - attributeData[levelIndex].RequireExp;
            int needExp = attributeData[levelIndex].ToNextLevelExp;
            LTLocalization.SetText(expText, string.Format("{0} / {1}", currExp, needExp));
            float per = (float)currExp / needExp;
            levelPercentImage.fillAmount = per;
        }
        else
        {
            // At max level the experience text is hidden and the bar is shown full.
            expText.gameObject.SetActive(false);
            levelPercentImage.fillAmount = 1;
        }


        //生命值、攻擊力
        float hp = attributeData[levelIndex].Health;
        LTLocalization.GetText(hpText, "Hero_HPLabel");
        LTLocalization.SetText(hpValueText, hp.ToString());
        
        LTLocalization.GetText(atkText, "Hero_ATKLabel");
        LTLocalization.SetText(atkValueText, currAtk.ToString());
    }

    /// <summary>
    /// 設置英雄技能
    /// </summary>
    private void SetSkillInfo()
    {
        // Opens the description for the first filled slot, checking Skill0 before Skill1, and
        // hides the panel if both are empty.
        if (!seletionSkillData[ItemName.Skill0].Equals("Null"))
        {
            ItemName skillItemName = (ItemName)Enum.Parse(typeof(ItemName), seletionSkillData[ItemName.Skill0]);
            DisplaySkillDescr(skillItemName);
        }
        else if (!seletionSkillData[ItemName.Skill1].Equals("Null"))
        {
            ItemName skillItemName = (ItemName)Enum.Parse(typeof(ItemName), seletionSkillData[ItemName.Skill1]);
            DisplaySkillDescr(skillItemName);
        }
        else
        {
            skillInfoWindowParent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 設置指定技能的說明，包含冷卻時間與技能效果
    /// </summary>
    protected void DisplaySkillDescr(ItemName skillName)
    {
        currDisplaySkillName = skillName;

        /*進行動畫*/
        skillInfoWindowParent.gameObject.SetActive(true);
        DescrWindowMask.SetActive(true);

        // Slides the panel to local Y 0 after a 0.1 s delay. Both close paths slide it upward and
        // deactivate it on completion.
        skillInfoWindowParent
            .DOLocalMoveY(0, curveDurataion)
            .SetEase(curve)
            .SetDelay(0.1f); 

        mask.DOFade(oriAphla, curveDurataion);

        //技能名
        SkillDescrConfig ItemStringSkillDescr = JsonOperation.ReadSkillDescr(skillName);
        LTLocalization.GetText(skillNameText, ItemStringSkillDescr.Skill_NameKey);

        //技能圖
        Sprite skillsp = Resources.Load<Sprite>("Sprite/SkillPicture/" + ItemStringSkillDescr.Skill_SkillIcon);
        skillIconImage.sprite = skillsp;

        //距離下次使用時間以及技能描述
        SkillDataConfig lvData = JsonOperation.ReadSkillDataWithLv(levelIndex)[skillName];
        string header = LTLocalization.GetText("Hero_CoolDown");
        //如果為被動技能，則顯示被動
        if (ItemStringSkillDescr.Skill_SkillType == 2)
        {
            LTLocalization.SetText(coolDownLabelText, string.Format("  {1}", header, LTLocalization.GetText("Hero_Passive")));
        }
        else
        {
            LTLocalization.SetText(coolDownLabelText, string.Format("{0} {1}S", header, lvData.Skill_Cd));
        }


        //技能描述
        string descr = GetSkillDescr(skillName, ItemStringSkillDescr, lvData);
        LTLocalization.SetText(skillDescrText, descr);

        //上方的button相關

        ItemName index;
        string currShowSkill = currDisplaySkillName.ToString();
        // The action button's label follows the equip state: unequip if a slot holds the skill,
        // equip otherwise.
        bool isSel = isSelection(currShowSkill, out index);
        if (isSel)
        {
            //已經被裝備就顯示卸除
            LTLocalization.GetText(SkillDescrText, "Samlab_DemountButton");
        }
        else
        {
            //反之要顯示裝備
            LTLocalization.GetText(SkillDescrText, "Samlab_EquipButton");
        }
    }

    #region 輔助函式

    /// <summary>
    /// 取得技能說明，在取得時替換數字
    /// </summary>
    /// <param name="skillName"></param>
    /// <param name="skillDescr"></param>
    /// <param name="lvData"></param>
    /// <returns></returns>
    private string GetSkillDescr(ItemName skillName, SkillDescrConfig skillDescr,SkillDataConfig lvData)
    {
        string descr = LTLocalization.GetText(skillDescr.Skill_DescrKey);
        // Both power values are computed from the current level's attack, then substituted into
        // the localized text by SkillDescrHolder.
        float power1 = lvData.GetSkillPower1(currAtk);
        float power2 = lvData.GetSkillPower2(currAtk);

        descr = SkillDescrHolder.GetDescrWithValue(skillName, descr, power1, power2);
        return descr;
    }

    /// <summary>
    /// 取得哪個技能為空，若都被占用則回傳false
    /// </summary>
    /// <returns>The empty.</returns>
    private bool HasEmpty(out ItemName index)
    {
        if (seletionSkillData[ItemName.Skill0] == "Null")
        {
            index = ItemName.Skill0;
            return true;
        }
        else if (seletionSkillData[ItemName.Skill1] == "Null")
        {
            index = ItemName.Skill1;
            return true;
        }
        // Build0 is only a placeholder for the out parameter when no slot is free; callers check
        // the return value before using it.
        index = ItemName.Build0;
        return false;
    }

    /// <summary>
    /// 判斷SkillName是否為當前被選擇技能，若是則透過out回傳對應的index
    /// </summary>
    /// <param name="theName"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private bool isSelection(string theName, out ItemName index)
    {
        //目前只有兩個欄位
        if (seletionSkillData[ItemName.Skill0].Equals(theName))
        {
            index = ItemName.Skill0;
            return true;
        }
        else if (seletionSkillData[ItemName.Skill1].Equals(theName))
        {
            index = ItemName.Skill1;
            return true;
        }

        index = ItemName.Build0;
        return false;
    }

    #endregion
    #endregion

    #region 選擇技能區塊欄位

    private void SetSelection()
    {
        //第一格
        string index = seletionSkillData[ItemName.Skill0];
        // Empty slots leave their image untouched, so the slot keeps whatever sprite it already
        // had.
        if (index != "Null")
        {
            ItemName skill = (ItemName)Enum.Parse(typeof(ItemName), index);
            string skillIcon = JsonOperation.ReadSkillDescr(skill).Skill_SkillIcon;
            Sprite skillsp = Resources.Load<Sprite>("Sprite/SkillPicture/" + skillIcon);
            Skill1Image.sprite = skillsp;
        }

        //第二格
        string index2 = seletionSkillData[ItemName.Skill1];
        if (index2 != "Null")
        {
            ItemName skill = (ItemName)Enum.Parse(typeof(ItemName), index2);
            string skillIcon = JsonOperation.ReadSkillDescr(skill).Skill_SkillIcon;
            Sprite skillsp = Resources.Load<Sprite>("Sprite/SkillPicture/" + skillIcon);
            Skill2Image.sprite = skillsp;
        }

        // Cleared before adding, since SetSelection runs on every enable.
        Skill1Button.onClick.RemoveAllListeners();
        Skill2Button.onClick.RemoveAllListeners();
        Skill1Button.onClick.AddListener(OnSelectionButtonClick);
        Skill2Button.onClick.AddListener(OnSelectionButtonClick);
    }

    /// <summary>
    /// 改變技能狀態
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="skill">Skill.</param>
    private void ChangeSelectionSkill(ItemName index, ItemName skill)
    {
    }

    #endregion

    #region 返回與資料保存

    protected virtual void BtnBack()
    {
        if (pressed == true)
            return;

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        // Saving happens before BackToWorldMap is handed this object.
        SaveData();

        WorldMap.instance.BackToWorldMap(gameObject);
    }

    /// <summary>
    /// 保存資料
    /// </summary>
    private void SaveData()
    {
        // Both slots are written together, then WriteXmlFile flushes the XML once.
        if (isChange)
        {
            XmlOperation.SaveSeletionSkill(ItemName.Skill0, seletionSkillData[ItemName.Skill0]);
            XmlOperation.SaveSeletionSkill(ItemName.Skill1, seletionSkillData[ItemName.Skill1]);
            XmlOperation.WriteXmlFile();
        }
    }

    #endregion

    #region 紅點提示
    /// <summary>
    /// 設置紅點提示
    /// </summary>
    private void SetRedTips()
    {
        //檢查XML是否有該place
        Dictionary<SceneName, List<string>> redTipsData = XmlOperation.LoadRedTipsData();
        // With no entry for the Hero scene, no markers are switched on.
        if (!redTipsData.ContainsKey(SceneName.Hero)) { return ; }

        //若有則設置每個name的child為true
        List<string> content = redTipsData[SceneName.Hero];
        for (int i = 0; i < content.Count; i++)
        {
            string name = content[i];
            // Each listed name must match a button under "window". A missing button makes child
            // null, and the next Find throws. A missing "New" child is only skipped.
            Transform child = SkillListWindow.Find("window/" + name);
            Transform redTips = child.Find("New");
            if (redTips == null)
            {
                continue;
            }
            redTips.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 點擊取消紅點提示
    /// </summary>
    /// <param name="child">子物件的Transform</param>
    protected void ClickRedTips(Transform child, string name)
    {
        Transform newIcone = child.Find("New");
        // Only a visible marker is hidden and removed from the red-tip XML, so repeat clicks don't
        // write again.
        if (newIcone != null && newIcone.gameObject.activeInHierarchy)
        {
            newIcone.gameObject.SetActive(false);
            XmlOperation.RemoveRedTipsDataXML(SceneName.Hero, name);
        }
    }
    #endregion

    #region 解析度調整

    /// <summary>
    /// 檢查解析度
    /// </summary>
    protected virtual void CheckResolution()
    {
        //指定螢幕長寬
        float screenX = Screen.width;
        float screenY = Screen.height;
        // Wider screens get larger panels. A 1024x768 screen (about 1.33) gets 0.62, and 1920x1080
        // (about 1.78) gets 0.82. Above 2, for example 2340x1080 at about 2.17, no branch runs and
        // the scales stay as authored.
        float ratio = screenX / screenY;

        if (ratio <= 1.4f)
        {
            //解析度4:3
            Vector3 scale = new Vector3(0.62f, 0.62f, 1f);
            SamRect.localScale = scale;
            SkillListWindow.localScale = scale;
            heroWindowParent.localScale = scale;
            SkillChoiseWindow.localScale = scale;
        }
        else if (ratio <= 1.78f)
        {
            //解析度 16:9
            Vector3 scale = new Vector3(0.82f, 0.82f, 1f);
            SamRect.localScale = scale;
            SkillListWindow.localScale = scale;
            heroWindowParent.localScale = scale;
            SkillChoiseWindow.localScale = scale;
        }
        else if (ratio <= 2f)
        {
            // 解析度 19.5 : 9
            Vector3 scale = new Vector3(0.93f, 0.93f, 1f);
            SamRect.localScale = scale;
            SkillListWindow.localScale = scale;
            heroWindowParent.localScale = scale;
            SkillChoiseWindow.localScale = scale;
        }
    }

    #endregion

    #region 按下技能說明後關閉取消說明窗的功能

    public virtual void OnPointerDown(PointerEventData eventData)
    {
       
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        // Only a release whose raycast hits DescrWindowMask itself closes the panel. Releases over
        // the panel or its children do nothing.
        GameObject go = eventData.pointerCurrentRaycast.gameObject;

        if(go != null && go.GetInstanceID() == DescrWindowMask.GetInstanceID())
        {
            /*關閉技能說明視窗*/
            skillInfoWindowParent
                .DOLocalMoveY(1125, curveDurataion)
                .SetEase(curve)
                .OnComplete(() =>
                {
                    skillInfoWindowParent.gameObject.SetActive(false);
                    DescrWindowMask.SetActive(false);
                });

            mask.DOFade(0, curveDurataion);
            // Resets to the "nothing shown" marker, as the action-button close path does.
            currDisplaySkillName = ItemName.Skill0;
        }
    }
    #endregion
}
