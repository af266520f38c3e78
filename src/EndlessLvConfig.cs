/*
 * Serializable containers: IntList and Vector3List each wrap one list so lists of lists can be
 * stored in assets. EndlessLvConfig holds a round number, hp, attack and score adjustments, and a
 * round score.
 */
using System.Collections.Generic;
using UnityEngine;


    [System.Serializable]
        public class IntList
        {
            public List<int> ValueArray;
        }
    [System.Serializable]
        public class Vector3List
        {
            public List<Vector3> PointArray;
        }
    [System.Serializable]
    public class EndlessLvConfig
    {
        public int round;
            public float hpFix;
            public float attackFix;
            public float scoreFix;
            public int roundScore;
    }
