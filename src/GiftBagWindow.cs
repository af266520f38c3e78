/*
 * Declares inspector references for a gift bag window (text, buttons, curves, timings and two
 * tween fields) and has no methods of its own.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GiftBagWindow : MonoBehaviour
{
    public Text durationText;
    public Button buyButton;
    public Transform mask;
    public Transform unRType;
    public Transform RType;
    public float EnterTime = 0.5f;
    public float LeaveTime = 0.5f;
    public Transform window;
    public AnimationCurve enterCurve;
    public AnimationCurve LeveaCurve;

    private Tween enter;
    private Tween leave;
}
