/*
 * Per-enemy settings, plus an asset holding the enemy list for one level, round and mode,
 * searchable by instance id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemyConfig
{
    public int Id;
    public double Health;
    public double Time;
    public int Path;
    public double Scale;
    public double Escape;
    public int instanceId;
    public int hp;
    public int attack;
    public float moveSpeed;
    public int energyGet;
    public float goldGetChance;
    public int goldGetValue;
    public int expGet;
    public int scoreGet;
    //新增选中能量
    public int chargeGet;
}

[CreateAssetMenu]
public class EnemyConfigHolder:ScriptableObject
{
    public int LevelIndex;
    public int RoundIndex;
    public int ModeIndex;
    public List<EnemyConfig> ECData;

    /// <summary>
    /// List.Find returns the first entry whose instanceId matches, or null when none does, so a
    /// duplicate id hides later entries.
    /// </summary>
    public EnemyConfig GetConfigWithId(int id)
    {
        var result = ECData.Find(x => x.instanceId == id);
        return result;
    }
}
