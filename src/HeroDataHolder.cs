/*
 * Hero asset: per-level growth rows plus alert, attack and interaction distances, attack interval,
 * speed multiplier and resurrection time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class HeroDataConfig
{
    /// <summary>
    /// One row of the growth table: level, health, attack and the experience values for that level.
    /// </summary>
    public int Level;

    public float Health;
    public int RequireExp;
    public int ToNextLevelExp;
    public float Atk;
}

[CreateAssetMenu]
public class HeroDataHolder : ScriptableObject
{
    [Tooltip("成长数据")]
    public List<HeroDataConfig> AttributeData;
    [Tooltip("警戒距离")]
    public float AlertDistance = 4.5f;
    [Tooltip("攻击距离")]
    public float AttackDistance = 4.5f;
    [Tooltip("攻击间隔时间")]
    public float AttackInterval = 1f;
    [Tooltip("移动速度倍数")]
    public float MoveSpeedMultiple = 1f;
    [Tooltip("复活时间")]
    public float ResurrectionTime = 5f;
    [Tooltip("互动提示距离")]
    public float InteractionTipsDistance = 1f;

}
