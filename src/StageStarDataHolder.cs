/*
 * Asset holding one list of integers named for stage stars.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class StageStarDataHolder : ScriptableObject
{

    public List<int> StageStarList;

}
