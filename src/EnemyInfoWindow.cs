/*
 * Shows a popup with an enemy's localized name, picture, tag, up to three special skills and
 * damage, speed and health ratings drawn as fire icons. The static Inistance property creates it
 * on demand from a prefab under the scene's "Canvas" object. SetContent loads the enemy data table
 * on first use, fills the fields for the named enemy and replays a reusable scale-up tween; when
 * the tween finishes, a child window slides out if the enemy has skills. Outside the "Specters"
 * scene, opening pauses the game under this object's ID and a pointer release hides the window and
 * resumes it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EnemyInfoWindow : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {
    /// <summary>
    /// Cleared in OnDestroy so the next Inistance access builds a new window.
    /// </summary>
    private static EnemyInfoWindow instance;

    public Transform window;
    public Transform mask;
    public GameObject descTitleGo;
    public Text descTitleText;
    public RectTransform background;
    public Text titleText;
    public Image enemyImage;
    public Text tagText;
    public Text skill0NameText;
    public Text skill0DescText;
    public Text skill1NameText;
    public Text skill1DescText;
    public Text skill2NameText;
    public Text skill2DescText;
    public Text DaGradeText;
    public Text SpGradeText;
    public Text HeGradeText;
    public Transform childWindow;
    public Image childBgImage;
    public Transform damageGardeImageP;
    public Transform speedGardeImageP;
    public Transform healthGardeImageP;
    public AnimationCurve curve;
    public Sprite fire;
    public Sprite halfFire;
    /// <summary>
    /// Start scale of the opening animation; the tween scales up from here to windoeScale.
    /// </summary>
    public Vector3 oriScale = new Vector3(0.3f, 0.3f, 0.3f);
    public float animaTime = 0.5f;
    //面板的默认大小
    private float windoeScale = 1;
    /// <summary>
    /// Read by the tween's completion callback to decide whether to slide out the child window.
    /// </summary>
    private string currName = string.Empty;//防止重复打开的情况
    /// <summary>
    /// Enemy name, then field type, then the raw string value.
    /// </summary>
    private Dictionary<string, Dictionary<EnemyDataType, string>> data;
    private Tweener tween;
    /// <summary>
    /// On first access, finds the object named "Canvas", instantiates the prefab under it and
    /// resets its local position and scale; the setter lets callers replace or clear the cached
    /// instance.
    /// </summary>
    public static EnemyInfoWindow Inistance {
        get {
            if (instance == null) {
                GameObject go = GameObject.Find("Canvas");
                GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Game/EnemyInfoWindow"), go.transform);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                instance = obj.GetComponent<EnemyInfoWindow>();
            }
            return instance;
        }
        set { instance = value; }
    }

    /// <summary>初始化</summary>
    private void Init() {
        //先检查屏幕宽高比
        CheckResolution();
        // Runs once, since SetContent only calls Init while tween is still null.
        data = JsonOperation.ReadEnemyDataJson();
        // Paused and never auto-killed, so Restart can replay it on every open; SetUpdate(true)
        // lets it run when Time.timeScale is zero.
        tween = window.DOScale(windoeScale, animaTime).SetEase(curve).SetAutoKill(false).SetUpdate(true).Pause();
        tween.OnComplete(delegate () {
            // The child window slides to x = 490 only for enemies with a first skill.
            if (data.ContainsKey(currName))
            {
                if (data[currName].ContainsKey(EnemyDataType.SkillName0))
                {
                    childWindow.DOLocalMoveX(490, 0.5f).SetUpdate(true);
                    AudioController.Instance.SoundPlay(AudioName.UI_Common_ChildWindowOpen, transform);
                }
            }
        });
        LTLocalization.GetText(DaGradeText, "Game_EnemyInfoDaGrade");
        LTLocalization.GetText(SpGradeText, "Game_EnemyInfoSpGrade");
        LTLocalization.GetText(HeGradeText,"Game_EnemyInfoHeGrade");
        LTLocalization.GetText(descTitleText, "Common_SpecialAbility"); 
    }

    /// <summary>检查屏幕宽高比</summary> 
    private void CheckResolution() {
        int w = Screen.width;
        int h = Screen.height;
        float ratio = (float)w / (float)h;
        // For example, 2340x1080 gives about 2.17 and a 0.75 target scale, while 1920x1080 gives
        // 1.78 and keeps 1; because it runs once, the reduction is never compounded.
        if (ratio >= 1.8f) {
            windoeScale *= 0.75f;
        }
    }

    /// <summary>给窗口添加内容并开启动画</summary>
    /// <param name="enemyName">敌人名字</param>
    /// <param name="enemySp">敌人图片</param>
    public void SetContent(string enemyName, Sprite enemySp) {
        if (tween == null) {
            Init();
        }
        currName = enemyName;
        // 打开面板的时候暂停游戏
        if (SceneManager.GetActiveScene().name != "Specters")
        {
            TimeScaler.Instance.PauseGame(GetInstanceID());
        }
        // Resets the child window so the slide-out replays from the start.
        childWindow.localPosition = Vector3.zero; //子窗口位置归为初始值
        window.localScale = oriScale;
        LTLocalization.GetText(titleText, "Enemy_" + enemyName);
        enemyImage.sprite = enemySp;
        // Enemies without a tag show a fixed placeholder.
        if (data[enemyName].ContainsKey(EnemyDataType.Tag))
            LTLocalization.SetText(tagText,data[enemyName][EnemyDataType.Tag]);
        else
            LTLocalization.SetText(tagText,"[N]Tag");
        // Without a first skill, every skill row is hidden; each SkillNameN present must come with
        // a matching SkillDetailN, because the detail is read by indexer.
        if (!data[enemyName].ContainsKey(EnemyDataType.SkillName0))
        {
            descTitleGo.SetActive(false);
            skill0NameText.gameObject.SetActive(false);
            skill0DescText.gameObject.SetActive(false);
            skill1NameText.gameObject.SetActive(false);
            skill1DescText.gameObject.SetActive(false);
            skill2NameText.gameObject.SetActive(false);
            skill2DescText.gameObject.SetActive(false);
        }
        else
        {
            descTitleGo.SetActive(true);
            skill0NameText.gameObject.SetActive(true);
            skill0DescText.gameObject.SetActive(true);
            LTLocalization.SetText(skill0NameText, data[enemyName][EnemyDataType.SkillName0]);

            LTLocalization.SetText(skill0DescText, data[enemyName][EnemyDataType.SkillDetail0]);
            if (data[enemyName].ContainsKey(EnemyDataType.SkillName1))
            {
                skill1NameText.gameObject.SetActive(true);
                skill1DescText.gameObject.SetActive(true);
                LTLocalization.SetText(skill1NameText, data[enemyName][EnemyDataType.SkillName1]);
                LTLocalization.SetText(skill1DescText, data[enemyName][EnemyDataType.SkillDetail1]);
            }
            else
            {
                skill1NameText.gameObject.SetActive(false);
                skill1DescText.gameObject.SetActive(false);
                
            }
            if (data[enemyName].ContainsKey(EnemyDataType.SkillName2))
            {
                skill2NameText.gameObject.SetActive(true);
                skill2DescText.gameObject.SetActive(true);                
                LTLocalization.SetText(skill2NameText, data[enemyName][EnemyDataType.SkillName2]);
                LTLocalization.SetText(skill2DescText, data[enemyName][EnemyDataType.SkillDetail2]);
            }
            else
            {
                skill2NameText.gameObject.SetActive(false);
                skill2DescText.gameObject.SetActive(false);
            }

        }
        // All three grades must exist and parse as numbers; float.Parse uses the current culture's
        // decimal separator.
        float damageGrade = float.Parse(data[enemyName][EnemyDataType.DamageGrade]);
        float speedGrade = float.Parse(data[enemyName][EnemyDataType.SpeedGrade]);
        float healthGrade = float.Parse(data[enemyName][EnemyDataType.HealthGrade]);
        SetGrade(damageGrade, speedGrade, healthGrade);
        // Replays the paused tween from oriScale; the completion callback then checks currName.
        tween.Restart(true);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_WindowOpen, transform);
        gameObject.SetActive(true);
    }

    /// <summary>设置战斗数据</summary>
    /// <param name="damageGrade">伤害评级</param>
    /// <param name="speedGrade">速度评级</param>
    /// <param name="healthGrade">血量评级</param>
    private void SetGrade(float damageGrade, float speedGrade, float healthGrade) {
        ////在设置前确保所有都被激活
        damageGardeImageP.gameObject.SetActive(true);
        speedGardeImageP.gameObject.SetActive(true);
        healthGardeImageP.gameObject.SetActive(true);
        // Each grade parent needs at least five child icons; all are hidden before the new grade
        // is drawn.
        for (int i = 0; i < 5; i++) {
            damageGardeImageP.GetChild(i).gameObject.SetActive(false);
            speedGardeImageP.GetChild(i).gameObject.SetActive(false);
            healthGardeImageP.GetChild(i).gameObject.SetActive(false);
        }
        //设置damage
        int currGrade = (int)damageGrade;
        // Any fractional part adds one half icon; 3.5 shows full icons at children 0 to 2 and a
        // half icon at child 3.
        bool hasHalfFire = damageGrade % 1 > 0;
        Transform go;
        for (int i = 0; i < currGrade; i++) {
            go = damageGardeImageP.GetChild(i);
            go.gameObject.SetActive(true);
            Image goImage = go.GetComponent<Image>();
            goImage.sprite = fire;
        }
        if (hasHalfFire) {
            // The half icon goes right after the full ones, so 4.5 uses all five children and any
            // higher grade needs more.
            go = damageGardeImageP.GetChild(currGrade);
            go.gameObject.SetActive(true);
            Image goImage = go.GetComponent<Image>();
            goImage.sprite = halfFire;
        }
        //设置speed
        currGrade = (int)speedGrade;
        hasHalfFire = speedGrade % 1 > 0;
        for (int i = 0; i < currGrade; i++) {
            go = speedGardeImageP.GetChild(i);
            go.gameObject.SetActive(true);
            Image goImage = go.GetComponent<Image>();
            goImage.sprite = fire;
        }
        if (hasHalfFire) {
            go = speedGardeImageP.GetChild(currGrade);
            go.gameObject.SetActive(true);
            Image goImage = go.GetComponent<Image>();
            goImage.sprite = halfFire;
        }
        //设置health
        currGrade = (int)healthGrade;
        hasHalfFire = healthGrade % 1 > 0;
        for (int i = 0; i < currGrade; i++) {
            go = healthGardeImageP.GetChild(i);
            go.gameObject.SetActive(true);
            Image goImage = go.GetComponent<Image>();
            goImage.sprite = fire;
        }
        if (hasHalfFire) {
            go = healthGardeImageP.GetChild(currGrade);
            go.gameObject.SetActive(true);
            Image goImage = go.GetComponent<Image>();
            goImage.sprite = halfFire;
        }
    }

    #region PointerEvent

    public void OnPointerDown(PointerEventData eventData) {
        
    }

    /// <summary>关闭窗口事件</summary>
    public void OnPointerUp(PointerEventData eventData) {
        // Any pointer release on the window hides it.
        gameObject.SetActive(false);

        if (SceneManager.GetActiveScene().name != "Specters")
        {
            TimeScaler.Instance.ResumeGame(GetInstanceID());
        }
    }

    private void OnDestroy() {
        // Clearing the static field keeps Inistance from returning a destroyed object.
        instance = null;
    }
    #endregion
}
