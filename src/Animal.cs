/*
 * Plays a one-time scripted run for an interactable animal. Play disables the collider, starts the
 * run animation and a looping footstep sound, then tweens the first child out and back. When the
 * tween ends, the sound and run animation stop, a glow effect is attached to the child, a flash
 * sound plays and the collider is re-enabled.
 */
using UnityEngine;
using DG.Tweening;

public class Animal : InteractionObj
{

    public AnimationCurve curve;

    private Sequence tween;


    public override void Play()
    {
        theCollider.enabled = false;
        anim.SetBool("Run", true);
        transform.GetChild(0).localRotation = Quaternion.Euler(0f, 60f, 0f);
        tween = DOTween.Sequence();
        AudioController.Instance.SoundPlay(AudioName.Level3_AnimalFootstep, transform, true, false);
        // The sequence takes 4.5 seconds: 2 s out, a 0.5 s pause, then 2 s back. The turn to 230
        // degrees happens during the pause, so the model faces its return path before the second
        // move starts.
        tween.Append(transform.GetChild(0).DOLocalMove(new Vector3(1.2f, 0.05f, 1f), 2f))
            .AppendInterval(0.5f)
            .AppendCallback(() =>
            {
                transform.GetChild(0).localRotation = Quaternion.Euler(0f, 230f, 0f);
            })
            .Append(transform.GetChild(0).DOLocalMove(new Vector3(0.4f, 0.05f, 0f), 2f))
            .AppendCallback(() =>
            {
                AudioController.Instance.SoundStop(AudioName.Level3_AnimalFootstep, transform);
                transform.GetChild(0).localRotation = Quaternion.Euler(0f, 270f, 0f);
                anim.SetBool("Run", false);
                GameObject g = Instantiate(Resources.Load<GameObject>("Effects/Common/effect_jewel_glow"), transform.GetChild(0));
                g.transform.localRotation = Quaternion.identity;
                g.transform.localPosition = new Vector3(0f, 0.3f, 0.3f);
                g.transform.localScale = Vector3.one * 3f;
                AudioController.Instance.SoundPlay(AudioName.Level3_AnimalFlash, transform);
                theCollider.enabled = true;
            });
    }
}
