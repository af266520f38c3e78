/*
 * Runs a lab screen where the player browses tower and trap buildings, checks their per-level
 * stats, and equips or removes them in a row of selection slots. Start launches the Init
 * coroutine, which loads lab and selection data from XML, wires the level buttons, builds the item
 * grid and the slot row, and then lights "New" markers. Clicking an item looks up its name through
 * instance-ID dictionaries and slides in a description window whose button either equips the item
 * into the first empty slot or removes it and shifts the later slots left. Slot edits update
 * seletionInfo and set isChange, and SaveData writes them to XML only when that flag is set, on
 * leaving through the close button or Escape. Awake first scales three containers to the screen's
 * aspect ratio.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;

public class SamLab : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
	public float curveDuration = 0.25f;
	public AnimationCurve curve;

    public Transform BottomContent;
    public Transform UpContent;
    public Transform ItemWindow;

	public Button CloseBtn;
	public RectTransform TowerItemParent;
	public Text TowerTagText;
	public RectTransform TrapItemParent;
	public Text TrapTagText;
	public RectTransform DescrWindow;
    public Image mask;

	public Text ItemNameText;
	public Image ItemImage;
	public Text ItemCostText;
	public GameObject tipsGo;
	private CanvasGroup tipsCG;
	private Text tipsText;

	public GameObject lvTrapParent;
	public GameObject LvButtonParent;
	public Button Lv1Button;
	public Button Lv2Button;
	public Button Lv3Button;
	public Text Lv1Text;
	public Text Lv2Text;
	public Text Lv3Text;
	public Image Lv1Image;
	public Image Lv2Image;
	public Image Lv3Image;
	public GameObject GradeParent;
	public GameObject ATK;
	public GameObject SP;
	public GameObject Enegry;
	public Text AtkGradeText;
	public Text SpGradeText;
	public Text ChargeGradeText;
	public Text ItemDescrText;
	public Button DescrWindowButton;
	public Text DescrButtonText;

	public RectTransform SeletionItemsParent;
	public Sprite UseFrame;
	public Sprite unUseFrame;
	public Sprite AddSP;

	public Sprite LeftPress;
	public Sprite LeftUnPress;
	public Sprite MiddlePress;
	public Sprite MiddleUnPress;
	public Color BrownColor;
	public Color blackColor;

	private List<Image> TowerItemImageList;
	private List<Image> TrapItemImageList;
	private List<Image> SeletionItemImageList;
	private List<Image> SeletionItemFrameList;
	private List<Button> SeletionItemButtonList;

	/// <summary>
	/// Per lab type, maps item name to a count; a count above zero makes the grid cell clickable,
	/// otherwise it is blacked out and shows an unlock tip. Keys are paired with grid children by
	/// enumeration position.
	/// </summary>
	private Dictionary<LabType, Dictionary<ItemName,int>> data;
	/// <summary>
	/// Maps slot keys (ItemName members named "Build" plus index) to the equipped item name, or to
	/// the string "Null" for an empty slot.
	/// </summary>
	private Dictionary<ItemName,string> seletionInfo;

	/// <summary>
	/// Grid cell GameObject instance ID to item name, so click handlers can resolve the clicked
	/// cell.
	/// </summary>
	protected Dictionary<int,string> instanceIDToNameDict;
	/// <summary>
	/// Slot GameObject instance ID to equipped item name, or to an "Item" plus 1-based index
	/// placeholder for an empty slot; EquipCurr and SortItem test for "Item" to detect empty slots.
	/// </summary>
	protected Dictionary<int,string> instanceIDToSeletionDict;
	/// <summary>
	/// Item name to grid cell, used by SetRedTips to find each cell's "New" marker.
	/// </summary>
	protected Dictionary<string, Transform> nameToTransformDict;

	/// <summary>
	/// Level shown in the description window; clicking the same level button again only plays the
	/// refusal sound.
	/// </summary>
	private int currLv;
	/// <summary>
	/// Item shown in the description window, or empty when the window is closed; SetDescrWindow
	/// ignores a request for the item already shown.
	/// </summary>
	private string currDescr = string.Empty;
	/// <summary>
	/// Set by equip or remove so SaveData writes only when the selection actually changed.
	/// </summary>
	private bool isChange;
    /// <summary>
    /// Every click handler returns at once while this is true; OnEnable resets it to false.
    /// </summary>
    private bool pressed;
    /// <summary>
    /// Mask alpha captured in Init and restored on each open, because closing fades the mask to
    /// zero.
    /// </summary>
    private float oriAphla;


    /// <summary>
    /// Running tip fade; it is killed before a new tip starts so two fades never overlap.
    /// </summary>
    private Sequence seq;

    protected virtual void Awake()
    {
        // Scaling in Awake applies before Start builds the UI.
        CheckResolution();
    }

	// Use this for initialization
	protected virtual void Start ()
	{
		StartCoroutine(Init());
	}

    void OnEnable()
    {
        pressed = false;
    }

	IEnumerator Init()
	{
        AudioController.Instance.BGMPlay(AudioName.BGM_WorldMap, 1, true);
		// Both loads must finish before SetItemWindow and SetSeletion, which read data and
		// seletionInfo.
		data = XmlOperation.LoadLabInfo();
		seletionInfo = XmlOperation.LoadSeletionBuildInfo();
		LTLocalization.GetText(TowerTagText,"Common_Tower");
		LTLocalization.GetText(TrapTagText,"Common_Trap");
		Lv1Button.onClick.AddListener(OnLv1ButtonClick);
		Lv2Button.onClick.AddListener(OnLv2ButtonClick);
		Lv3Button.onClick.AddListener(OnLv3ButtonClick);
        CloseBtn.onClick.AddListener(BtnBack);
		// The lookup dictionaries are created here because SetItemWindow and SetSeletion fill them
		// next.
		instanceIDToNameDict = new Dictionary<int, string>();
		instanceIDToSeletionDict = new Dictionary<int, string>();
		nameToTransformDict = new Dictionary<string, Transform>();
		SetItemWindow();
		SetSeletion();
        oriAphla = mask.color.a;
        // The entry sound and the red tips wait 0.1 seconds after the UI is built.
        yield return Yielders.GetWaitForSeconds(0.1f);
        AudioController.Instance.SoundPlay(AudioName.Samlab_Enter, transform);
		SetRedTips();
	}

	
	/// <summary>
	/// The three level handlers share one pattern: refuse the current level, load the stats through
	/// SetBuildLvValue, which updates currLv, then highlight the chosen tab. The outer tabs (levels
	/// 1 and 3) use the Left sprites and the middle tab uses the Middle sprites.
	/// </summary>
	void OnLv1ButtonClick()
	{
        if (pressed) return;
		if (currLv == 1)
		{
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
			return;
		}
		SetBuildLvValue(currDescr,1);
		Lv1Image.sprite = LeftPress;
		Lv2Image.sprite = MiddleUnPress;
		Lv3Image.sprite = LeftUnPress;
		Lv1Text.color = BrownColor;
		Lv2Text.color = blackColor;
		Lv3Text.color = blackColor;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);

	}

	void OnLv2ButtonClick()
	{
        if (pressed) return;
        if (currLv == 2)
		{
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
			return;
		}
		SetBuildLvValue(currDescr,2);
		Lv2Image.sprite = MiddlePress;
		Lv1Image.sprite = LeftUnPress;
		Lv3Image.sprite = LeftUnPress;
		Lv2Text.color = BrownColor;
		Lv1Text.color = blackColor;
		Lv3Text.color = blackColor;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

	void OnLv3ButtonClick()
	{
        if (pressed) return;
        if (currLv == 3)
		{
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
			return;
		}
		SetBuildLvValue(currDescr,3);
		Lv3Image.sprite = LeftPress;
		Lv2Image.sprite = MiddleUnPress;
		Lv1Image.sprite = LeftUnPress;
		Lv3Text.color = BrownColor;
		Lv2Text.color = blackColor;
		Lv1Text.color = blackColor;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

	/// <summary>
	/// Each slot child carries the frame Image itself, and its first child carries the Button and
	/// the icon Image.
	/// </summary>
	void SetSeletion()
	{
		SeletionItemButtonList = new List<Button>();
		SeletionItemImageList = new List<Image>();
		SeletionItemFrameList = new List<Image>();

		for (int i = 0; i < SeletionItemsParent.childCount; i++)
		{
			Transform child = SeletionItemsParent.GetChild(i);
			SeletionItemFrameList.Add(child.GetComponent<Image>());
			SeletionItemButtonList.Add(child.GetChild(0).GetComponent<Button>());
			SeletionItemImageList.Add(child.GetChild(0).GetComponent<Image>());
		}
		int j = 0;
		// The j-th value fills slot j; the string "Null" marks an empty slot.
		foreach (string name in seletionInfo.Values)
		{
			
			if (name.Equals("Null"))
			{
				SetUnused(j);
			}
			else
			{
				SetUsed(j,name);
			}
			j++;
		}
	}

	/// <summary>
	/// The instance ID is the slot's, the parent of the icon, which is the same key the click
	/// handlers resolve. For example, index 0 gets the placeholder "Item1".
	/// </summary>
	void SetUnused(int index)
	{
		int id = SeletionItemImageList[index].transform.parent.gameObject.GetInstanceID();
		string name = "Item"+ (index + 1);
		if (instanceIDToSeletionDict.ContainsKey(id))
		{
			instanceIDToSeletionDict[id] = name;
		}
		else
		{
			instanceIDToSeletionDict.Add(id,name);
		}
		// Disabling the button and icon leaves only the unused frame sprite visible.
		SeletionItemButtonList[index].enabled = false;
		SeletionItemImageList[index].enabled = false;
		SeletionItemFrameList[index].sprite = unUseFrame;
	}

	void SetUsed(int index,string goName)
	{
		int id = SeletionItemImageList[index].transform.parent.gameObject.GetInstanceID();
		if (instanceIDToSeletionDict.ContainsKey(id))
		{
			instanceIDToSeletionDict[id] = goName;
		}
		else
		{
			instanceIDToSeletionDict.Add(id,goName);
		}
        int itemCount = GetItemType(goName);
        // Towers (type 0) show their level-1 sprite "{name}_1", while traps and unknown names load
        // the plain name.
        if (itemCount == 0) { 
            SeletionItemImageList[index].sprite = Resources.Load<Sprite>(string.Format("Sprite/ItemPicture/{0}_1",goName));
        }
        else
        {
            SeletionItemImageList[index].sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + goName);
        }
		SeletionItemImageList[index].enabled = true;
		// Old listeners are removed so a reused slot does not stack several OnItemBeClick calls.
		SeletionItemButtonList[index].onClick.RemoveAllListeners();
		SeletionItemButtonList[index].onClick.AddListener(OnItemBeClick);
		SeletionItemButtonList[index].enabled = true;
		SeletionItemFrameList[index].sprite = UseFrame;
	}

	void DisplayTips(string content)
	{
		// The components and the first sequence are created on the first call, so seq is never
		// null at the IsPlaying check.
		if (tipsCG == null)
		{
			tipsCG = tipsGo.GetComponent<CanvasGroup>();
			tipsText = tipsCG.transform.GetChild(0).GetComponent<Text>();
            seq = DOTween.Sequence();
		}

		if (seq.IsPlaying())
		{
			seq.Kill();
		}

		LTLocalization.SetText(tipsText,content);
		float offsetValue = tipsText.preferredWidth;
		RectTransform parentRec = tipsGo.GetComponent<RectTransform>();
		// The panel width is the text's preferred width plus 450; for example, text 200 wide gives
		// a panel 650 wide.
		offsetValue+= 450;
		Vector2 sizeDelta = parentRec.sizeDelta;
		sizeDelta.x = offsetValue;
		parentRec.sizeDelta = sizeDelta;


        
        seq = DOTween.Sequence();
        // The tip fades in over UIChangeDuration, holds for 1 second, then fades out over the same
        // duration.
        seq.Append(tipsCG.DOFade(1, MonitorData.Instance.UIChangeDuration)).
            AppendInterval(1).
            Append(tipsCG.DOFade(0, MonitorData.Instance.UIChangeDuration));
	}

	void SetItemWindow()
	{
		TowerItemImageList = new List<Image>();
		// The last child of each parent is skipped when collecting images. Each cell holds its
		// Button on child 0 and its picture on child 1.
		for (int i = 0; i < TowerItemParent.childCount - 1; i++)
		{
			Transform child = TowerItemParent.GetChild(i);
			Image image = child.GetChild(1).GetComponent<Image>();
			TowerItemImageList.Add(image);
		}

		TrapItemImageList = new List<Image>();
		for (int i = 0; i < TrapItemParent.childCount - 1; i++)
		{
			Transform child = TrapItemParent.GetChild(i);
			Image image = child.GetChild(1).GetComponent<Image>();
			TrapItemImageList.Add(image);
		}

		// The j-th tower key is bound to the j-th grid child, so key order and child order must
		// match.
		Dictionary<ItemName,int> tempData = data[LabType.TowerItem];
		int j = 0;
		foreach (var item in tempData.Keys)
		{
			int num = tempData[item];
			string goName = item.ToString();
			Transform child = TowerItemParent.GetChild(j);
			instanceIDToNameDict.Add(child.gameObject.GetInstanceID(),goName);
			nameToTransformDict.Add(goName,child);
			Button button = child.GetChild(0).GetComponent<Button>();
			// Tower cells show the level-1 sprite, while trap cells below use the plain name
			// because traps have no levels.
			string path = string.Format("Sprite/ItemPicture/{0}_1",goName);
			Sprite sp = Resources.Load<Sprite>(path);
			TowerItemImageList[j].sprite = sp;
			if (num > 0)
			{
				button.onClick.AddListener(OnItemBeClick);
			}
			else
			{
				TowerItemImageList[j].color = Color.black;
				button.onClick.AddListener(OnUnActiveItemBeClick);
			}
			j++;
		}

		Dictionary<ItemName,int> tempTrapData = data[LabType.TrapItem];

		j = 0;
		foreach (var item in tempTrapData.Keys)
		{
			int num = tempTrapData[item];
			string goName = item.ToString();
			Transform child = TrapItemParent.GetChild(j);
			instanceIDToNameDict.Add(child.gameObject.GetInstanceID(),goName);
			nameToTransformDict.Add(goName,child);
			Button button = child.GetChild(0).GetComponent<Button>();
			Sprite sp = Resources.Load<Sprite>("Sprite/ItemPicture/" + goName);
			TrapItemImageList[j].sprite = sp;
			if (num > 0)
			{
				button.onClick.AddListener(OnItemBeClick);
			}
			else
			{
				TrapItemImageList[j].color = Color.black;
				button.onClick.AddListener(OnUnActiveItemBeClick);
			}
			j++;
		}
	}

	void OnUnActiveItemBeClick()
	{
        if (pressed) return;
        // The selected object is the clicked button; its parent is the cell or slot whose instance
        // ID keys the dictionaries, and grid cells are tried before slots.
        GameObject currGo = EventSystem.current.currentSelectedGameObject.transform.parent.gameObject;
		int id = currGo.GetInstanceID();
		string goName;
		if (instanceIDToNameDict.ContainsKey(id))
		{
			goName = instanceIDToNameDict[id];
		}
		else
		{
			goName = instanceIDToSeletionDict[id];
		}

		if (currDescr.Equals(goName))
			return;

		// The tip inserts the config's UnlockStage into the localized unlock message.
		BuildLvConfig config = JsonOperation.ReadBuildLvData(goName);
		int unlockStage = config.UnlockStage;
		DisplayTips(string.Format(LTLocalization.GetText("Samlab_BuildingUnlock"),unlockStage));

        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
	}

	void OnItemBeClick()
	{
        if (pressed) return;
		// The clicked button is resolved the same way as in OnUnActiveItemBeClick, then the
		// description opens and the cell's "New" marker is cleared.
		Transform child = EventSystem.current.currentSelectedGameObject.transform.parent;
		GameObject currGo = child.gameObject;
		int id = currGo.GetInstanceID();
		string goName;
		if (instanceIDToNameDict.ContainsKey(id))
		{
			goName = instanceIDToNameDict[id];
		}
		else
		{
			goName = instanceIDToSeletionDict[id];
		}

		SetDescrWindow(goName);
        ClickRedTips(child, goName);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

	protected void SetDescrWindow(string goName)
	{
		if (currDescr.Equals(goName))
		{
			return;
		}

        // The action button stays disabled while the window animates and is re-enabled only when
        // the open slide completes.
        DescrWindowButton.enabled = false;

		// An empty name closes the window: it slides to y 1300, the mask fades to zero, and both
		// are deactivated when the slide finishes.
		if (goName.Equals(string.Empty))
		{
			DescrWindow.DOLocalMoveY(1300,curveDuration,false).SetEase(curve).OnComplete(()=>
				{
					DescrWindow.gameObject.SetActive(false);
                    mask.gameObject.SetActive(false);
				});
            mask.DOFade(0, curveDuration);
            currDescr = string.Empty;
			return;
		}

		// Opening slides the window to y 0 after a 0.1-second delay and fades the mask back to its
		// captured alpha.
		DescrWindow.DOLocalMoveY(0,curveDuration,false).SetDelay(0.1f).SetEase(curve).OnComplete(
            ()=>{
                DescrWindowButton.enabled = true;
            });
        mask.DOFade(oriAphla, curveDuration);
		DescrWindow.gameObject.SetActive(true);
        mask.gameObject.SetActive(true);

		int itemCount = GetItemType(goName);

		LTLocalization.GetText(ItemNameText,"Build_" + goName);
		// Towers get the level tabs, reset to level 1. Any other type, including an unrecognized
		// -1, takes the trap path: no tabs or grades, a charge-grade label, and the level-1
		// description.
		if (itemCount == 0)
		{
			Lv1Image.sprite = LeftPress;
			Lv2Image.sprite = MiddleUnPress;
			Lv3Image.sprite = LeftUnPress;
			Lv1Text.color = BrownColor;
			Lv2Text.color = blackColor;
			Lv3Text.color = blackColor;
			LvButtonParent.SetActive(true);
			lvTrapParent.SetActive(false);
			SetBuildLvValue(goName,1);
			ChargeGradeText.gameObject.SetActive(false);
		}
		else
		{
			BuildLvConfig cfg = JsonOperation.ReadBuildLvData(goName);
			LvButtonParent.SetActive(false);
			lvTrapParent.SetActive(true);
			GradeParent.SetActive(false);
			ChargeGradeText.gameObject.SetActive(true);
			LTLocalization.GetText(ChargeGradeText,"Common_TrapChargeLv" + cfg.ChargeGrade);
			Sprite sp = Resources.Load<Sprite>("Sprite/ItemPicture/" + goName);
			ItemImage.sprite = sp;
            ItemName key = (ItemName)Enum.Parse(typeof(ItemName), goName);
            string descr = JsonOperation.ReadBuildLvData().GetDescr(key, 1);
            LTLocalization.SetText(ItemDescrText, descr);
		}

		// The button label and action come from whether the loaded selection already holds this
		// item: remove if it does, equip if not.
		bool isAlreadySelection = XmlOperation.LoadSeletionBuildInfo().ContainsValue(goName);
		if (isAlreadySelection)
		{
			LTLocalization.GetText(DescrButtonText,"Samlab_DemountButton");
			DescrWindowButton.onClick.RemoveAllListeners();
			DescrWindowButton.onClick.AddListener(DemountCurr);
		}
		else
		{
			LTLocalization.GetText(DescrButtonText,"Samlab_EquipButton");
			DescrWindowButton.onClick.RemoveAllListeners();
			DescrWindowButton.onClick.AddListener(EquipCurr);
		}

		// currDescr is set last, so the early-return guard at the top matches only after the
		// window is fully set up.
		currDescr = goName;
	}

	void DemountCurr()
	{

		// firstNullIndex holds the slot where currDescr sits; if no slot matches, only the refusal
		// sound plays.
		if (seletionInfo.ContainsValue(currDescr))
		{
			int firstNullIndex = -1;
			for (int i = 0; i < SeletionItemsParent.childCount ; i++)
			{
				int id = SeletionItemsParent.GetChild(i).gameObject.GetInstanceID();
				if (instanceIDToSeletionDict[id].Equals(currDescr))
				{
					firstNullIndex = i;
					break;
				}
			}

			if (firstNullIndex != -1)
			{
				SortItem(firstNullIndex);
				DescrWindowButton.onClick.RemoveAllListeners();
                AudioController.Instance.SoundPlay(AudioName.BuildLearnWindow_Remove, transform);
				isChange = true;
				SetDescrWindow(string.Empty);
                return;
			}
		}

        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
	}

	/// <summary>
	/// Recursively shifts the slots after the given index one place left. For example, slots
	/// [A,B,C,Item4] with A removed at 0 give slot0←B, slot1←C, then slot 3 is empty, so slot 2 is
	/// cleared, producing [B,C,Item3,Item4]. The last slot is always cleared.
	/// </summary>
	void SortItem(int firstNullIndex)
	{
		if (firstNullIndex + 1 < SeletionItemsParent.childCount)
		{
			Transform child = SeletionItemsParent.GetChild(firstNullIndex + 1);
			int id = child.gameObject.GetInstanceID();
			if (instanceIDToSeletionDict[id].Contains("Item"))
			{
		
				SetUnused(firstNullIndex);
                // The seletionInfo key is the ItemName member named "Build" plus the slot index,
                // for example "Build0".
                ItemName key = (ItemName)Enum.Parse(typeof(ItemName), "Build" + firstNullIndex);
				seletionInfo[key] = "Null";
			}
			else
			{	
				SetUsed(firstNullIndex,instanceIDToSeletionDict[id]);
                ItemName key = (ItemName)Enum.Parse(typeof(ItemName), "Build" + firstNullIndex);
				seletionInfo[key] = instanceIDToSeletionDict[id];
				SortItem(firstNullIndex + 1);
			}
		}
		else
		{
			SetUnused(firstNullIndex);
            ItemName key = (ItemName)Enum.Parse(typeof(ItemName), "Build" + firstNullIndex);
			seletionInfo[key] = "Null";
		}
	}

	void EquipCurr()
	{
		// Equips into the first slot whose name holds the "Item" placeholder; if the item is
		// already equipped or no slot is empty, a "can't equip" tip is shown.
		if (!seletionInfo.ContainsValue(currDescr))
		{
			int firstUnEquipIndex = -1;
			for (int i = 0; i < SeletionItemsParent.childCount; i++)
			{
				int id = SeletionItemsParent.GetChild(i).gameObject.GetInstanceID();
				if (instanceIDToSeletionDict[id].Contains("Item"))
				{
					firstUnEquipIndex = i;
					break;
				}
			}

			if (firstUnEquipIndex != -1)
			{
				SetUsed(firstUnEquipIndex,currDescr);
				DescrWindowButton.onClick.RemoveAllListeners();
                AudioController.Instance.SoundPlay(AudioName.BuildLearnWindow_Select,transform);
                string key = "Build" + firstUnEquipIndex.ToString();
                ItemName itemName = (ItemName)Enum.Parse(typeof(ItemName), key); 
				seletionInfo[itemName] = currDescr;
				isChange = true;
				SetDescrWindow(string.Empty);
				return;
			}
		}

		DisplayTips(LTLocalization.GetText("Samlab_CantEquip"));
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
	}

	void SetBuildLvValue(string goName,int lv)
	{
		BuildLvConfig config = JsonOperation.ReadBuildLvData(goName);
		currLv = lv;
		GradeParent.SetActive(true);
        // The sprite path carries the level, for example "HeavyLaser" at level 2 loads
        // "Sprite/ItemPicture/HeavyLaser_2".
        Sprite sp = Resources.Load<Sprite>(string.Format("Sprite/ItemPicture/{0}_{1}", goName, lv));
		ItemImage.sprite = sp;

        // goName must be an ItemName member name, or Enum.Parse throws.
        ItemName key = (ItemName)Enum.Parse(typeof(ItemName), goName);
        string descr = JsonOperation.ReadBuildLvData().GetDescr(key, lv);
        LTLocalization.SetText(ItemDescrText, descr);
		// A level outside 1–3 leaves the cost, attack and rate texts unchanged.
		switch (lv)
		{
			case 1:
			{
				LTLocalization.SetText(ItemCostText,config.Cost1.ToString());

				LTLocalization.SetText(AtkGradeText,config.Attack1.ToString());

				LTLocalization.SetText(SpGradeText,config.Rate1.ToString());
			}
				break;
			case 2:
			{
				LTLocalization.SetText(ItemCostText,config.Cost2.ToString());

				LTLocalization.SetText(AtkGradeText,config.Attack2.ToString());

				LTLocalization.SetText(SpGradeText,config.Rate2.ToString());
			}
				break;
			case 3:
			{
				LTLocalization.SetText(ItemCostText,config.Cost3.ToString());

				LTLocalization.SetText(AtkGradeText,config.Attack3.ToString());

				LTLocalization.SetText(SpGradeText,config.Rate3.ToString());
			}
				break;
		}

	}
		
	// Update is called once per frame
	void Update ()
	{
        // Escape takes the same path as the close button, including the pressed check and the
        // save.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BtnBack();
            return;
        }
	}

	protected virtual void BtnBack()
	{
        if (pressed) return;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform); 
		// Saving happens before returning to the world map.
		SaveData();
		WorldMap.instance.BackToWorldMap(gameObject);

	}

	void SaveData()
	{
		if (isChange)
		{
			// A new dictionary copied from seletionInfo is passed rather than the live one.
			XmlOperation.SaveLabSelectionInfo(new Dictionary<ItemName, string>(seletionInfo));
			XmlOperation.WriteXmlFile();
		}
	}

	/// <summary>
	/// Returns 0 for tower names, 1 for trap names, and -1 for any other name.
	/// </summary>
	int GetItemType(string goName)
	{
		switch (goName)
		{
			case "AlphaLaserGun":
			case "FreezeLaser":
			case "VirusShooter":
			case "HeavyLaser":
			case "SuperLaserGun":
			case "Highshot":
			case "ShockNovaMachine":
			case "FrostCreater":
				return 0;
			case "ScarecrowI":
			case "CorpseFlower":
			case "Caltrops":
			case "Teddy":
			case "Perfume":
			case "Jack":
			case "Portal":
			case "FireHot":
				return 1;
		}
		return -1;
	}

	void SetRedTips()
	{
		Dictionary<SceneName,List<string>> dic = XmlOperation.LoadRedTipsData();
		// Each name listed for the SamLab scene must be a key in nameToTransformDict, or the
		// indexer throws. Cells without a "New" child are skipped.
		if (!dic.ContainsKey(SceneName.SamLab))
			return;
		List<string> sceneList = dic[SceneName.SamLab];

		for (int i = 0; i < sceneList.Count; i++)
		{
			string itemName = sceneList[i];
			Transform itemTrans = nameToTransformDict[itemName];
			Transform newTrans = itemTrans.Find("New");
			if (newTrans == null)
				continue;
			newTrans.gameObject.SetActive(true);
		}
	}

	protected void ClickRedTips(Transform child,string name)
	{
		Transform trans = child.Find("New");
		// Only a visible marker is hidden and removed from the stored red-tip data, so it does not
		// return the next time the screen opens.
		if (trans != null && trans.gameObject.activeInHierarchy)
		{
			trans.gameObject.SetActive(false);
			XmlOperation.RemoveRedTipsDataXML(SceneName.SamLab,name);
		}
	}

    void CheckResolution()
    {
        float width = Screen.width;
        float height = Screen.height;
        // The ratio picks the scale. 1024x768 (1.33) gives 0.62, 1920x1080 (1.78) gives 0.82, and
        // 2160x1080 (2.0) gives 0.93; wider screens keep their existing scale.
        float value = width / height;
        if (value <= 1.4f)
        {
            Vector3 vec = new Vector3(0.62f, 0.62f, 1f);
            ItemWindow.localScale = vec;
            UpContent.localScale = vec;
            BottomContent.localScale = vec;
        }
        else if (value <= 1.78f)
        {
            Vector3 vec = new Vector3(0.82f, 0.82f, 1f);
            ItemWindow.localScale = vec;
            UpContent.localScale = vec;
            BottomContent.localScale = vec;
        }
        else if (value <= 2f)
        {
            Vector3 vec = new Vector3(0.93f, 0.93f, 1f);
            ItemWindow.localScale = vec;
            UpContent.localScale = vec;
            BottomContent.localScale = vec;
        }

    }


    /// <summary>
    /// Required by IPointerDownHandler; it does nothing.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GameObject go = eventData.pointerCurrentRaycast.gameObject;
        // Releasing the pointer over the mask closes the description window.
        if (go != null && go.GetInstanceID() == mask.gameObject.GetInstanceID())
        {
            SetDescrWindow(string.Empty);
        }
    }
}
