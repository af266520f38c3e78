using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 用于输出敌人生成时候的信息
///  int SpawnPoint
///  string Prefab              MeleeH1
///  int Times                  1000
///  int Amount                 1
///  int EscapeValue            1
///  float diamondChance        0.2
///  int diamond                1
///  float DeadTime             3
///  string  Path               23,24,25,26,27,28,29,30
///  List<Vector3> pathList
///  float Health               150
///  float AlertDistance        1
///  float AttackDistance       0.6666667
///  float AttackSpeed          0.9
///  float AttackMin            35
///  float AttackMax            55
///  int SpecialType
///  int Lv
///  int step
///  int Attribute1             12.5
///  int Attribute2             0
/// </summary>
[System.Serializable]
public class EnemyData
{
    /// <summary>
    /// Copies an enemy's state from its EnemyControl and Combat components. The GameObject must
    /// carry both, or reading from the missing one throws a NullReferenceException.
    /// </summary>
    public int escapeValue;
    public float diamondChance;
    public int diamond;
    public float deadTime;
    public List<Vector3> path;

    public float health;
    public float origiHealth;
    public float alertDistance;
    public float attackDistance;
    public float attackSpeed;
    public float attackMin;
    public float attackMax;

    public int currPointIndex;
    public bool isIgnoreTrap;

    public UIInfoPanel blood;
    public EnemyData(GameObject enemy)
    {
        EnemyControl eCtrl = enemy.GetComponent<EnemyControl>();
        escapeValue = eCtrl.escapeValue;
        deadTime = eCtrl.deadTime;
        // The list is shared with EnemyControl, not copied, so changes on either side show on
        // both.
        path = eCtrl.path;
        isIgnoreTrap = eCtrl.ignoreTrap;

        // Health, origiHealth and the distance and speed values come from Combat; the route index
        // comes from EnemyControl.
        Combat comb = enemy.GetComponent<Combat>();
        health = comb.health;
        origiHealth = comb.origiHealth;
        alertDistance = comb.alertDistance;
        attackDistance = comb.attackDistance;
        attackSpeed = comb.attackSpeed;
        attackMax = comb.attackMax;
        currPointIndex = eCtrl.CurrPointIndex;
    }
}
