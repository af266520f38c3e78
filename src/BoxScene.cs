/*
 * Plays a treasure-box opening sequence on the first mouse release, then shows one or two reward
 * cards for the items in MonitorData's unlock list. Update starts the GetTreasureBox coroutine
 * once, and that coroutine moves through timed steps: shake, dim and move, glow, material swap,
 * open, card fill-in, then return button. Child indices 0, 1 and 2 of TreasureBox must exist, and
 * the card hierarchies must match the Find paths.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class BoxScene : MonoBehaviour
{
	public Transform itemGrid, card1, card2;
	public GameObject TreasureBox, ItemPrefab;
	public Button returnButton;
	public Image background;
	public Color black;
	public Vector3 boxPosition;
	public Vector3 boxRotate;
	public Text TitleText, TitleText1, TitleText2;
	public Material mat;
	/// <summary>
	/// curve0 eases the box's move and curve eases its rotation.
	/// </summary>
	public AnimationCurve curve0, curve;
	private bool click;
	/// <summary>
	/// Seconds to wait after the Open trigger before the cards appear. With the default 0.65, that
	/// is 0.217 plus 0.433.
	/// </summary>
	public float open = 0.65f;
	/// <summary>
	/// Cleared as soon as the sequence starts, so later clicks never start a second coroutine.
	/// </summary>
	private bool running = true;

	void Start()
	{
		
	}

	void Update()
	{
		if (running && Input.GetMouseButtonUp(0))
		{
			StartCoroutine(GetTreasureBox());
		}
	}
    IEnumerator GetTreasureBox()
	{
		running = false;
		Animator anim = TreasureBox.GetComponentInChildren<Animator>();
		anim.SetTrigger("Shake");
		TreasureBox.transform.GetChild(1).gameObject.SetActive(true);
		yield return Yielders.GetWaitForSeconds(0.5f);
		// ro is read but not used afterwards.
		Vector3 ro = TreasureBox.transform.localRotation.eulerAngles;
        background.DOColor(black, 1.25f);
        // Both tweens start together; the rotation ends 0.15 s before the move.
        TreasureBox.transform.DOMove(boxPosition, 1.25f).SetEase(curve0);
		TreasureBox.transform.DOLocalRotateQuaternion(Quaternion.Euler(boxRotate), 1.1f).SetEase(curve);

		yield return Yielders.GetWaitForSeconds(0.4f);
		// 亮
		TreasureBox.transform.GetChild(2).gameObject.SetActive(true);
		yield return Yielders.GetWaitForSeconds(0.1f);
		// 金属化
		Renderer[] rend = TreasureBox.transform.GetChild(0).GetComponentsInChildren<Renderer>();
		for (int i = 0; i < rend.Length; i++)
			rend[i].material = mat;
		yield return Yielders.GetWaitForSeconds(0.7f);
		// Open fires 1.2 s after the tweens begin (0.4 + 0.1 + 0.7), before the 1.25 s move has
		// finished.
		anim.SetTrigger("Open");
		yield return Yielders.GetWaitForSeconds(open / 3);
		yield return Yielders.GetWaitForSeconds(open / 3 * 2);
		// The list is copied before the shared field is nulled, so the cards use this snapshot.
		List<ItemName> list = new List<ItemName>(MonitorData.Instance.FinishUnlockItemList);
		MonitorData.Instance.FinishUnlockItemList = null;
		// Only counts of 1 and 2 show a card; any other count skips straight to the return button.
		if (list.Count == 1)
		{
			string key = list[0].ToString();
			// The item key must be in the build data, and Rarity and Type must be in its entry, or
			// the dictionary indexer throws. Description is optional.
			Dictionary<BuildDataType, string> dic = JsonOperation.ReadBuildJson()[key];
			Text title = card1.transform.Find("AwardItem/Title/TitleText").GetComponent<Text>();
			Image firture = card1.transform.Find("AwardItem/ItemPirture").GetComponent<Image>();
			Text des = card1.transform.Find("AwardItem/DescriptionText").GetComponent<Text>();
			Image rarityBg = card1.transform.Find("AwardItem/RarityBg").GetComponent<Image>();
			Text rarity = card1.transform.Find("AwardItem/RarityText").GetComponent<Text>();
			Image typeBg = card1.transform.Find("AwardItem/TypeBg").GetComponent<Image>();
			Text type = card1.transform.Find("AwardItem/TypeText").GetComponent<Text>();
			LTLocalization.GetText(title, "Build_" + key);
			firture.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + key);
			if (dic.ContainsKey(BuildDataType.Description))
			{
				LTLocalization.SetText(des, dic[BuildDataType.Description]);
			}
			else
			{
				LTLocalization.SetText(des, "[N]Description");
			};
			// Builds "label:value", for example "Build_Rarity" text plus ":" plus the text for
			// "Build_Rarity_" followed by the stored rarity.
			LTLocalization.SetText(rarity, string.Format("{0}:{1}",
				LTLocalization.GetText("Build_Rarity"), LTLocalization.GetText("Build_Rarity_" + dic[BuildDataType.Rarity])));
			LTLocalization.SetText(type, string.Format("{0}:{1}",
				LTLocalization.GetText("Build_Type"), LTLocalization.GetText("Build_Type_" + dic[BuildDataType.Type])));
			var size = rarityBg.rectTransform.sizeDelta;
			// The badge width follows the text: a 80-unit-wide label gives a 100-unit background.
			// Height is left as it was.
			size.x = rarity.preferredWidth + 20;
			rarityBg.rectTransform.sizeDelta = size;
			size = typeBg.rectTransform.sizeDelta;
			size.x = type.preferredWidth + 20;
			typeBg.rectTransform.sizeDelta = size;
			card1.gameObject.SetActive(true);
		}
		else if (list.Count == 2)
		{
			// Fills two card slots, card02_01 and card02_02, with the same steps as the single
			// card, using list[0] and list[1].
			string key0 = list[0].ToString();
			Dictionary<BuildDataType, string> dic0 = JsonOperation.ReadBuildJson()[key0];
			Text title = card2.transform.Find("card02_01/AwardItem/Title/TitleText").GetComponent<Text>();
			Image firture = card2.transform.Find("card02_01/AwardItem/ItemPirture").GetComponent<Image>();
			Text des = card2.transform.Find("card02_01/AwardItem/DescriptionText").GetComponent<Text>();
			Image rarityBg = card2.transform.Find("card02_01/AwardItem/RarityBg").GetComponent<Image>();
			Text rarity = card2.transform.Find("card02_01/AwardItem/RarityText").GetComponent<Text>();
			Image typeBg = card2.transform.Find("card02_01/AwardItem/TypeBg").GetComponent<Image>();
			Text type = card2.transform.Find("card02_01/AwardItem/TypeText").GetComponent<Text>();
			LTLocalization.GetText(title, "Build_" + key0);
			firture.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + key0);
			if (dic0.ContainsKey(BuildDataType.Description))
			{
				LTLocalization.SetText(des, dic0[BuildDataType.Description]);
			}
			else
			{
				LTLocalization.SetText(des, "[N]Description");
			};
			LTLocalization.SetText(rarity, string.Format("{0}:{1}",
				LTLocalization.GetText("Build_Rarity"), LTLocalization.GetText("Build_Rarity_" + dic0[BuildDataType.Rarity])));
			LTLocalization.SetText(type, string.Format("{0}:{1}",
				LTLocalization.GetText("Build_Type"), LTLocalization.GetText("Build_Type_" + dic0[BuildDataType.Type])));
			var size = rarityBg.rectTransform.sizeDelta;
			size.x = rarity.preferredWidth + 20;
			rarityBg.rectTransform.sizeDelta = size;
			size = typeBg.rectTransform.sizeDelta;
			size.x = type.preferredWidth + 20;
			typeBg.rectTransform.sizeDelta = size;

			string key1 = list[1].ToString();
			Dictionary<BuildDataType, string> dic1 = JsonOperation.ReadBuildJson()[key1];
			Text title1 = card2.transform.Find("card02_02/AwardItem (1)/Title/TitleText").GetComponent<Text>();
			Image firture1 = card2.transform.Find("card02_02/AwardItem (1)/ItemPirture").GetComponent<Image>();
			Text des1 = card2.transform.Find("card02_02/AwardItem (1)/DescriptionText").GetComponent<Text>();
			Image rarityBg1 = card2.transform.Find("card02_02/AwardItem (1)/RarityBg").GetComponent<Image>();
			Text rarity1 = card2.transform.Find("card02_02/AwardItem (1)/RarityText").GetComponent<Text>();
			Image typeBg1 = card2.transform.Find("card02_02/AwardItem (1)/TypeBg").GetComponent<Image>();
			Text type1 = card2.transform.Find("card02_02/AwardItem (1)/TypeText").GetComponent<Text>();
			LTLocalization.GetText(title1, "Build_" + key1);
			firture1.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + key1);
			if (dic1.ContainsKey(BuildDataType.Description))
			{
				LTLocalization.SetText(des1, dic1[BuildDataType.Description]);
			}
			else
			{
				LTLocalization.SetText(des1, "[N]Description");
			};
			LTLocalization.SetText(rarity1, string.Format("{0}:{1}",
				LTLocalization.GetText("Build_Rarity"), LTLocalization.GetText("Build_Rarity_" + dic1[BuildDataType.Rarity])));
			LTLocalization.SetText(type1, string.Format("{0}:{1}",
				LTLocalization.GetText("Build_Type"), LTLocalization.GetText("Build_Type_" + dic1[BuildDataType.Type])));
			var size1 = rarityBg1.rectTransform.sizeDelta;
			size1.x = rarity1.preferredWidth + 20;
			rarityBg1.rectTransform.sizeDelta = size1;
			size1 = typeBg1.rectTransform.sizeDelta;
			size1.x = type1.preferredWidth + 20;
			typeBg1.rectTransform.sizeDelta = size1;

			card2.gameObject.SetActive(true);
		}
		// The return button appears 1.5 s after the cards, whatever the item count.
		yield return Yielders.GetWaitForSeconds(1.5f);
		returnButton.gameObject.SetActive(true);
		// Moving it last among its siblings draws it above the other UI under the same parent.
		returnButton.transform.SetAsLastSibling();
	}
	void OnReturnButtonClick()
	{
		AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
	}

	/// <summary>
	/// Yields once per frame until click becomes true.
	/// </summary>
	IEnumerator GetYieldWithClick()
	{
		while (!click)
			yield return null;
	}
}
