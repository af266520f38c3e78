/*
 * Keeps a UI element over a world target. Update projects the target to screen space through the
 * main camera, converts that into the parent rectangle's local space with the UI camera, and
 * raises it by offset. SetTarget caches the parent rect and UI camera on first use, then stores
 * the target and places the element at once.
 */
using UnityEngine;
using System.Collections;
public class TailAfterUI : MonoBehaviour
{
    public float offset = 100f;
    protected RectTransform rect;
    protected Transform target;
    protected Camera uiCam;
    protected Vector3 lastPosition;
    protected bool autoDestory;
    /// <summary>
    /// unity自身的方式
    /// </summary>
    protected virtual void Update()
    {
        if (target != null)
        {
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, target.position);
            Vector2 uiPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPos, uiCam, out uiPos);
            // offset is in the parent's local UI units, so 100 puts the element 100 units above
            // the projected point.
            uiPos.y += offset;
            transform.localPosition = uiPos;
        }
    }

    public virtual void SetTarget(Transform tt,bool autoDestory=false)
    {
        if (target == null)
        {
            if (rect == null)
            {
                rect = transform.parent.GetComponent<RectTransform>();
            }

            if (uiCam == null)
                uiCam = GameObject.Find("Canvas/ChildTransform/UICamera").GetComponent<Camera>();

            float targetRadius = 0;
            SkinnedMeshRenderer smr = tt.GetComponentInChildren<SkinnedMeshRenderer>();
            if (smr != null)
                targetRadius = smr.bounds.extents.magnitude;
            else
            {
                var renderer = tt.GetComponentInChildren<Renderer>();
                if (renderer != null)
                    targetRadius = renderer.bounds.extents.magnitude;
                else
                    targetRadius = 1;
            }

            targetRadius = Mathf.Clamp(targetRadius, 1, 1.2f);

            // autoDestory is recorded only while target is still null, so later calls keep the
            // first value.
            this.autoDestory = autoDestory;
        }
         
        target = tt;
        Update();
    }

    protected virtual IEnumerator DestroySelf(float deadTime)
    {
        yield return Yielders.GetWaitForSeconds(deadTime);

        Destroy(gameObject);
    }
}
