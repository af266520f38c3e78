/*
 * A build window variant whose public canUse flag can block icon clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 敌方基地建造窗口
/// </summary>
public class GameUIBuildGuidance : GameUIBuildWindow
{
    public bool canUse = true;
}
