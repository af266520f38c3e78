/*
 * An enemy encyclopedia screen. It builds matching lists of enemy names and met flags from saved
 * meet data and applies them to a grid of icon buttons. Clicking an icon shows that enemy's
 * picture, grades, description and up to three skill descriptions on the right. Awake scales the
 * panels to the screen aspect, then Start runs Init: fill the lists, collect the icons, tint them
 * and show the first met enemy. Icon clicks fade the right side out, swap its content through
 * SetEnemyInfomation and fade it back in, and a cooldown counted down in Update spaces the clicks.
 * The pressed flag, set by BtnBack and cleared in OnEnable, blocks input while the screen is
 * closing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class Specters : MonoBehaviour
{
    /// <summary>
    /// The three panel roots that CheckResolution rescales to fit the screen's aspect ratio.
    /// </summary>
    public Transform LeftTransform;
    public Transform RightTransform;
    public Transform MiddleTransform;
    #region 图片左右切换
    /// <summary>
    /// Paged scroll view of the icon grid; its currentPageIndex is kept between 0 and maxIndex by
    /// the up and down buttons.
    /// </summary>
    public ScrollPage sp;
    public int gridCount = 9;
    public int maxIndex = 3;
    private int currIndex = 2;
    /// <summary>
    /// Marker that OnEnmeyBeClick moves into the clicked icon's cell.
    /// </summary>
    public GameObject highLight;
    #endregion
    public Transform EnemyIconParent;
    #region 上下翻页按钮
    public Button UpButton;
    public Button DownButton;
    /// <summary>
    /// Filled by GetEnemyImage in grid order, so entry i pairs with nameList[i] and displayList[i].
    /// </summary>
    private List<Image> enemyIconImageList;
    private List<Button> enemyIconButtonList;
    #endregion
    #region 入场动画
    public Animator animator;
    #endregion
    #region 关闭图鉴按钮
    public Button CloseBtn;
    public Text TitleText;
    private bool pressed = false;
    #endregion
    #region 右侧内容
    public Transform enemyPictureParent;
    public Text EnemeyNameText;
    public Text AtkGradeText;
    public Text HealthGradeText;
    public Text SpeedGradeText;
    public Text EnemyeDescrText;
    public Text SkillDescrText;
    public Button SkillLeftBtn;
    public Button SkillRightBtn;
    private int highLightIndex;
    /// <summary>
    /// Click cooldown in seconds. OnEnmeyBeClick sets it to half of UIChangeDuration, Update counts
    /// it down, and -1 means no cooldown is running.
    /// </summary>
    private float dealta = -1f;
    /// <summary>
    /// Cache of picture objects by enemy name, so each prefab is instantiated only once and then
    /// toggled on and off.
    /// </summary>
    private Dictionary<string, GameObject> enemyPictureDict;
    /// <summary>
    /// SetEnemyInfomation deactivates this before showing another picture, so Init seeds it with
    /// the scene's Dictionary picture.
    /// </summary>
    private GameObject currPicture = null;
    private CanvasGroup currCG;
    /// <summary>
    /// Info panels that fade out and in together when the shown enemy changes.
    /// </summary>
    public List<CanvasGroup> EnemyInfoCGList;
    public CanvasGroup SkillCG;
    public CanvasGroup leftBtnCG;
    public CanvasGroup rightBntCG;
    public CanvasGroup skillBottomCG;


    /// <summary>
    /// Parallel to nameList. True marks an enemy the player has met, and its icon becomes
    /// clickable.
    /// </summary>
    private List<bool> displayList;
    private List<string> nameList;

    private int skillIndex = 0;
    /// <summary>
    /// Three skill slots filled from slot 0 upward; an empty string marks an unused slot, and the
    /// arrow buttons rely on that.
    /// </summary>
    private List<string> skillDescrList = new List<string>() { string.Empty, string.Empty, string.Empty };
    private string currName = string.Empty;

    /// <summary>
    /// Appends each name and its met flag. Adds to the two lists sometimes interleave, but both end
    /// up with the same 32 entries in the same order, and that position is the grid slot.
    /// </summary>
    private void LevelWithName(List<string> nameList, List<bool> boolList)
    {
        nameList.Add("Dictionary");
        nameList.Add("WeaponMaster");
        nameList.Add("Headlibrarian");
        boolList.Add(isMeetedEnemy("Dictionary"));
        boolList.Add(isMeetedEnemy("WeaponMaster"));
        boolList.Add(isMeetedEnemy("Headlibrarian"));
       

        nameList.Add("Syringe");
        nameList.Add("Nurse");
        boolList.Add(isMeetedEnemy("Syringe"));
        nameList.Add("Doctor");
        boolList.Add(isMeetedEnemy("Nurse"));
        boolList.Add(isMeetedEnemy("Doctor"));
        nameList.Add("Gentle");
        nameList.Add("Purple");
        boolList.Add(isMeetedEnemy("Gentle"));
        boolList.Add(isMeetedEnemy("Purple"));

        nameList.Add("Doggy");
        nameList.Add("LadySinger");
        nameList.Add("Doorman");
        nameList.Add("General");
        nameList.Add("Humanlike");
        nameList.Add("Mummy");
        nameList.Add("Thief");
        boolList.Add(isMeetedEnemy("Doggy"));
        boolList.Add(isMeetedEnemy("LadySinger"));
        boolList.Add(isMeetedEnemy("Doorman"));
        boolList.Add(isMeetedEnemy("General"));
        boolList.Add(isMeetedEnemy("Humanlike"));
        boolList.Add(isMeetedEnemy("Mummy"));
        boolList.Add(isMeetedEnemy("Thief"));
        nameList.Add("Werewolf");
        boolList.Add(isMeetedEnemy("Werewolf"));
        nameList.Add("Sanbad");
        nameList.Add("Volture");
        boolList.Add(isMeetedEnemy("Sanbad"));
        boolList.Add(isMeetedEnemy("Volture"));
        nameList.Add("Storm");
        nameList.Add("Clown");
        nameList.Add("Tech");
        boolList.Add(isMeetedEnemy("Storm"));
        boolList.Add(isMeetedEnemy("Clown"));
        boolList.Add(isMeetedEnemy("Tech"));
        nameList.Add("Poet");
        nameList.Add("Smoker");
        boolList.Add(isMeetedEnemy("Poet"));
        boolList.Add(isMeetedEnemy("Smoker"));
        nameList.Add("Ninja");
        boolList.Add(isMeetedEnemy("Ninja"));
        nameList.Add("Dracula");
        nameList.Add("Gargoyle");
        boolList.Add(isMeetedEnemy("Dracula"));
        boolList.Add(isMeetedEnemy("Gargoyle"));
        nameList.Add("King");
        boolList.Add(isMeetedEnemy("King"));
        nameList.Add("Boar");
        boolList.Add(isMeetedEnemy("Boar"));
        nameList.Add("Frost");
        boolList.Add(isMeetedEnemy("Frost"));
        nameList.Add("Bomber");
        boolList.Add(isMeetedEnemy("Bomber"));
        nameList.Add("Typhoon");
        boolList.Add(isMeetedEnemy("Typhoon"));
        nameList.Add("Shooter");
        boolList.Add(isMeetedEnemy("Shooter"));
    }



    /// <summary>
    /// Returns true only when the meet data has an entry for the name and its value is not "0"; a
    /// missing entry counts as not met.
    /// </summary>
    private bool isMeetedEnemy(string enemyName)
    {
        if (!XmlOperation.LoadEnemyMeetData().ContainsKey(enemyName))
            return false;
        else if (XmlOperation.LoadEnemyMeetData()[enemyName] != "0")
            return true;
        else
            return false;
    }


    #endregion

    #region MonoBehaviour Function

    private void Awake()
    {
        this.CheckResolution();
    }


    private void Start()
    {
        AudioController.Instance.BGMPlay(AudioName.BGM_WorldMap);
        this.Init();
    }

    /// <summary>
    /// Clears the closing flag so the screen takes input again when it is re-enabled after BtnBack.
    /// </summary>
    private void OnEnable()
    {
        pressed = false;
    }

    /// <summary>
    /// Order matters: the lists must exist before GetEnemyImage and SetEnemyContent index them, and
    /// the picture cache must hold currPicture before SetEnemyInfomation hides it.
    /// </summary>
    private void Init()
    {

        LTLocalization.GetText(TitleText, "Specters_TitleText");

        CloseBtn.onClick.AddListener(BtnBack);

        skillDescrList = new List<string>() { string.Empty, string.Empty, string.Empty };
        nameList = new List<string>();
        displayList = new List<bool>();
        enemyPictureDict = new Dictionary<string, GameObject>();
        // The Dictionary picture already sits in the scene, so it is registered in the cache
        // instead of being loaded from Resources.
        var cPic = transform.Find("MiddleContent/Enmey/Dictionary").gameObject;
        enemyPictureDict.Add("Dictionary", cPic);
        currPicture = cPic;
        LevelWithName(nameList, displayList);


        this.GetEnemyImage();
        this.SetEnemyContent(currIndex);

        UpButton.onClick.AddListener(this.OnUpButtonClick);
        DownButton.onClick.AddListener(this.OnDownButtonClick);
        SkillLeftBtn.onClick.AddListener(this.OnLeftBtnClick);
        SkillRightBtn.onClick.AddListener(this.OnRightBtnClick);
        // Shows the first met enemy in list order. If none has been met, nothing is shown here and
        // every icon stays disabled.
        for (int i = 0; i < displayList.Count; ++i)
        {
            if (displayList[i])
            {
                Dictionary<EnemyDataType, string> a = JsonOperation.ReadEnemyDataJson()[nameList[i]];
                this.SetEnemyInfomation(a, nameList[i]);
                break;
            }
        }

    }

    /// <summary>
    /// Steps the page back by one. At page 0 it plays the refusal sound and leaves the page as it
    /// is.
    /// </summary>
    private void OnDownButtonClick()
    {
        if (sp.currentPageIndex <= 0)
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
            return;
        }
        --sp.currentPageIndex;
        sp.SetPage(sp.currentPageIndex);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    /// <summary>
    /// Mirror of OnDownButtonClick, capped at maxIndex.
    /// </summary>
    private void OnUpButtonClick()
    {
        if (sp.currentPageIndex >= maxIndex)
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
            return;
        }
        ++sp.currentPageIndex;
        sp.SetPage(sp.currentPageIndex);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    /// <summary>
    /// Hides both arrows when slot 0 is empty or slots 1 and 2 are both empty, which means fewer
    /// than two skills because slots fill from 0. With now set, the alpha changes instantly;
    /// otherwise it fades over a third of UIChangeDuration.
    /// </summary>
    private void SetLRBtn(bool now = false)
    {
        if (string.IsNullOrEmpty(skillDescrList[0]) || (string.IsNullOrEmpty(skillDescrList[1]) && string.IsNullOrEmpty(skillDescrList[2])))
            if (now)
            {
                leftBtnCG.alpha = 0f;
                rightBntCG.alpha = 0f;
            }
            else
            {
                leftBtnCG.DOFade(0f, MonitorData.Instance.UIChangeDuration / 3f);
                rightBntCG.DOFade(0f, MonitorData.Instance.UIChangeDuration / 3f);
            }
        else
            if (now)
        {
            leftBtnCG.alpha = 1f;
            rightBntCG.alpha = 1f;
        }
        else
        {
            leftBtnCG.DOFade(1f, MonitorData.Instance.UIChangeDuration / 3f);
            rightBntCG.DOFade(1f, MonitorData.Instance.UIChangeDuration / 3f);
        }
    }

    /// <summary>
    /// An alpha of exactly 0 means the arrows are hidden. Stepping past the end or onto an empty
    /// slot wraps to 0; with two skills, index 1 goes to 2, which is empty, so it becomes 0.
    /// </summary>
    private void OnRightBtnClick()
    {
        if (pressed || rightBntCG.alpha == 0f)
            return;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        ++skillIndex;
        if (skillIndex >= skillDescrList.Count || string.IsNullOrEmpty(skillDescrList[skillIndex]))
            skillIndex = 0;
        SkillDescrChangeAnimation(skillIndex);
    }

    /// <summary>
    /// Example with two skills at index 0: the index drops to -1 and wraps to 2, which is empty, so
    /// the method recurses, lands on 1 and animates slot 1.
    /// </summary>
    private void OnLeftBtnClick()
    {
        if (pressed || leftBtnCG.alpha == 0f || string.IsNullOrEmpty(skillDescrList[0]))
            return;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        --skillIndex;
        // Wraps to the last slot and then recurses past empty slots. This ends because the click
        // is ignored unless slot 0 holds a skill.
        if (skillIndex < 0)
            skillIndex = 2;
        if (string.IsNullOrEmpty(skillDescrList[skillIndex]))
            this.OnLeftBtnClick();
        else
            SkillDescrChangeAnimation(skillIndex);
    }


    /// <summary>
    /// Walks each column under EnemyIconParent and then each cell in that column, so icon order is
    /// column by column. Every icon button gets the same click handler.
    /// </summary>
    private void GetEnemyImage()
    {
        enemyIconImageList = new List<Image>();
        enemyIconButtonList = new List<Button>();
        for (int i = 0; i < EnemyIconParent.childCount; ++i)
        {
            Transform col = EnemyIconParent.GetChild(i);

            for (int j = 0; j < col.childCount; ++j)
            {
                Transform container;
                // The very first cell keeps its icon at child 1; every other cell keeps it at
                // child 0.
                if (i == 0 && j == 0)
                    container = col.GetChild(j).GetChild(1);
                else
                    container = col.GetChild(j).GetChild(0);
                enemyIconImageList.Add(container.GetComponent<Image>());
                Button btn = container.GetComponent<Button>();
                enemyIconButtonList.Add(btn);
                btn.onClick.AddListener(this.OnEnmeyBeClick);
            }
        }
    }

    /// <summary>
    /// Icons past the end of nameList are hidden. Met enemies get a white, clickable icon; unmet
    /// ones get a black, disabled icon.
    /// </summary>
    private void SetEnemyContent(int index)
    {
        for (int i = 0; i < enemyIconImageList.Count; ++i)
        {
            if (i >= nameList.Count)
            {
                enemyIconImageList[i].gameObject.SetActive(false);
            }
            else if (displayList[i])
            {
                enemyIconButtonList[i].enabled = true;
                enemyIconImageList[i].color = Color.white;
            }
            else
            {
                enemyIconButtonList[i].enabled = false;
                enemyIconImageList[i].color = Color.black;
            }
        }
    }

    /// <summary>
    /// Finds the clicked icon through the EventSystem's selected object and uses that object's name
    /// as the enemy key, so icon names must match the JSON data keys.
    /// </summary>
    private void OnEnmeyBeClick()
    {
        if (pressed)
            return;
        GameObject current = EventSystem.current.currentSelectedGameObject;
        // Clicks during the cooldown are ignored.
        if (dealta > 0f)
            return;
        highLight.SetActive(true);
        highLight.transform.SetParent(current.transform.parent);
        highLight.transform.localPosition = Vector3.zero;
        // First sibling places the marker behind the icon in the cell's draw order.
        highLight.transform.SetAsFirstSibling();
        highLightIndex = currIndex;
        string navmeName = current.name;
        EnemyInfoChangeAnimation(navmeName);
        // Starts the cooldown. Update counts it down and clicks are blocked until it reaches zero.
        dealta = MonitorData.Instance.UIChangeDuration / 2f;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    private void Update()
    {
        // Escape does the same as the close button, including its guard against repeated presses.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.BtnBack();
            return;
        }

        if (dealta > 0f)
        {
            dealta -= Time.deltaTime;
            // Once the countdown crosses zero it snaps to -1, so the check in OnEnmeyBeClick reads
            // the cooldown as over.
            if (dealta <= 0f)
                dealta = -1f;
        }
    }

    /// <summary>
    /// Swaps the picture, then fills the name, grades, description and skills. An empty name does
    /// nothing.
    /// </summary>
    private void SetEnemyInfomation(Dictionary<EnemyDataType, string> data, string enemyName)
    {
        if (enemyName == string.Empty)
            return;

        #region 设置图片
        if (enemyPictureDict.ContainsKey(enemyName))
        {
            currPicture.SetActive(false);
            enemyPictureDict[enemyName].SetActive(true);
            currPicture = enemyPictureDict[enemyName];
            currCG = currPicture.GetComponent<CanvasGroup>();
        }
        else
        {
            currPicture.SetActive(false);
            // A picture not yet cached is loaded from the Resources folder using the enemy name.
            // If the prefab is missing, the name is logged and the method returns with the old
            // picture already hidden and the text unchanged.
            GameObject gObject = (GameObject)Resources.Load("Prefabs/UI/EnemyPicture/" + enemyName);
            if (gObject == null)
            {
                Debug.Log(enemyName);
                return;
            }
            GameObject sObject = Instantiate<GameObject>(gObject, enemyPictureParent);
            enemyPictureDict.Add(enemyName, sObject);
            currPicture = sObject;
            currCG = currPicture.GetComponent<CanvasGroup>();
        }
        #endregion
        #region 设置敌人名字
        LTLocalization.GetText(EnemeyNameText, "Enemy_" + enemyName);//敌人名字
        #endregion
        #region 设置攻击力+移动速度+生命值
        // float.Parse throws if a grade is not a number in the current culture.
        float da = float.Parse(data[EnemyDataType.DamageGrade]);
        float sp = float.Parse(data[EnemyDataType.SpeedGrade]);
        float he = float.Parse(data[EnemyDataType.HealthGrade]);
        SetGrade(da, sp, he);
        #endregion

        // Fallback localization key used when the data has no tag.
        string tag = "[N]Tag";
        if (data.ContainsKey(EnemyDataType.Tag))
            tag = data[EnemyDataType.Tag];
        LTLocalization.SetText(EnemyeDescrText, tag);//敌人描述

        // GetSkill must run first because SetSkill and SetLRBtn read the slots it fills. Slot 0 is
        // then shown at once and the arrows fade to match the skill count.
        this.GetSkill(data);
        LTLocalization.SetText(SkillDescrText, string.Empty);
        this.SetSkill(0, true);
        this.SetLRBtn();
    }

    /// <summary>
    /// Ignores a repeat of the enemy already shown. It fades the picture and the info panels out in
    /// parallel, applies the new content when the fade ends, then joins fade-in tweens. By then
    /// currCG points at the new picture's group.
    /// </summary>
    private void EnemyInfoChangeAnimation(string enemyName)
    {
        if (enemyName == string.Empty || enemyName == currName)
            return;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        currName = enemyName;
        Sequence seq = DOTween.Sequence();
        // The data is read before any fade starts, so a name missing from the JSON fails at once
        // instead of mid-animation.
        Dictionary<EnemyDataType, string> data = JsonOperation.ReadEnemyDataJson()[enemyName];
        seq.Join(currCG.DOFade(0f, MonitorData.Instance.UIChangeDuration / 3f));
        for (int i = 0; i < EnemyInfoCGList.Count; ++i)
            seq.Join(EnemyInfoCGList[i].DOFade(0f, MonitorData.Instance.UIChangeDuration / 3f));
        seq.OnComplete(() =>
        {
            this.SetEnemyInfomation(data, enemyName);
            seq.Join(currCG.DOFade(1f, MonitorData.Instance.UIChangeDuration / 3f));
            for (int i = 0; i < EnemyInfoCGList.Count; ++i)
                seq.Join(EnemyInfoCGList[i].DOFade(1f, MonitorData.Instance.UIChangeDuration / 3f));
        });
    }

    /// <summary>
    /// Fades the skill text out over a third of UIChangeDuration, swaps in the chosen slot when
    /// that fade completes, then fades back in. The parameter hides the currIndex field.
    /// </summary>
    private void SkillDescrChangeAnimation(int currIndex = 0)
    {
        SkillCG.DOFade(0f, MonitorData.Instance.UIChangeDuration / 3f).OnComplete(() =>
        {
            LTLocalization.SetText(SkillDescrText, skillDescrList[currIndex]);
            SkillCG.DOFade(1f, MonitorData.Instance.UIChangeDuration / 3f);
        });
    }

    /// <summary>
    /// With now set, the slot's text is written at once and no fade runs.
    /// </summary>
    private void SetSkill(int currIndex = 0, bool now = false)
    {
        if (now)
            LTLocalization.SetText(SkillDescrText, skillDescrList[currIndex]);
        else
            SkillDescrChangeAnimation(currIndex);
    }

    private void Recontent(CanvasGroup cg, string content)
    {
    }


    /// <summary>
    /// Counts the skills that have both a name and a detail. That count decides how many leading
    /// slots get filled, reading pairs 0 up to count minus 1, and the remaining slots are emptied.
    /// Example: two complete pairs fill slots 0 and 1 and clear slot 2.
    /// </summary>
    private void GetSkill(Dictionary<EnemyDataType, string> data)
    {
        int count = 0;
        if (data.ContainsKey(EnemyDataType.SkillName0) && data.ContainsKey(EnemyDataType.SkillDetail0))
            ++count;
        if (data.ContainsKey(EnemyDataType.SkillName1) && data.ContainsKey(EnemyDataType.SkillDetail1))
            ++count;
        if (data.ContainsKey(EnemyDataType.SkillName2) && data.ContainsKey(EnemyDataType.SkillDetail2))
            ++count;

        switch (count)
        {
            case 0:
                skillDescrList[0] = string.Empty;
                skillDescrList[1] = string.Empty;
                skillDescrList[2] = string.Empty;
                break;
            case 1:
                // Rich text: the skill name in yellow on its own line, with the detail below it.
                skillDescrList[0] = string.Format("<Color=Yellow>{0}</Color>\n{1}", data[EnemyDataType.SkillName0], data[EnemyDataType.SkillDetail0]);
                skillDescrList[1] = string.Empty;
                skillDescrList[2] = string.Empty;
                break;
            case 2:
                skillDescrList[0] = string.Format("<Color=Yellow>{0}</Color>\n{1}", data[EnemyDataType.SkillName0], data[EnemyDataType.SkillDetail0]);
                skillDescrList[1] = string.Format("<Color=Yellow>{0}</Color>\n{1}", data[EnemyDataType.SkillName1], data[EnemyDataType.SkillDetail1]);
                skillDescrList[2] = string.Empty;
                break;
            case 3:
                skillDescrList[0] = string.Format("<Color=Yellow>{0}</Color>\n{1}", data[EnemyDataType.SkillName0], data[EnemyDataType.SkillDetail0]);
                skillDescrList[1] = string.Format("<Color=Yellow>{0}</Color>\n{1}", data[EnemyDataType.SkillName1], data[EnemyDataType.SkillDetail1]);
                skillDescrList[2] = string.Format("<Color=Yellow>{0}</Color>\n{1}", data[EnemyDataType.SkillName2], data[EnemyDataType.SkillDetail2]);
                break;
        }
    }

    /// <summary>
    /// Each grade goes to its own text field by name, even though the parameters come in attack,
    /// speed, health order.
    /// </summary>
    private void SetGrade(float da, float sp, float he)
    {
        LTLocalization.SetText(AtkGradeText, da.ToString());
        LTLocalization.SetText(HealthGradeText, he.ToString());
        LTLocalization.SetText(SpeedGradeText, sp.ToString());
    }

    #endregion

    #region EMPTY
    /// <summary>
    /// Closes the encyclopedia only once. The pressed flag it sets also blocks icon and skill
    /// clicks until OnEnable clears it.
    /// </summary>
    public void BtnBack()
    {
        if (pressed)
            return;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        pressed = true;
        WorldMap.instance.BackToWorldMap(this.gameObject);
    }
    #endregion
    #region 适应不同分辨率

    /// <summary>
    /// Multiplies the current scales by width over height bands. 4:3 (1.33) falls at or below 1.4,
    /// so left and middle get 0.7 and right gets 0.6. 16:9 (1.78) falls at or below 1.95, so all
    /// three get 0.8. Anything wider stays unchanged.
    /// </summary>
    private void CheckResolution()
    {
        float width = Screen.width;
        float high = Screen.height;
        float scaleRate = width / high;
        if (scaleRate <= 1.4f)
        {
            LeftTransform.localScale *= 0.7f;
            RightTransform.localScale *= 0.6f;
            MiddleTransform.localScale *= 0.7f;
        }
        else if (scaleRate <= 1.95f)
        {
            LeftTransform.localScale *= 0.8f;
            RightTransform.localScale *= 0.8f;
            MiddleTransform.localScale *= 0.8f;
        }
    }

    #endregion

}
