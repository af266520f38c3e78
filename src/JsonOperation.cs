/*
 * Central static loader for game configuration kept under Unity Resources. It parses JSON text
 * assets with LitJson into string-keyed dictionaries and lists, and it loads serialized holder
 * assets directly. Most readers cache their result in a static field on the first call and return
 * that same instance afterwards; the dictionary readers take re=true to rebuild from the asset.
 * Every JSON reader parses into the one shared static jsonData field before walking it. Localized
 * names, descriptions and tips are merged in through LTLocalization lookups keyed on each entry's
 * name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public static class JsonOperation
{
    #region BuildData

    /// <summary>
    /// Cache built by ReadBuildJson: the outer key is each entry's "name", and the inner dictionary
    /// maps each BuildDataType to the text of the matching JSON value.
    /// </summary>
    static Dictionary<string, Dictionary<BuildDataType, string>> BuildData;
    /// <summary>
    /// Loads JsonData/BuildData, expected to be a JSON array of objects. The nine fields from
    /// buildTime to rarity are read unconditionally, so an entry missing any of them throws from
    /// LitJson's indexer. The three grade fields and the localized description are added only when
    /// present. Values are stored as the text of the JSON value, so a number arrives as a string
    /// such as "12" for callers to parse. A repeated name makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<string, Dictionary<BuildDataType, string>> ReadBuildJson(bool re = false)
    {
        // Rebuilds when nothing is cached yet or when the caller forces it with re; otherwise the
        // earlier dictionary is returned unchanged.
        if (BuildData == null || re)
        {
            BuildData = new Dictionary<string, Dictionary<BuildDataType, string>>();
            string path = "JsonData/BuildData";
            TextAsset ta = Resources.Load<TextAsset>(path);
            if (ta)
            {
                jsonData = JsonMapper.ToObject(ta.text);
            }
            else
                return null;

            if (jsonData != null && jsonData.IsArray)
            {
                for (int i = 0; i < jsonData.Count; i++)
                {
                    // The explicit string cast requires "name" to be a JSON string; LitJson
                    // rejects any other stored type with an exception.
                    string ki = (string)jsonData[i]["name"];
                    var di = new Dictionary<BuildDataType, string>();
                    di.Add(BuildDataType.BuildTime, jsonData[i]["buildTime"].ToString());
                    di.Add(BuildDataType.Cost, jsonData[i]["cost"].ToString());
                    di.Add(BuildDataType.Damage, jsonData[i]["damage"].ToString());
                    di.Add(BuildDataType.Health, jsonData[i]["health"].ToString());
                    di.Add(BuildDataType.Gold, jsonData[i]["gold"].ToString());
                    di.Add(BuildDataType.Diamond, jsonData[i]["diamond"].ToString());
                    di.Add(BuildDataType.SpecialDiamond, jsonData[i]["specialDiamond"].ToString());
                    di.Add(BuildDataType.Type, jsonData[i]["type"].ToString());
                    di.Add(BuildDataType.Rarity, jsonData[i]["rarity"].ToString());
                    if (jsonData[i].Keys.Contains("DamageGrade"))
                    {
                        di.Add(BuildDataType.DamageGrade, jsonData[i]["DamageGrade"].ToString());
                    }
                    if (jsonData[i].Keys.Contains("AttackSpeedGrade"))
                    {
                        di.Add(BuildDataType.AttackSpeedGrade, jsonData[i]["AttackSpeedGrade"].ToString());
                    }
                    if (jsonData[i].Keys.Contains("RangeGrade"))
                    {
                        di.Add(BuildDataType.RangeGrade, jsonData[i]["RangeGrade"].ToString());
                    }
                    // For example, the name "Cannon" gives the key "Build_Cannon_Description". The
                    // HaveText check means an entry without a translation gets no Description slot
                    // at all.
                    var lanKey = string.Format("Build_{0}_Description", ki);
                    if (LTLocalization.HaveText(lanKey))
                    {
                        di.Add(BuildDataType.Description, LTLocalization.GetText(lanKey, true));
                    }
                    BuildData.Add(ki, di);
                }
            }
        }
        return BuildData;
    }
    #endregion


    #region ShopItemDate
    /// <summary>
    /// Cache for ReadShopItemJson, keyed by each entry's "name".
    /// </summary>
    static Dictionary<string, Dictionary<ShopItemDataType, string>> ShopItemData;
    /// <summary>
    /// Same load-and-cache pattern as ReadBuildJson, applied to JsonData/ShopItemData. Here every
    /// numeric field is optional, so an item's inner dictionary holds only the keys its JSON object
    /// actually has, and callers must check for a key before reading it. Localized description and
    /// tips come from ShopItem_{name}_Description and ShopItem_{name}_Tips, and each is added only
    /// when that text exists.
    /// </summary>
    public static Dictionary<string, Dictionary<ShopItemDataType, string>> ReadShopItemJson(bool re = false)
    {
        if (ShopItemData == null || re)
        {
            ShopItemData = new Dictionary<string, Dictionary<ShopItemDataType, string>>();
            string path = "JsonData/ShopItemData";
            TextAsset ta = Resources.Load<TextAsset>(path);
            if (ta)
            {
                jsonData = JsonMapper.ToObject(ta.text);
            }
            else
                return null;

            if (jsonData != null && jsonData.IsArray)
            {
                for (int i = 0; i < jsonData.Count; i++)
                {
                    string ki = (string)jsonData[i]["name"];

                    var di = new Dictionary<ShopItemDataType, string>();
                    if (jsonData[i].Keys.Contains("cost"))
                    {
                        di.Add(ShopItemDataType.Cost, jsonData[i]["cost"].ToString());
                    }
                    if (jsonData[i].Keys.Contains("other"))
                    {
                        di.Add(ShopItemDataType.Other, jsonData[i]["other"].ToString());
                    }
                    if (jsonData[i].Keys.Contains("duration"))
                    {
                        di.Add(ShopItemDataType.Duration, jsonData[i]["duration"].ToString());
                    }
                    if (jsonData[i].Keys.Contains("cooldown"))
                    {
                        di.Add(ShopItemDataType.CoolDown, jsonData[i]["cooldown"].ToString());
                    }
                    if (jsonData[i].Keys.Contains("coin"))
                    {
                        di.Add(ShopItemDataType.Coin, jsonData[i]["coin"].ToString());
                    }
                    if (jsonData[i].Keys.Contains("interval"))
                    {
                        di.Add(ShopItemDataType.Interval, jsonData[i]["interval"].ToString());
                    }
                   
                    var lanKey = string.Format("ShopItem_{0}_Description", ki);
                    if (LTLocalization.HaveText(lanKey))
                    {
                        di.Add(ShopItemDataType.Describe, LTLocalization.GetText(lanKey, true));
                    }

                    lanKey = string.Format("ShopItem_{0}_Tips", ki);
                    if (LTLocalization.HaveText(lanKey))
                    {
                        di.Add(ShopItemDataType.Tips, LTLocalization.GetText(lanKey, true));
                    }
                    ShopItemData.Add(ki, di);
                }
            }
        }
        return ShopItemData;

    }
    #endregion

    #region LevelTimeLimit
    /// <summary>
    /// One inner list per entry of JsonData/TimeLimitData, indexed by level; it is filled once and
    /// never reloaded.
    /// </summary>
    static List<List<int>> LevelTimeLimitList;
    /// <summary>
    /// Returns the time-limit list for a zero-based level index. Unlike the dictionary readers it
    /// has no re flag, so changes to the asset are not picked up after the first successful load.
    /// An index outside the array's length throws ArgumentOutOfRangeException.
    /// </summary>
    public static List<int> ReadTimeLimitData(int level)
    {
        //  JsonData/TimeLimitData

        if (LevelTimeLimitList == null)
        {
            LevelTimeLimitList = new List<List<int>>();
            string path = "JsonData/TimeLimitData";
            TextAsset ta = Resources.Load<TextAsset>(path);
            if (ta)
            {
                jsonData = JsonMapper.ToObject(ta.text);
            }
            else
                return null;

            if (jsonData != null && jsonData.IsArray)
            {
                for (int i = 0; i < jsonData.Count; i++)
                {
                    List<int> ki = new List<int>();
                    for (int j = 0; j < jsonData[i].Count; j++)
                    {
                        // Each element goes through its text and then int.Parse. A value of 90
                        // becomes 90, while a fractional value such as 90.5 makes int.Parse throw
                        // FormatException.
                        string str = jsonData[i][j].ToString();
                        int n = int.Parse(str);
                        ki.Add(n);
                    }
                    LevelTimeLimitList.Add(ki);
                }
            }

        }

        return LevelTimeLimitList[level];



    }
    #endregion

    #region Award
    /// <summary>
    /// Hard-coded award items per zero-based level index. Levels 0 to 9 each get a new list: level
    /// 0 has four items and the others have one or two. Any other index yields null. A fresh list
    /// is built on every call, so a caller may modify it without affecting later calls.
    /// </summary>
    public static List<ItemName> ReadAwardList(int level)
    {
        switch (level)
        {
            case 0:
                List<ItemName> namesListZero = new List<ItemName>();
                namesListZero.Add(ItemName.AlphaLaserGun);
                namesListZero.Add(ItemName.FreezeLaser);
                namesListZero.Add(ItemName.VirusShooter);
                namesListZero.Add(ItemName.ScarecrowI);
                return namesListZero;
            case 1:
                List<ItemName> namesListOne = new List<ItemName>();
                namesListOne.Add(ItemName.HeavyLaser);
                namesListOne.Add(ItemName.CorpseFlower);
                return namesListOne;
            case 2:
                List<ItemName> namesListTwo = new List<ItemName>();
                namesListTwo.Add(ItemName.SuperLaserGun);
                namesListTwo.Add(ItemName.Caltrops);
                return namesListTwo;
            case 3:
                List<ItemName> namesListThree = new List<ItemName>();
                namesListThree.Add(ItemName.Highshot);
                return namesListThree;
            case 4:
                List<ItemName> namesFourList = new List<ItemName>();
                namesFourList.Add(ItemName.ShockNovaMachine);
                namesFourList.Add(ItemName.Teddy);
                return namesFourList;
            case 5:
                List<ItemName> namesListFive = new List<ItemName>();
                namesListFive.Add(ItemName.Perfume);
                return namesListFive;
            case 6:
                List<ItemName> namesListSix = new List<ItemName>();
                namesListSix.Add(ItemName.FrostCreater);
                return namesListSix;
            case 7:
                List<ItemName> namesListSenven = new List<ItemName>();
                namesListSenven.Add(ItemName.Jack);
                return namesListSenven;
            case 8:
                List<ItemName> namesListEight= new List<ItemName>();
                namesListEight.Add(ItemName.Portal);
                return namesListEight;
            case 9:
                List<ItemName> namesListNine= new List<ItemName>();
                namesListNine.Add(ItemName.FireHot);
                return namesListNine;
        }
        return null;

    }
    #endregion

    #region EnemyData

    /// <summary>
    /// Cache for ReadEnemyDataJson, keyed by each entry's "Name" (capitalized, unlike the build and
    /// shop data).
    /// </summary>
    static Dictionary<string, Dictionary<EnemyDataType, string>> EnemyData;
    /// <summary>
    /// Loads JsonData/EnemyData; the grade fields are optional while the name must exist. Display
    /// texts are localized with keys of the form Enemy_{name}_{field}, where the field part is the
    /// EnemyDataType member name produced by ToString.
    /// </summary>
    public static Dictionary<string, Dictionary<EnemyDataType, string>> ReadEnemyDataJson(bool re = false)
    {
        if (EnemyData == null || re)
        {
            EnemyData = new Dictionary<string, Dictionary<EnemyDataType, string>>();
            string path = "JsonData/EnemyData";
            TextAsset ta = Resources.Load<TextAsset>(path);
            if (ta)
            {
                jsonData = JsonMapper.ToObject(ta.text);
            }
            else
                return null;

            if (jsonData != null && jsonData.IsArray)
            {
                for (int i = 0; i < jsonData.Count; i++)
                {
                    var di = new Dictionary<EnemyDataType, string>();
                    // Uses ToString rather than a string cast, so a numeric Name is still accepted
                    // as its text.
                    var ki = jsonData[i]["Name"].ToString();

                    if (jsonData[i].Keys.Contains("DamageGrade"))
                    {
                        di.Add(EnemyDataType.DamageGrade, jsonData[i]["DamageGrade"].ToString());
                    }
                    if (jsonData[i].Keys.Contains("SpeedGrade"))
                    {
                        di.Add(EnemyDataType.SpeedGrade, jsonData[i]["SpeedGrade"].ToString());
                    }
                    if (jsonData[i].Keys.Contains("HealthGrade"))
                    {
                        di.Add(EnemyDataType.HealthGrade, jsonData[i]["HealthGrade"].ToString());
                    }

                    // Tag is always added without a HaveText check, so every enemy has a Tag entry
                    // whatever GetText returns for a missing key.
                    di.Add(EnemyDataType.Tag, LTLocalization.GetText(string.Format("Enemy_{0}_{1}", ki, EnemyDataType.Tag.ToString()), false));

                    // Skill names and details 0 to 2 are optional. For example, the name "Boss"
                    // looks up "Enemy_Boss_SkillName0", and that slot is left out of the
                    // dictionary when no translation exists.
                    var lanKey = string.Format(string.Format("Enemy_{0}_{1}", ki,
                        EnemyDataType.SkillName0.ToString()));
                    if (LTLocalization.HaveText(lanKey))
                    {
                        di.Add(EnemyDataType.SkillName0, LTLocalization.GetText(lanKey, true));
                    }

                    lanKey = string.Format(string.Format("Enemy_{0}_{1}", ki,
                        EnemyDataType.SkillDetail0.ToString()));
                    if (LTLocalization.HaveText(lanKey))
                    {
                        di.Add(EnemyDataType.SkillDetail0, LTLocalization.GetText(lanKey, true));
                    }

                    lanKey = string.Format(string.Format("Enemy_{0}_{1}", ki,
                        EnemyDataType.SkillName1.ToString()));
                    if (LTLocalization.HaveText(lanKey))
                    {
                        di.Add(EnemyDataType.SkillName1, LTLocalization.GetText(lanKey, true));
                    }

                    lanKey = string.Format(string.Format("Enemy_{0}_{1}", ki,
                            EnemyDataType.SkillDetail1.ToString()));
                    if (LTLocalization.HaveText(lanKey))
                    {
                        di.Add(EnemyDataType.SkillDetail1, LTLocalization.GetText(lanKey, true));
                    }

                    lanKey = string.Format(string.Format("Enemy_{0}_{1}", ki,
                        EnemyDataType.SkillName2.ToString()));
                    if (LTLocalization.HaveText(lanKey))
                    {
                        di.Add(EnemyDataType.SkillName2, LTLocalization.GetText(lanKey, true));
                    }

                    lanKey = string.Format(string.Format("Enemy_{0}_{1}", ki,
                        EnemyDataType.SkillDetail2.ToString()));
                    if (LTLocalization.HaveText(lanKey))
                    {
                        di.Add(EnemyDataType.SkillDetail2, LTLocalization.GetText(lanKey, true));
                    }

                    EnemyData.Add(ki, di);
                }
            }

        }
        return EnemyData;
    }
    #endregion

    #region EnemyConfig
    /// <summary>
    /// Loads a serialized EnemyConfigHolder for a given level, round and mode; for example, 2, 1, 0
    /// gives "LevelConfigs/level2/level2_round1_mode0". Nothing is cached, so each call goes back
    /// to Resources.Load. A missing asset returns null instead of an empty list.
    /// </summary>
    public static List<EnemyConfig> ReadEnemyJson(int currLevelNumber, int currRoundNumber, int mode) 
    {
        string path = string.Format("LevelConfigs/level{0}/level{0}_round{1}_mode{2}",currLevelNumber,currRoundNumber,mode);
        EnemyConfigHolder holder = Resources.Load<EnemyConfigHolder>(path);
        if (holder == null)
        {
            return null;
        }
        return holder.ECData;

    }

    /// <summary>
    /// All special enemies live in one asset. The holder resolves instanceId itself, so what an
    /// unknown id returns depends on GetConfigWithId.
    /// </summary>
    public static EnemyConfig ReadSpecialEnemyJson(int instanceId)
    {
        string path = "LevelConfigs/SpecialEnemy";
        EnemyConfigHolder holder = Resources.Load<EnemyConfigHolder>(path);
        if (holder == null)
        {
            return null;
        }
        return holder.GetConfigWithId(instanceId);
    }

    /// <summary>
    /// JSON-based counterpart of ReadEnemyJson: it uses the same path but loads a TextAsset and
    /// builds a new EnemyConfig per array entry. LitJson's explicit casts check the stored type, so
    /// id and path must be integers and health, time, scale and escape must be stored as doubles.
    /// An integer literal such as 10 makes the double cast throw InvalidCastException. A parsed
    /// document that is not an array gives an empty list rather than null.
    /// </summary>
    public static List<EnemyConfig> OriReadEnemyJson(int currLevelNumber, int currRoundNumber, int mode)
    {
        string path = "LevelConfigs/level" + currLevelNumber + "/level" + currLevelNumber + "_round" + currRoundNumber + "_mode" + mode;    //level2/level2_round1_mode0
        TextAsset ta = Resources.Load<TextAsset>(path);
        if (ta)
        {
            jsonData = JsonMapper.ToObject(ta.text);
        }
        else
            return null;

        List<EnemyConfig> list = new List<EnemyConfig>();
        if (jsonData != null && jsonData.IsArray)
        {
            for (int i = 0; i < jsonData.Count; i++)
            {
                var config = new EnemyConfig();
                config.Id = (int)jsonData[i]["id"];
                config.Health = (double)jsonData[i]["health"];
                config.Time = (double)jsonData[i]["time"];
                config.Path = (int)jsonData[i]["path"];
                config.Scale = (double)jsonData[i]["scale"];
                config.Escape = (double)jsonData[i]["escape"];
                list.Add(config);

            }
        }
        return list;

    }
    #endregion

    /// <summary>
    /// Achievement Tips
    /// </summary>
    #region Achievement Content
    static Dictionary<AchievementName, AchievementData> AchievementTipsContent;

    /// <summary>
    /// Builds the achievement table from JsonData/AchievementContent. Each "Name" must spell an
    /// AchievementName member exactly, or Enum.Parse throws. Title and content come from
    /// Achi_{name}_Title and Achi_{name}_Content with no presence check. The new dictionary is
    /// created only after the asset loads, so a missing asset returns null but keeps any earlier
    /// cache.
    /// </summary>
    public static Dictionary<AchievementName, AchievementData> ReadAchievementContentJson(bool re = false)
    {
        if (AchievementTipsContent == null || re)
        {
            string path = "JsonData/AchievementContent";
            TextAsset ta = Resources.Load<TextAsset>(path);
            if (ta)
            {
                jsonData = JsonMapper.ToObject(ta.text);
            }
            else
                return null;

            AchievementTipsContent = new Dictionary<AchievementName, AchievementData>();
            if (jsonData != null && jsonData.IsArray)
            {
                for (int i = 0; i < jsonData.Count; i++)
                {
                    AchievementData achiData = new AchievementData();
                    achiData.name = (AchievementName) Enum.Parse(typeof (AchievementName), jsonData[i]["Name"].ToString());
                    achiData.titile = LTLocalization.GetText(string.Format("Achi_{0}_Title", achiData.name), false);
                    achiData.content = LTLocalization.GetText(string.Format("Achi_{0}_Content", achiData.name), false);
                    // Value and Award must be JSON integers for the explicit int casts to succeed.
                    achiData.value = (int) jsonData[i]["Value"];
                    achiData.award = (int) jsonData[i]["Award"];

                    AchievementTipsContent.Add(achiData.name, achiData);
                }
            }

        }

        return AchievementTipsContent;
    }
    #endregion

    #region Hero Data
    static HeroDataHolder heroDataHolder;
    /// <summary>
    /// Lazy single load of AssetData/HeroAttributeData. Because Unity's null check is used, a
    /// failed load is tried again on the next call.
    /// </summary>
    public static HeroDataHolder ReadHeroDataHolder()
    {
        if (heroDataHolder == null)
        {
            heroDataHolder = Resources.Load<HeroDataHolder>("AssetData/HeroAttributeData");
        }
        return heroDataHolder;
    }
    #endregion

    #region LevelSceneData
    static Dictionary<int, SceneDataHolder> sceneDataDict;

    /// <summary>
    /// Caches one SceneDataHolder per level index; for example, levelIndex 3 loads
    /// "LevelConfigs/level3/level3_Data" once. The result of Resources.Load is stored even when it
    /// is null, so a level with no _Data asset keeps returning null without reloading.
    /// </summary>
    public static SceneDataHolder ReadSceneDataHolder(int levelIndex)
    {
        
        if (sceneDataDict == null)
        {
            sceneDataDict = new Dictionary<int, SceneDataHolder>();
        }
        if (!sceneDataDict.ContainsKey(levelIndex))
        {
            SceneDataHolder holder =
                Resources.Load<SceneDataHolder>(string.Format("LevelConfigs/level{0}/level{0}_Data", levelIndex));
            sceneDataDict.Add(levelIndex,holder);
        }
        return sceneDataDict[levelIndex];
    }
    #endregion

    #region Star Data
    static StageStarDataHolder stageStarDataHodler = null;
    /// <summary>
    /// Same lazy single load as the hero data, here for AssetData/StageStarData.
    /// </summary>
    public static StageStarDataHolder ReadStageStarDataHolder()
    {
        if (stageStarDataHodler == null)
        {
            stageStarDataHodler = Resources.Load<StageStarDataHolder>("AssetData/StageStarData");
        }
        return stageStarDataHodler;
    }
    #endregion

    #region Build Lv Data
    /// <summary>
    /// Shared by all three ReadBuildLvData overloads, so the asset is loaded at most once,
    /// whichever overload is called first.
    /// </summary>
    static BuildLvDataHolder buildLvDataHolder;
    /// <summary>
    /// Lookup by name string; how an unknown target is handled is up to BuildLvDataHolder.GetData.
    /// </summary>
    public static BuildLvConfig ReadBuildLvData(string target)
    {
        if (buildLvDataHolder == null)
        {
            buildLvDataHolder = Resources.Load<BuildLvDataHolder>("AssetData/BuildLvData");

        }
        return buildLvDataHolder.GetData(target);
    }

    public static BuildLvConfig ReadBuildLvData(ItemName target)
    {
        if (buildLvDataHolder == null)
        {
            buildLvDataHolder = Resources.Load<BuildLvDataHolder>("AssetData/BuildLvData");
        }
        return buildLvDataHolder.GetData(target);
    }

    public static BuildLvDataHolder ReadBuildLvData()
    {
        if (buildLvDataHolder == null)
        {
            buildLvDataHolder = Resources.Load<BuildLvDataHolder>("AssetData/BuildLvData");
        }
        return buildLvDataHolder;
    }
    #endregion

    #region Skill Data
    /// <summary>
    /// Shared by both skill readers, so the asset is loaded once.
    /// </summary>
    static SkillDataHolder skillDataHolder;
    /// <summary>
    /// Picks one skill's per-level config by using heroLv directly as an index, so heroLv is
    /// zero-based and an index past the end of the collection throws.
    /// </summary>
    public static SkillDataConfig ReadSkillLvData(ItemName target, int heroLv)
    {
        if (skillDataHolder == null)
        {
            skillDataHolder = Resources.Load<SkillDataHolder>("AssetData/SkillData");
        }
        var list = skillDataHolder.GetSkillList(target);
        return list[heroLv];
    }

    /// <summary>
    /// Returns each skill's config for one hero level, as built by SkillDataHolder.GetSkillDict.
    /// </summary>
    public static Dictionary<ItemName, SkillDataConfig> ReadSkillDataWithLv(int heroLv)
    {
        if (skillDataHolder == null)
        {
            skillDataHolder = Resources.Load<SkillDataHolder>("AssetData/SkillData");
        }
        return skillDataHolder.GetSkillDict(heroLv);
    }
    #endregion

    #region Skill Descr
    public static SkillDescrConfig ReadSkillDescr(ItemName target)
    {
        if (skillDescrHolder == null)
        {
            skillDescrHolder = Resources.Load<SkillDescrHolder>("AssetData/SkillDescr");
        }
        return skillDescrHolder.GetSkillList(target);
    }
    /// <summary>
    /// Declared between the methods but shared by all three skill-description readers; whichever of
    /// them runs first loads it.
    /// </summary>
    static SkillDescrHolder skillDescrHolder;
    public static List<SkillDescrConfig> ReadSkillDescr()
    {
        if (skillDescrHolder == null)
        {
            skillDescrHolder = Resources.Load<SkillDescrHolder>("AssetData/SkillDescr");
        }
        return skillDescrHolder.SkillDescrList;
    }

    public static SkillDescrHolder ReadSkillDescrHolder()
    {
        if (skillDescrHolder == null)
        {
            skillDescrHolder = Resources.Load<SkillDescrHolder>("AssetData/SkillDescr");
        }
        return skillDescrHolder;
    }

    #endregion

    #region Endless Date
    /// <summary>
    /// Endless mode reuses level number 99 in its resource paths.
    /// </summary>
    static EndlessLvDataHolder endlessDataHolder;
    public static EndlessLvDataHolder ReadEndlessLv()
    {
        if (endlessDataHolder == null)
        {
            endlessDataHolder = Resources.Load<EndlessLvDataHolder>("LevelConfigs/level99/EndlessLvData");
        }
        return endlessDataHolder;
    }

    /// <summary>
    /// Two-argument overload for endless mode. The level is fixed at 99 and a different holder
    /// type, EnemyEndlessHolder, is loaded; for example, round 4 mode 1 reads
    /// "LevelConfigs/level99/level99_round4_mode1".
    /// </summary>
    public static List<EnemyConfig> ReadEnemyJson(int currRoundNumber, int mode)  //special
    {
        string path = string.Format("LevelConfigs/level{0}/level{0}_round{1}_mode{2}", 99, currRoundNumber, mode);
        EnemyEndlessHolder holder = Resources.Load<EnemyEndlessHolder>(path);
        if (holder == null)
        {
            return null;
        }
        return holder.ECData;
    }
    #endregion

    /// <summary>
    /// Scratch slot written by every JSON reader before it walks its array. It keeps whichever
    /// document was parsed last and is not read between calls.
    /// </summary>
    static JsonData jsonData = null;
}
