/*
 * Base class for objects the player can interact with. Start caches the child Animator, the
 * BoxCollider and the player's PlayerControl and may delay the ambient effect by a random amount.
 * Update then, every animInterval seconds, fires a random autoAction trigger when the animator is
 * idle and shows the optional effect for effectDuration. Entering and leaving with the Player tag
 * is broadcast as global messages, and subclasses override Start, Update, Play and Close.
 */
using System.Collections;
using UnityEngine;

public class InteractionObj : MonoBehaviour, IMsgSender
{
    [Tooltip("")]
    public InteractionTipsType tipsType;
    public string[] autoAction;
    public bool interval;
    public bool autoEffect;
    public GameObject effect;
    protected float autoPlayDealt;
    public float animInterval = 8;
    public float effectDuration = 3.2f;
    protected Animator anim;
    protected PlayerControl samScr;
    protected BoxCollider theCollider;
    [Tooltip("提示模型位置")]
    public Vector3 tipsVecOffect;
    [Tooltip("触发的时间或者次数")]
    public int TriggerValue = 2;
    protected virtual void Start()
    {
        anim = GetComponentInChildren<Animator>();
        theCollider = GetComponent<BoxCollider>();
        if (autoEffect)
        {
            StartCoroutine(RandomDelayToAutoEffect());
        }
        samScr = GameObject.Find("SAM").GetComponent<PlayerControl>();
    }
    protected virtual IEnumerator RandomDelayToAutoEffect()
    {
        autoEffect = false;
        // The int overload of Random.Range excludes the upper bound, so the delay is a whole 0 to
        // 7 seconds, staggering objects that start together.
        int random = Random.Range(0, 8);
        yield return Yielders.GetWaitForSeconds(random);
        autoEffect = true;
    }
    protected virtual void Update()
    {
        bool cond1 = (anim != null) && (autoAction != null && autoAction.Length > 0);
        bool cond2 = autoEffect && (effect != null);
        if (cond1 || cond2)
        {
            // One shared timer drives both the animation and the effect, so they fire on the same
            // ticks, once every 8 seconds with the default interval.
            autoPlayDealt += Time.deltaTime;
            if (autoPlayDealt >= animInterval)
            {
                autoPlayDealt = 0;
                if (cond1)
                {
                    var clips = anim.GetCurrentAnimatorClipInfo(0);
                    // A trigger is set only when no clip is playing or the current clip is named
                    // Idle, so a running action is not cut off; otherwise this tick is skipped
                    // until the next interval.
                    if (clips == null || clips.Length <= 0)
                    {
                        int index = Random.Range(0, autoAction.Length);
                        var list = autoAction[index];
                        anim.SetTrigger(list);
                    }
                    else
                    {
                        var clipInfo = clips[0];
                        AnimationClip clip = clipInfo.clip;
                        string name = clip.name;
                        if (name == "Idle")
                        {
                            int index = Random.Range(0, autoAction.Length);
                            var list = autoAction[index];
                            anim.SetTrigger(list);
                        }
                    }
                }
                if (cond2)
                {
                    StartCoroutine(DisplayEffect(effectDuration));
                }
            }
        }
    }
    IEnumerator DisplayEffect(float duration)
    {
        effect.SetActive(true);
        yield return Yielders.GetWaitForSeconds(duration);
        effect.SetActive(false);
    }
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            QMsgDispatcher.SendGlobalMsg(this, MsgName.EnterInteractionObj, transform, this);
        }
    }
    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            QMsgDispatcher.SendGlobalMsg(this, MsgName.ExitInteractionObj, transform, this);
        }
    }
    public virtual void Play()
    {

    }
    public virtual void Close()
    {
        // Removes the trigger collider and this component but leaves the GameObject in place.
        if (theCollider != null)
            Destroy(theCollider);
        Destroy(this);
    }
}
