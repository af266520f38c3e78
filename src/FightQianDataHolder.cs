/*
 * Asset whose LevelIndex defaults to 7, holding QianHealth, per-round health restored, navigation
 * agent speed, and road points and rotations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class FightQianDataHolder : ScriptableObject
{
    public int LevelIndex = 7;
    public int QianHealth = 200;

    [Tooltip("每回合恢复的生命值")]
    public int AutoHealthRestored =40;


    [Tooltip("(导航组件的)移动速度")]
    public float AgentMoveSpeed = 2f;

    [SerializeField]
    public List<Vector3List> RoadPointList;

    [SerializeField]
    public List<Vector3> RotationList;

    /// <summary>
    /// Returns null for a round outside the list instead of throwing, so callers must check the
    /// result.
    /// </summary>
    public List<Vector3> GetRoadPointWithRound(int roundIdex)
    {
        if (roundIdex<0||roundIdex>=RoadPointList.Count)
        {
            return null;
        }
        return RoadPointList[roundIdex].PointArray;
    }
}
