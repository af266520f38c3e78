/*
 * Player control that ignores scene-object clicks while NotAllowedToClick is true, which is the
 * default.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerControlGuidance : PlayerControl, IMsgSender
{
    public bool NotAllowedToClick = true;
    protected override void ClickSceneObject()
    {
        if (NotAllowedToClick)
            return;

        base.ClickSceneObject();
    }
}
