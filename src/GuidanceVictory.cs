/*
 * Runs the tutorial's victory screen. Init plays the win audio, starts the rainbow and the window
 * shake, and wires the continue button to load the world map. It also starts one coroutine that
 * shows each unlocked skill and then each unlocked building in a shared unlock panel. The
 * coroutine and the pointer handler share clickType: each entry sets it to -1 while its animation
 * plays and to 0 once it can be dismissed, and a pointer release on Mask sets it to 1 to move on.
 * Destroying the object resumes the game under this instance's ID.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GuidanceVictory : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMsgReceiver
{
    public Transform window;
    public Animator animator;
    public Text PanelText;
    public Button ContinueBtn;
    public Text ContinueText;

    private GameObject lvUpEffect;
    private ParticleSystem ps;

    private SceneName sceneName;
    private int level;
    private int levelIndex;
    private bool toPanel;
    public GameObject Mask;
    public Button MaskButton;
    private GameObject UnlockPanel;
    private Text TitleText;
    private Text ContentText;
    private SpriteRenderer IconImage;
    private Animator unlockAnimator;
    private List<ItemName> unlockItemList;
    private List<SkillDescrConfig> unlockSkillConfigList;
    private Coroutine showUnlockCor;

    [TooltipAttribute("连续升级的动画间隔时间")]
    private float LevelUpInterval = 0.75f;

    private int clickType = -1;//可能的值，-1表示未显示这个物品，0表示，显示了，1表示点击了确认按钮

    #region Init
    /// <summary>
    /// Shrinks the window to 80% on narrower screens. For example, 1024x768 gives 1.33, which is at
    /// most 1.4 and gets scaled, while 1920x1080 gives 1.78 and keeps full size.
    /// </summary>
    void Awake()
    {
        var scw = Screen.width;
        var sch = Screen.height;
        var ot = transform.Find("Window");
        if (((float)scw / sch) <= 1.4f)
        {
            ot.localScale = new Vector3(0.8f, 0.8f);
        }
    }

    /// <summary>
    /// sam is used only to stop a footstep sound playing on it. Either list may be null or empty,
    /// and ShowAllUnlock then skips that group.
    /// </summary>
    public void Init(GameObject sam, List<ItemName> unlockItemList, List<SkillDescrConfig> unlockSkillConfigList)
    {
        this.unlockItemList = unlockItemList;
        this.unlockSkillConfigList = unlockSkillConfigList;
        LTLocalization.GetText(PanelText, "Game_GuideFinish");
        animator.SetBool("Normal", true);
        sceneName = SceneName.Level0;
        AudioController.Instance.SoundPlay(AudioName.Victory_Open, transform);
        AudioController.Instance.BGMStop();
        if (AudioController.Instance.HasSound(AudioName.Footsteps, sam.transform))
        {
            AudioController.Instance.SoundStop(AudioName.Footsteps, sam.transform);
        }
        ContinueBtn.onClick.AddListener(OnContinnueClick);
        LTLocalization.GetText(ContinueText, "Common_Continue");
        StartCoroutine(PlayRainbow());
        // The guard stops a second Init call from starting a second unlock sequence that would
        // share the same panel and clickType.
        if (showUnlockCor == null)
        {
            showUnlockCor = StartCoroutine(ShowAllUnlock());
        }
    }

    #endregion

    #region unlock

    /// <summary>
    /// Resumes the game through TimeScaler, keyed by this object's instance ID, so tearing down the
    /// screen lifts any pause held under that ID.
    /// </summary>
    void OnDestroy()
    {
        TimeScaler.Instance.ResumeGame(GetInstanceID());
    }

    /// <summary>
    /// Waits two seconds so the victory intro plays first, builds the panel, then waits one frame
    /// before showing it. Skills come before buildings, one entry at a time, and each entry blocks
    /// until clickType reaches 1. At the end Mask returns to the first sibling and the panel is
    /// hidden; with both lists empty, the panel is shown and hidden within the same frame.
    /// </summary>
    private IEnumerator ShowAllUnlock()
    {
        yield return Yielders.GetWaitForSeconds(2);
        
        InitUnlockPanel();

        yield return null;

        UnlockPanel.SetActive(true);

        if (unlockSkillConfigList != null && unlockSkillConfigList.Count > 0)
        {
            for (int i = 0; i < unlockSkillConfigList.Count; i++)
            {
                Sprite sp = Resources.Load<Sprite>("Sprite/SkillPicture/" + unlockSkillConfigList[i].Skill_SkillIcon);
                IconImage.sprite = sp;
                unlockAnimator.SetTrigger("Run");
                // Clicks during the entry animation are ignored, because only state 0 advances to
                // 1.
                clickType = -1;
                LTLocalization.GetText(TitleText, "Game_UnlockSkill");
                LTLocalization.GetText(ContentText, unlockSkillConfigList[i].Skill_NameKey);
                AudioController.Instance.SoundPlay(AudioName.Victory_ShowUnlock, transform);
                yield return Yielders.GetWaitForSeconds(LevelUpInterval);
                clickType = 0;
                // Polls once per frame until a release on Mask confirms this entry.
                while (clickType != 1)
                {
                    yield return null;
                }
            }
        }

        if (unlockItemList != null && unlockItemList.Count > 0)
        {
            for (int i = 0; i < unlockItemList.Count; i++)
            {
                string theName = unlockItemList[i].ToString();
                LabType type = GetBuildTypeWithName(theName);
                Sprite sp;
                // Tower icons carry a _1 suffix: HeavyLaser loads Sprite/ItemPicture/HeavyLaser_1,
                // while Teddy loads Sprite/ItemPicture/Teddy.
                if (type == LabType.TowerItem)
                {
                    sp = Resources.Load<Sprite>(string.Format("Sprite/ItemPicture/{0}_1", theName));
                }
                else
                {
                    sp = Resources.Load<Sprite>("Sprite/ItemPicture/" + theName);
                }
                IconImage.sprite = sp;
                unlockAnimator.SetTrigger("Run");
                clickType = -1;
                LTLocalization.GetText(TitleText, "Game_UnlockBuilding");
                LTLocalization.GetText(ContentText, "Build_" + theName);
                AudioController.Instance.SoundPlay(AudioName.Victory_ShowUnlock, transform);
                yield return Yielders.GetWaitForSeconds(LevelUpInterval);
                clickType = 0;
                while (clickType != 1)
                {
                    yield return null;
                }
            }
        }

        Mask.transform.SetAsFirstSibling();
        UnlockPanel.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Maps a building name to its LabType by exact, case-sensitive match against ten tower names
    /// and eight trap names. Any other string, including an unknown one, falls through to
    /// EnergyItem.
    /// </summary>
    public LabType GetBuildTypeWithName(string buildName)
    {
        switch (buildName)
        {
            case "AlphaLaserGun":
            case "FreezeLaser":
            case "GhostRadar":
            case "HeavyLaser":
            case "Highshot":
            case "SuperLaserGun":
            case "SuperMotorfan":
            case "VirusShooter":
            case "ShockNovaMachine":
            case "FrostCreater":
                return LabType.TowerItem;
            case "Caltrops":
            case "CorpseFlower":
            case "FireHot":
            case "Jack":
            case "Perfume":
            case "Portal":
            case "ScarecrowI":
            case "Teddy":
                return LabType.TrapItem;
            default:
                return LabType.EnergyItem;
        }
    }

    private void InitUnlockPanel()
    {
        // Moving Mask to the last sibling puts it above the rest of the window, so the pointer
        // release hits it and OnPointerUp accepts it.
        Mask.transform.SetAsLastSibling();
        GameObject panelRec = Resources.Load<GameObject>(@"Prefabs/UI/Game/UnlockPanel");
        UnlockPanel = Instantiate(panelRec, transform, false);
        UnlockPanel.name = UnlockPanel.name.Replace("(Clone)", string.Empty);
        // These paths must match the prefab's hierarchy; if Find returns null, the GetComponent
        // call throws.
        TitleText = UnlockPanel.transform.Find("AboveCanvas/Tiltle/TitleText").GetComponent<Text>();
        ContentText = UnlockPanel.transform.Find("AboveCanvas/Content/ContentText").GetComponent<Text>();
        IconImage = UnlockPanel.transform.Find("AboveCanvas/Icon").GetComponent<SpriteRenderer>();
        unlockAnimator = UnlockPanel.GetComponent<Animator>();
    }

    #endregion

    public void OnContinnueClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        LevelManager.instance.LeaveSceneLoad(SceneName.WorldMap, SceneName.Level0);
    }

    /// <summary>
    /// Half a second in, shakes the window for one second with strength 5 and vibrato 5;
    /// SetUpdate(true) lets the shake ignore Time.timeScale. The rainbow is then shown, and 10.5
    /// seconds later the one-shot open sound is swapped for the looping victory sound.
    /// </summary>
    IEnumerator PlayRainbow()
    {
        yield return Yielders.GetWaitForSeconds(0.5f);
        window.DOShakePosition(1, 5, 5, 90, false, true).SetUpdate(true);
        var rainbow = transform.Find("Rainbow");
        rainbow.gameObject.SetActive(true);
        yield return Yielders.GetWaitForSeconds(10.5f);
        AudioController.Instance.SoundStop(AudioName.Victory_Open, transform);
        AudioController.Instance.SoundPlay(AudioName.Victory_Loop, transform, true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
    /// <summary>
    /// Advances a waiting unlock entry in the same way as OnPointerUp, but without checking what
    /// was hit.
    /// </summary>
    public void OnPointUp()
    {
        if (clickType == 0)
        {
            clickType = 1;
        }
    }

    /// <summary>
    /// Only a release whose raycast hit is Mask counts, and only while an entry is waiting in state
    /// 0.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        var tt = eventData.pointerCurrentRaycast.gameObject;
        if (tt != Mask)
        {
            return;
        }
        if (clickType == 0)
        {
            clickType = 1;
        }
    }
}
