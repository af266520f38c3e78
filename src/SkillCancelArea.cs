/*
 * Marks a screen area as the skill-cancel zone. While the pointer is over it, the area shows
 * activeSp and GameUISkillWindow.instance.onCancelArea is true. OnEnable resets both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class SkillCancelArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region Fields

    public Image area;
    public Sprite normalSp;
    public Sprite activeSp;
    #endregion Fields

    #region Methods

    private void OnEnable()
    {
        area.sprite = normalSp;
        GameUISkillWindow.instance.onCancelArea = false;
    }

    #endregion Methods

    #region Event Handling

    //选择的技能UI上的面板
    public void OnPointerEnter(PointerEventData eventData)
    {
        InputManager.Instance.EventData = eventData;
        area.sprite = activeSp;
        GameUISkillWindow.instance.onCancelArea = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        InputManager.Instance.EventData = eventData;
        area.sprite = normalSp;
        StartCoroutine(Yilde());
    }

    private IEnumerator Yilde()
    {
        // After the pointer leaves, the flag stays true for two more frames, so code reading it
        // during those frames still sees the cancel area.
        yield return null;
        yield return null;
        GameUISkillWindow.instance.onCancelArea = false;
    }
    #endregion Event Handling
}
