/*
 * Gates a build icon during guided play. A click counts only when every condition in canClick
 * passes. While a guidance object is set, only the icon whose GameObject name matches it sends
 * BuildIconClick and plays the select sound. The icon sends DisplayBuildIconInfo whether or not
 * the click counted. The charge display splits the charge into whole builds and a leftover
 * fraction. The first time the charge covers one build, the icon sends FirstCharge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildIconGuidance : BuildIcon
{
    /// <summary>
    /// Cleared after the first FirstCharge message, so each icon instance sends it once.
    /// </summary>
    private bool firstCharge = true;
    protected override void OnBuildIconClick(PointerEventData eventData)
    {
        // The cast assumes the current build window is a GameUIBuildGuidance; its canUse flag
        // alone can block every click.
        bool canClick = !unAllowedClick &&
                        !buildManager.IsBuilding &&
                        CheckCanBuild() &&
                        samCom.Health != 0 &&
                        !buildManager.MoveGoIsActive() &&
                        !samScr.InUnControlState() &&
                        ((GameUIBuildGuidance)GameUIBuildWindow.instance).canUse;
        if (canClick)
        {
            if (ShowMode.instance.currGuidanceObj != null)
            {
                if (ShowMode.instance.currGuidanceObj.name == gameObject.name)
                {
                    QMsgDispatcher.SendGlobalMsg(this, MsgName.BuildIconClick, gameObject.name, itemName, labType, cost);
                    AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform, false, true);
                }
            }
            else
            {
                QMsgDispatcher.SendGlobalMsg(this, MsgName.BuildIconClick, gameObject.name, itemName, labType, cost);
                AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform, false, true);
            }

        }
        QMsgDispatcher.SendGlobalMsg(this, MsgName.DisplayBuildIconInfo, gameObject.name, 1);
    }


    /// <summary>
    /// 设置进度
    /// </summary>
    /// <param name="chargeValue"></param>
    protected override void SetChargePerecnt(int chargeValue)
    {
        // Example: with cost 30 and charge 75, count is 2 and the remainder is 15, so the bar
        // fills to 0.5.
        int count = chargeValue / cost;
        int abandon = chargeValue % cost;

        float perecnt = (float)abandon / (float)cost;
        chargeValueImage.fillAmount = perecnt;
        LTLocalization.SetText(chargeCountText, count.ToString());

        if (cost > chargeValue)
        {
            SetGreyColor();
        }
        else
        {
            SetNormalColor();
            // The effect turns on only when the affordable count rose since the last call.
            if (count > currCount)
            {
                effectGo.SetActive(true);
            }
            currCount = count;

            if (firstCharge)
            {
                QMsgDispatcher.SendGlobalMsg(this, MsgName.FirstCharge);
                firstCharge = false;
            }
        }
    }
}
