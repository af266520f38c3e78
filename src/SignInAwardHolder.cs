/*
 * Asset listing sign-in awards by day.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class SignInAwardHolder : ScriptableObject
{
    public List<SignInAward> AwardList;
    /// <summary>
    /// A null list, or a day at or past the end, yields a new default SignInAward.
    /// </summary>
    public SignInAward GetAward(int day)
    {
        if (AwardList == null||day>=AwardList.Count)
        {
            return new SignInAward();
        }
        return AwardList[day];
    }
}
