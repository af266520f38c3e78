/*
 * A hero-screen variant used for a guided first visit. It adds a guidance button that opens skill
 * B's description and clears that skill's red marker. While the guidance object is active, taps on
 * the mask do not close the description panel. Leaving through BtnBack saves, returns to the world
 * map, and then destroys this screen object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;


/// <summary>
/// 開啟引導
/// 引導開啟技能B
/// 按下返回時，要銷毀介面
/// </summary>
public class HeroGuidance :Hero, IPointerDownHandler,IPointerUpHandler
{
    [SerializeField] GameObject guidanceGo;
    [SerializeField] Button guidanceBtn;
    [SerializeField] GameObject finger;

    ShowMode showMode;

    protected override void Start()
    {
        base.Start();
        guidanceBtn.onClick.AddListener(OnSkillBClick);
        // The button is added and then disabled here. OnSkillBClick also disables it after one
        // use.
        guidanceBtn.interactable = false;
        showMode = WorldMap.instance.GetComponent<ShowMode>();
        StartCoroutine(YiledToGuidance());
    }

    private IEnumerator YiledToGuidance()
    {
        yield return Yielders.GetWaitForSeconds(0.35f);
    }

    private void OnSkillBClick()
    {
        guidanceBtn.interactable = false;
        DisplaySkillDescr(ItemName.SkillB);
        // The path must match the hierarchy under this screen so the marker for SkillB can be
        // found and cleared.
        Transform child = transform.Find("SkillListWindow/window/SkillB");
        ClickRedTips(child, "SkillB");
    }

    protected override void BtnBack()
    {
        base.BtnBack();
        // The base saves and returns to the world map first, and this instance is destroyed
        // afterward.
        Destroy(gameObject);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // While guidanceGo is shown, mask clicks are swallowed so the panel stays open during the
        // guide.
        if(guidanceGo != null && guidanceGo.activeInHierarchy)
        {
            return;
        }
        base.OnPointerUp(eventData);
    }


}
