/*
 * Asset with level, round and mode indexes and an enemy config list, without lookups.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class EnemyEndlessHolder : ScriptableObject
{

    public int LevelIndex;
    public int RoundIndex;
    public int ModeIndex;
    public List<EnemyConfig> ECData;
}
