/*
 * Periodically fires the first autoAction trigger with a shake sound, but only when the animator's
 * base layer has no clip or is playing Idle.
 */
using UnityEngine;

public class Tree : InteractionObj {

    
	protected override void Update () 
    {
        // Without an animator or any trigger names there is nothing to play, so the timer does not
        // advance.
        if(anim == null || autoAction == null || autoAction.Length ==0)
        {
            return;
        }
        autoPlayDealt += Time.deltaTime;
        if (autoPlayDealt >= animInterval)
        {
            autoPlayDealt = 0;
            if (anim != null && autoAction != null && autoAction.Length > 0)
            {

                AnimatorClipInfo[] clips = anim.GetCurrentAnimatorClipInfo(0);
                if (clips == null || clips.Length == 0)
                {
                    string trigger = autoAction[0];
                    anim.SetTrigger(trigger);
                    AudioController.Instance.SoundPlay(AudioName.Level3_TreeShake1, transform);

                }
                else
                {
                    AnimatorClipInfo animClipInfo = clips[0];
                    AnimationClip animClip = animClipInfo.clip;
                    string clipName = animClip.name;

                    // Any clip other than Idle skips the trigger; the timer has already been
                    // reset, so the next try comes a full animInterval later.
                    if (clipName == "Idle")
                    {
                        string trigger = autoAction[0];
                        anim.SetTrigger(trigger);
                        AudioController.Instance.SoundPlay(AudioName.Level3_TreeShake1, transform);
                    }
                }
            }
        }
	}
}
