/*
 * Opens a treasure box with an animation, a sound and a particle effect. Start sets the animator
 * to unscaled time and instantiates the effect prefab from Resources as a hidden child at the
 * first child's position. It also gives the effect a ParticleAutoDestruction, so the effect
 * destroys itself once its particles stop after being shown. Play and the Delete coroutine both
 * trigger Open and show the effect, and Delete also destroys the box after the given time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasureBox : MonoBehaviour
{
    Animator animator;
    GameObject prefab;
    GameObject effect;

    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        prefab = Resources.Load<GameObject>("Effects/Common/js/effect_box");
        effect = UnityEngine.Object.Instantiate(prefab, transform);
        effect.SetActive(false);
        effect.transform.position = transform.GetChild(0).position;
        effect.transform.localScale = Vector3.one;
        effect.transform.localRotation = Quaternion.Euler(0,270,270);
        effect.AddComponent<ParticleAutoDestruction>().isDestroy = true;

    }

    public void Play()
    {
        animator.SetTrigger("Open");
		AudioController.Instance.SoundPlay(AudioName.OpenTreasureBox,transform,false,
			true,1f,true,1f);
        effect.SetActive(true);
    }

    IEnumerator Delete(float time)
    {
        animator.SetTrigger("Open");
		effect.SetActive(true);
        yield return Yielders.GetWaitForSeconds(time);
        Destroy(gameObject);
    }
}
