/*
 * Keeps a UI marker over a chosen enemy and hides it when that enemy dies or reaches its goal.
 * SetTarget or SetTargetCombat shows the tag, resets its animation and cancels any pending hide.
 * Death and arrival messages for the same object run Disappear, which plays the animation and
 * hides tagGo after UnActiveTime. Update moves the tag each frame, but only while targetCombat is
 * set.
 */
using System.Collections;
using UnityEngine;


public class HeroFocusTag : TailAfterUI, IMsgReceiver
{
    public GameObject tagGo;
    public Animator anim;

    public float UnActiveTime = 0.25f;
    public Combat targetCombat;
    Coroutine DCor = null;
    float baseOffset;
    bool baseOffsetSet = false;
    protected override void Update()
    {
        if (targetCombat != null)
        {
            // The world position goes to screen space through the main camera, then into the
            // parent rect's local space through the UI camera, and offset then lifts the tag above
            // the model.
            Vector2 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, targetCombat.GetModePosition());
            Vector2 outPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, pos, uiCam, out outPos);

            outPos.y += offset;
            transform.localPosition = outPos;
        }

    }

    private void OnEnable()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.EnemyDead, OnEnemyDead);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.MummyDead, OnEnemyDead);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.EnemyReached, OnEnemyReached);

        // Update needs rect and uiCam, and they are looked up again on each enable.
        rect = transform.parent.GetComponent<RectTransform>();
        uiCam = GameObject.Find("Canvas/ChildTransform/UICamera").GetComponent<Camera>();
    }

    private void OnDestroy()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.EnemyDead);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.MummyDead);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.EnemyReached);
    }

    void OnEnemyReached(object[] paramList)
    {
        GameObject enemy = (GameObject)paramList[0];
        if (enemy == null)
            return;
        // The GameObjects' instance IDs are compared, so a message about any other enemy is
        // ignored.
        if (target != null && target.gameObject.GetInstanceID() == enemy.GetInstanceID())
        {
            target = null;
            Disappear();
        }
    }
    void OnEnemyDead(object[] paramList)
    {
        GameObject enemy = (GameObject)paramList[0];
        if (enemy == null)
            return;
        if (target != null && target.gameObject.GetInstanceID() == enemy.GetInstanceID())
        {
            target = null;
            Disappear();
        }
    }

    public void SetTargetCombat(Combat tt, bool autoDestory = false)
    {
        target = tt.transform;

        this.targetCombat = tt;
        Update();
        tagGo.SetActive(true);
        anim.SetTrigger("Reset");
        // Stopping the pending OnDisappear keeps a tag that was just reassigned from being hidden
        // when that coroutine's wait ends.
        if (DCor != null)
        {
            StopCoroutine(DCor);
        }
    }

    public override void SetTarget(Transform tt, bool autoDestory = false)
    {
        // Height scaling is applied only when the target changes. Offset is the original offset
        // scaled, so it does not compound over changes: a bounds extent of 2 clamps to 1.5, turning
        // an offset of 40 into 60.
        if (target == null || target.GetInstanceID() != tt.GetInstanceID())
        {
            float objOffset = 0;
            SkinnedMeshRenderer renderer = tt.GetComponentInChildren<SkinnedMeshRenderer>();

            if (renderer != null)
            {
                // extents.magnitude is half the bounds diagonal; a SkinnedMeshRenderer is
                // preferred, then any Renderer, and otherwise 1 is used.
                objOffset = renderer.bounds.extents.magnitude;
            }
            else
            {
                Renderer rd = tt.GetComponentInChildren<Renderer>();
                if (rd != null)
                {
                    objOffset = rd.bounds.extents.magnitude;
                }
                else
                {
                    objOffset = 1.0f;
                }
            }
            objOffset = Mathf.Clamp(objOffset, 1.0f, 1.5f);
            if (!baseOffsetSet)
            {
                baseOffset = offset;
                baseOffsetSet = true;
            }
            offset = baseOffset * objOffset;
            // autoDestory is stored only when the target changes, so reselecting the same target
            // keeps the earlier value.
            this.autoDestory = autoDestory;
        }

        target = tt;

        Update();
        tagGo.SetActive(true);
        anim.SetTrigger("Reset");
        if (DCor != null)
        {
            StopCoroutine(DCor);
        }
    }

    public void IsOut(bool value)
    {
        anim.SetBool("OutOfRange", value);
    }

    void Disappear()
    {
        anim.SetTrigger("Disappear");
        DCor = StartCoroutine(OnDisappear());
    }
    /// <summary>
    /// 控制禁用
    /// </summary>
    /// <returns></returns>
    IEnumerator OnDisappear()
    {
        // The wait lets the Disappear animation play before tagGo is hidden, and clearing DCor and
        // target afterwards marks that no hide is pending.
        yield return Yielders.GetWaitForSeconds(UnActiveTime);
        tagGo.SetActive(false);
        DCor = null;
        target = null;
    }
}
