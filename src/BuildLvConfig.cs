/*
 * Serializable record of one building's settings: identity, unlock stage, localization keys, grade
 * values and health, followed by three stat groups whose suffix 1, 2 or 3 is the building level.
 */
using System;
[Serializable]
public class BuildLvConfig
{
    public int Id;
    public ItemName Name;
    public LabType Type;
    public int UnlockStage;
    public string Name_Key;
    public string Descr_key;

    public int AttackGrade;
    public int RateGrade;
    public int ChargeGrade;
    public int Health;

    /// <summary>
    /// BuildLvDataHolder.GetDescr reads Attack and effect from the group that matches the requested
    /// level.
    /// </summary>
    public int Cost1;
    public int Charge1;
    public int Sold1;
    public float Attack1;
    public float Rate1;
    public float range1;
    public float effect1;

    public int Cost2;
    public int Charge2;
    public int Sold2;
    public float Attack2;
    public float Rate2;
    public float range2;
    public float effect2;

    public int Cost3;
    public int Charge3;
    public int Sold3;
    public float Attack3;
    public float Rate3;
    public float range3;
    public float effect3;
}
