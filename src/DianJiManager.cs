/*
 * Moves this UI element to the spot of each left-button release within its parent canvas, then
 * replays the particle system on its first child there.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 电击的UI
/// </summary>
public class DianJiManager : MonoBehaviour {

    GameObject effect;
    RectTransform rect;
    Camera uiCam;
    ParticleSystem ps;
    // Use this for initialization
    void Start()
    {
        effect = transform.GetChild(0).gameObject;
        ps = effect.GetComponent<ParticleSystem>();

        var canvas = transform.parent;
        rect = canvas.GetComponent<RectTransform>();
        Transform cam = canvas.Find("UICamera");
        // With no UICamera child, uiCam stays null, which the screen-to-local conversion treats as
        // a screen-space overlay canvas.
        uiCam = cam == null ? null : cam.GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            SetPosition();
        }
    }

    void SetPosition()
    {
        Vector2 local1;
        Vector2 local0 = Input.mousePosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, local0, uiCam, out local1);
        transform.localPosition = local1;
        effect.gameObject.SetActive(true);
        ps.Play();
    }
}
