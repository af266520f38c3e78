/*
 * Keeps the game's save data in static dictionaries that mirror five XML files in the persistent
 * Data folder: SaveData, MonitorData, MonitorData2, LevelData and SettingData. Each file is copied
 * once from streaming assets when it is missing, and a Load method then parses it into the
 * dictionaries; public getters call StartLoad when their dictionary is still null. SaveData,
 * LevelData and the settings change only in memory until WriteXmlFile, WriteLevelXmlFile or
 * WriteSettingXML runs. The MonitorData and MonitorData2 setters edit and save their file on every
 * call. On Android and the Windows editor, several values are stored as MD5BC strings keyed with
 * the Gat tag from MonitorData2, so that file is loaded first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using System.Xml.Linq;

public static class XmlOperation
{
    /// <summary>
    /// Writable location of every save file: the platform's persistent data path followed by
    /// "Data/". File names are appended directly to this string, so the trailing separator must
    /// stay.
    /// </summary>
    public static string dataOutXmlPath = Application.persistentDataPath + Path.AltDirectorySeparatorChar + "Data"
                                          + Path.AltDirectorySeparatorChar;

    /// <summary>
    /// Read-only defaults shipped with the build. On Android this folder sits inside the package,
    /// where File cannot read it, so every copy method reads it through WWW on that platform.
    /// </summary>
    public static string streamXmlPath = Application.streamingAssetsPath + Path.AltDirectorySeparatorChar;
    /// <summary>
    /// Seconds of real time that the Android copy loops wait for WWW before giving up without
    /// writing anything; the value is 3.
    /// </summary>
    static float inveral = 3.0f;
    /// <summary>
    /// StartLoad and FirstLoadSettingData read this flag to choose between the first-time path
    /// (copy defaults, then parse) and re-parsing the existing copies.
    /// </summary>
    public static bool isLoaded = false;

    #region 存档0
    /// <summary>
    /// In-memory mirror of the SelectionBuild lab element. It maps a slot to the name of the
    /// equipped item, and the text "Null" marks an empty slot. GetLabData fills it and SaveLabData
    /// writes it back.
    /// </summary>
    private static Dictionary<ItemName, string> seletionItemList;
    /// <summary>
    /// Skill slots from the SelectionSkill lab element, using the same "Null" convention for an
    /// empty slot as the build slots.
    /// </summary>
    private static Dictionary<ItemName, string> seletionSkillList;
    /// <summary>
    /// Integer values for every lab category except the two selection categories, for example
    /// TrapItem, TowerItem and RoleSkill. Each category maps an item to the number parsed from its
    /// attribute.
    /// </summary>
    private static Dictionary<LabType, Dictionary<ItemName, int>> labInfoList;
    /// <summary>
    /// Level, EXP, MaxScore, MaxWave and Gold from the HeroInfomation element. Gold may be loaded
    /// as 0 by the Dlog comparison in GetHeroInfomationData.
    /// </summary>
    private static Dictionary<HeroInfomationType, int> HeroInfomationDict;
    /// <summary>
    /// Counts per shop item, parsed from the attributes of the Shop element in SaveData.xml.
    /// </summary>
    private static Dictionary<ShopItemType, int> ShopItemCountDict;
    #endregion

    #region 存档1
    /// <summary>
    /// Achievement values from section 0 of MonitorData.xml, keyed by AchievementName.
    /// </summary>
    private static Dictionary<AchievementName, int> achievementValueDict;
    private static Dictionary<EasterEggName, int> easterEggDateDict;
    /// <summary>
    /// Enemy names from section 2 mapped to raw text. SaveEnemyMeetDataXML writes "1" and the
    /// restore writes "0".
    /// </summary>
    private static Dictionary<string, string> enemyMeetDataDict;
    /// <summary>
    /// Scene to the names of its red-tip child elements. A scene with no tips has no key at all.
    /// </summary>
    private static Dictionary<SceneName, List<string>> redTipsDataDict;
    #endregion

    #region 存档2
    /// <summary>
    /// Per-level statistics from MonitorData2 section 0, indexed by level node position. Each
    /// dictionary holds gameCount, failedCount and roundNfailedCount keys. Unused slots up to index
    /// 11 are null.
    /// </summary>
    private static List<Dictionary<string, int>> levelCollectDict;
    private static Dictionary<string, int> ItemCollectDict;
    private static Dictionary<ShopItemType, string> ShopItemCoolDownDict;
    /// <summary>
    /// Promotion values are kept as strings because some entries hold MD5BC hashes instead of
    /// numbers. Read them through GetPromotionData or GetSignIn rather than parsing them directly.
    /// </summary>
    private static Dictionary<PromotionData, string> promotionDataDict;
    /// <summary>
    /// Product code mapped to the running total of prices passed to SaveChangePurchaseData.
    /// </summary>
    private static Dictionary<string, float> purchaseDataDict;
    /// <summary>
    /// Keys "Lv1", "Lv2" and so on, mapped either to "True"/"False" or to an MD5BC string,
    /// depending on the platform when the value was saved.
    /// </summary>
    private static Dictionary<string, string> stagePayDict;
    private static int firstEnterGame = 0;
    private static int rententionSendValue = 0;
    private static int loginForCount = 0;
    private static int videoWatchCount = 0;
    private static int videoSendValue = 0;
    /// <summary>
    /// Dates from MonitorData2 section 3, set by LoadDate and refreshed by SavePromotionVideoDate
    /// and SaveLoginDate.
    /// </summary>
    private static DateTime dayVideoDate;
    private static DateTime firstRun;
    private static DateTime lastLoginDate;
    #endregion

    #region 存档3
    /// <summary>
    /// Mirrors of the LevelData.xml sections, keyed by attribute names such as "Level1". Values are
    /// text: plain numbers or booleans, or MD5BC strings for unlock and grade on Android and the
    /// Windows editor.
    /// </summary>
    private static Dictionary<string, string> UnlockLevelList;
    private static Dictionary<string, string> LevelGradeList;
    private static Dictionary<string, string> FirstEnterLevelList;
    private static Dictionary<string, string> FirstFinishLevelList;
    private static Dictionary<string, string> FirstClickLevelList;
    #endregion

    #region 存档4
    /// <summary>
    /// Settings parsed by LoadSettingDataXML. The setters change only these fields, and
    /// WriteSettingXML persists them.
    /// </summary>
    private static bool unMusic = false;
    private static bool unVoise = false;
    private static bool unShake = false;
    private static bool unAdvert = false;
    private static ControlType cType = ControlType.Default;
    private static CameraType cameraType = CameraType.Default;

    #endregion

    /// <summary>
    /// Loads the four data files in a fixed order. MonitorData2 comes before SaveData because
    /// GetHeroInfomationData reads the Gat value from promotionDataDict to check the gold value.
    /// Each Load method replaces its dictionaries with new ones parsed from disk. Any SaveData or
    /// LevelData change not yet written by WriteXmlFile or WriteLevelXmlFile is therefore lost on
    /// reload.
    /// </summary>
    public static void StartLoad()
    {
        if (!isLoaded)
        {
            // First-time path. Each Read method copies its default file only when the persistent
            // copy is missing, and the matching Load method then parses it. The copies write into
            // the Data folder, which FirstLoadSettingData creates.
            ReadConfigTxt();
            ReadMonitor2Txt();
            LoadMonitor2XML();
            LoadXML();
            ReadLevelDataTxt();
            LoadLevelDataXML();
            ReadAchievementDataTxt();
            LoadAchievementDataXML();
        }
        else
        {
            // Re-parse path. Nothing is copied, so the persistent files must already exist or
            // XmlDocument.Load throws.
            LoadMonitor2XML();
            LoadXML();
            LoadLevelDataXML();
            LoadAchievementDataXML();
        }
    }

    /// <summary>
    /// On the first-time path this also creates the Data folder. It therefore has to run before
    /// StartLoad on a fresh install, since every copy step writes into that folder.
    /// </summary>
    public static void FirstLoadSettingData()
    {
        if (!isLoaded)
        {
            CheckDataFolder();
            ReadSettingDataTxt();
            LoadSettingDataXML();
        }
        else
        {
            LoadSettingDataXML();
        }
    }

    /// <summary>
    /// Copies a named file from streaming assets into the Data folder only if no copy exists yet.
    /// An existing copy is never replaced, so saved progress survives changes to the shipped
    /// defaults.
    /// </summary>
    private static void ReadXmlFileWithName(string name)
    {
        string dataOut = dataOutXmlPath + name;
        string xml = streamXmlPath + name;
        if (!File.Exists(dataOut))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // The WWW request is polled in a busy loop on the calling thread for up to inveral
                // seconds. On a timeout or a WWW error the method returns without writing, so the
                // persistent file stays absent.
                WWW www = new WWW(xml);
                float time = 0;
                time = Time.realtimeSinceStartup;
                while (!www.isDone)
                {
                    if (Time.realtimeSinceStartup - time > inveral)
                    {
                        Debuger.LogWarning("下载本地数据失败");
                        return;
                    }
                }
                if (www.error != null)
                {
                    Debuger.Log("www.error=" + www.error);
                    return;
                }
                File.WriteAllBytes(dataOut, www.bytes);
                Debuger.Log("读取本地文本完成");
            }
            else
            {
                // On other platforms streaming assets is an ordinary folder. The overwrite flag
                // has no effect here because this branch runs only when the target is missing.
                File.Copy(xml, dataOut, true);
            }
        }
    }

    //资源文件迁移
    private static IEnumerator ReadXmlFileWithNameOnYield(string name)
    {
        // Coroutine form of the same copy. It yields on the WWW request instead of polling, so a
        // MonoBehaviour must start it with StartCoroutine. It writes only when the request
        // finished with no error text.
        string dataOut = dataOutXmlPath + name;
        string xml = streamXmlPath + name;
        if (!File.Exists(dataOut))
        {
            WWW www = new WWW(xml);
            yield return www;
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(dataOut, www.bytes);
                Debuger.Log("读取本地文本完成");
            }
            else
            {
                Debug.Log(string.Format("Done:{0} ,Errer:{1} ", www.isDone, www.error));
            }
        }
    }

    #region 初始化相关

    private static void CheckDataFolder()
    {
        // Creates the persistent Data folder that every path in this class points into. The Data2
        // check below only writes a console line and changes nothing.
        string path = Application.persistentDataPath + Path.AltDirectorySeparatorChar + "Data";
        if (!Directory.Exists(path))
        {
            //不存在Data文件夹就创建之
            Directory.CreateDirectory(path);
            Console.WriteLine(path + " Data文件夹 创建成功!");
        }

        //是否已经存在Data2文件夹了
        string path2 = Application.persistentDataPath + Path.AltDirectorySeparatorChar + "Data2";
        if (Directory.Exists(path2))
        {
            Console.WriteLine("Data2文件夹存在！");
        }
    }

    public static void DeleteAll()
    {
        // Deletes the persistent SaveData, LevelData and MonitorData copies and keeps MonitorData2
        // and SettingData. The in-memory dictionaries keep their values until a first-time load
        // copies fresh defaults and parses them again.
        var tar = dataOutXmlPath + "SaveData.xml";
        Debug.Log(File.Exists(tar));
        if (File.Exists(tar))
            File.Delete(tar);
        tar = dataOutXmlPath + "LevelData.xml";
        if (File.Exists(tar))
            File.Delete(tar);
        tar = dataOutXmlPath + "MonitorData.xml";
        if (File.Exists(tar))
            File.Delete(tar);
    }

    #endregion

    #region 存档0，存放主要数据
    private static void ReadConfigTxt()
    {
        // Same copy-if-missing step as ReadXmlFileWithName, fixed to SaveData.xml. The Android
        // branch likewise gives up without writing after inveral seconds.
        string dataOut = dataOutXmlPath + "SaveData.xml";
        string xml = streamXmlPath + "SaveData.xml";
        if (!File.Exists(dataOut))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(xml);
                float time = 0;
                time = Time.realtimeSinceStartup;
                while (!www.isDone)
                {
                    if (Time.realtimeSinceStartup - time > inveral)
                    {
                        Debuger.LogWarning("下载本地数据失败");
                        return;
                    }
                }
                if (www.error != null)
                {
                    Debuger.Log("www.error=" + www.error);
                    return;
                }
                File.WriteAllBytes(dataOut, www.bytes);
                Debuger.Log("读取本地文本完成");
            }
            else
            {
                File.Copy(xml, dataOut, true);
            }
        }
    }
    
    private static void LoadXML()
    {
        // Rebuilds every SaveData dictionary. The file must hold Root, then one wrapper element,
        // then sections whose names parse as SaveDataType. Enum.Parse throws on any other name,
        // and a name that parses but has no case below is skipped.
        string path = dataOutXmlPath + "SaveData.xml";
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(path);

        XmlNodeList nodeList = xmlDoc.SelectSingleNode("Root").ChildNodes;
        // New dictionaries are created before parsing because the Get helpers use Add, which would
        // throw on a key left over from an earlier load.
        seletionItemList = new Dictionary<ItemName, string>();
        seletionSkillList = new Dictionary<ItemName, string>();
        labInfoList = new Dictionary<LabType, Dictionary<ItemName, int>>();
        HeroInfomationDict = new Dictionary<HeroInfomationType, int>();
        ShopItemCountDict = new Dictionary<ShopItemType, int>();
        XmlNodeList childNoteList = null;
        // Only the first child of Root is read; it is the wrapper that holds the sections.
        XmlNodeList noteList = nodeList[0].ChildNodes;
        for (int i = 0; i < noteList.Count; i++)
        {
            SaveDataType type = (SaveDataType)Enum.Parse(typeof(SaveDataType), noteList[i].Name);
            switch (type)
            {
                case SaveDataType.SamLab:
                    //实验室
                    childNoteList = noteList[i].ChildNodes;
                    GetLabData(childNoteList);
                    break;
                case SaveDataType.HeroInfomation:
                    //英雄信息
                    GetHeroInfomationData(noteList[i]);
                    break;
                case SaveDataType.Shop:
                    //商品购买信息
                    GetShopItemData(noteList[i]);
                    break;
            }
        }
    }

    public static void WriteXmlFile()
    {
        // Persists the in-memory SaveData by loading the current file and overwriting the
        // attributes it already has. No attribute is added, so a key that exists only in memory is
        // not saved. Nothing happens when the file is missing.
        string path = dataOutXmlPath + "SaveData.xml";
        if (File.Exists(path))
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlNodeList childNoteList = null;
            XmlElement parent_ele;
            for (int i = 0; i < noteList.Count; i++)
            {
                SaveDataType type = (SaveDataType)Enum.Parse(typeof(SaveDataType), noteList[i].Name);
                childNoteList = noteList[i].ChildNodes;
                // Every section must be an element, because SaveDiamondData reaches its attributes
                // through XmlElement.
                parent_ele = (XmlElement)noteList[i];
                switch (type)
                {
                    case SaveDataType.SamLab:
                        //实验室
                        SaveLabData(childNoteList);
                        break;
                    case SaveDataType.HeroInfomation:
                        //英雄信息
                        SaveDiamondData(parent_ele);
                        break;
                    case SaveDataType.Shop:
                        //商品购买信息
                        SaveShopItemData(noteList[i]);
                        break;
                }
            }
            xmlDoc.Save(path);
        }
    }

    private static void RestoreXml()
    {
        // Writes fixed values into SaveData.xml: the wrapper's Using attribute becomes "False",
        // the hero gets level 1, gold 100 and EXP 0, lab selections become "Null", and lab and
        // shop counts become "0". It then saves and calls LoadXML so the dictionaries match the
        // file.
        string path = dataOutXmlPath + "SaveData.xml";

        string lv = "1";
        string diamond = "100";
        string exp = "0";
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(path);

        XmlNodeList nodeList = xmlDoc.SelectSingleNode("Root").ChildNodes;
        XmlNodeList noteList = nodeList[0].ChildNodes;
        XmlElement ele;
        // The wrapper element must carry a Using attribute; GetNamedItem returns null when the
        // attribute is absent.
        nodeList[0].Attributes.GetNamedItem("Using").Value = "False";
        for (int i = 0; i < noteList.Count; i++)
        {
            SaveDataType type = (SaveDataType)Enum.Parse(typeof(SaveDataType), noteList[i].Name);
            switch (type)
            {
                case SaveDataType.SamLab:
                    //实验室
                    RestoreLabValue(noteList[i].ChildNodes);
                    break;
                case SaveDataType.HeroInfomation:
                    //英雄信息
                    ele = (XmlElement)noteList[i];
                    ele.Attributes.GetNamedItem("Level").Value = lv;
                    ele.Attributes.GetNamedItem("Gold").Value = diamond;
                    ele.Attributes.GetNamedItem("EXP").Value = exp;
                    break;
                case SaveDataType.Shop://商品
                    RestoreShopValue(noteList[i]);
                    break;
            }
        }
        xmlDoc.Save(path);
        LoadXML();
    }
    #endregion

    #region 实验室模块
    public static void SaveSeletionSkill(ItemName skillIndex, string skillName)
    {
        // Assigns a skill to a slot in memory only. The indexer adds a slot that is new, but
        // SaveLabData writes only slots that already exist as attributes in the file.
        if (seletionSkillList == null)
        {
            StartLoad();
        }
        seletionSkillList[skillIndex] = skillName;
    }


    public static Dictionary<ItemName, string> GetSeletionSkill()
    {
        // Returns the live dictionary rather than a copy, so a caller's edits change the state
        // that WriteXmlFile will save.
        if (seletionSkillList == null)
        {
            StartLoad();
        }
        return seletionSkillList;
    }

    public static Dictionary<LabType, Dictionary<ItemName, int>> LoadLabInfo()
    {
        // Lazy accessor: a null labInfoList means nothing has been parsed yet, so StartLoad runs
        // first and fills every dictionary.
        if (labInfoList == null)
        {
            StartLoad();
        }
        return labInfoList;
    }

    public static Dictionary<ItemName, string> LoadSeletionBuildInfo()
    {
        if (seletionItemList == null)
        {
            StartLoad();
        }
        return seletionItemList;
    }

    public static Dictionary<ItemName, string> LoadSeletionSkillInfo()
    {
        if (seletionSkillList == null)
        {
            StartLoad();
        }
        return seletionSkillList;
    }

    public static bool SaveLabSelectionInfo(Dictionary<ItemName, string> content)
    {
        // Copies every entry of content into the build selection map, overwriting existing slots,
        // and always returns true. The change reaches the file only through a later WriteXmlFile.
        if (labInfoList == null)
        {
            StartLoad();
        }
        foreach (var item in content.Keys)
        {
            seletionItemList[item] = content[item];
        }
        return true;
    }

    public static void SaveItemUnlockInfo(ItemName itemName, int value)
    {
        // Sets the value of an item found in TrapItem first, otherwise in TowerItem. An item in
        // neither category is ignored. Both categories must exist in labInfoList, or the lookup
        // throws KeyNotFoundException.
        if (labInfoList == null)
        {
            StartLoad();
        }
        Dictionary<ItemName, int> value2 = null;
        if (labInfoList[LabType.TrapItem].ContainsKey(itemName))
        {
            value2 = labInfoList[LabType.TrapItem];
            value2[itemName] = value;
        }
        else if (labInfoList[LabType.TowerItem].ContainsKey(itemName))
        {
            value2 = labInfoList[LabType.TowerItem];
            value2[itemName] = value;
        }

    }

    public static void SaveItemUnlockInfo(List<ItemName> itemName, int value)
    {
        // Applies the same value to every listed item, using the TrapItem-then-TowerItem rule of
        // the single-item overload.
        if (labInfoList == null)
        {
            StartLoad();
        }
        Dictionary<ItemName, int> value2 = null;
        for (int i = 0; i < itemName.Count; i++)
        {
            if (labInfoList[LabType.TrapItem].ContainsKey(itemName[i]))
            {
                value2 = labInfoList[LabType.TrapItem];
                value2[itemName[i]] = value;
            }
            else if (labInfoList[LabType.TowerItem].ContainsKey(itemName[i]))
            {
                value2 = labInfoList[LabType.TowerItem];
                value2[itemName[i]] = value;
            }
        }
    }

    public static void AutoEquiItem(List<ItemName> itemName)
    {
        // Puts newly obtained items into free build slots in two passes. The first pass removes
        // from the caller's list every item that is already equipped, so the list passed in is
        // modified. The second pass fills slots whose value is "Null", in key order, until the
        // list runs out.
        if (itemName == null || itemName.Count == 0)
        {
            return;
        }
        Dictionary<ItemName, string> selectionInfo = LoadSeletionBuildInfo();
        List<ItemName> item_names = new List<ItemName>(selectionInfo.Keys);
        int count = 0;
        for (int i = 0; i < item_names.Count; i++)
        {
            if (selectionInfo[item_names[i]].Equals("Null"))
            {
                continue;
            }
            // A non-empty slot value must parse as ItemName; Enum.Parse throws on any other text.
            ItemName equipped = (ItemName)Enum.Parse(typeof(ItemName), selectionInfo[item_names[i]]);
            if (itemName.Contains(equipped))
            {
                itemName.Remove(equipped);
            }
        }
        if (itemName.Count == 0)
        {
            return;
        }
        // Example: slots A=Tower1, B=Null, C=Null with input [Tower1, Tower2]. The first pass
        // leaves [Tower2], this pass sets B=Tower2, and C stays Null. When items outnumber empty
        // slots, the extra items stay unequipped.
        for (int i = 0; i < item_names.Count; i++)
        {
            if (selectionInfo[item_names[i]].Equals("Null"))
            {
                selectionInfo[item_names[i]] = itemName[count].ToString();
                count++;
                if (count >= itemName.Count)
                {
                    break;
                }
            }
        }
    }

    public static void AutoEquiSkill(List<ItemName> itemName)
    {
        // Same two-pass fill as AutoEquiItem, applied to the skill slots and the skill selection
        // map.
        if (itemName == null || itemName.Count == 0)
        {
            return;
        }
        Dictionary<ItemName, string> selectionInfo = LoadSeletionSkillInfo();
        List<ItemName> item_names = new List<ItemName>(selectionInfo.Keys);
        int count = 0;
        for (int i = 0; i < item_names.Count; i++)
        {
            if (selectionInfo[item_names[i]].Equals("Null"))
            {
                continue;
            }
            ItemName equipped = (ItemName)Enum.Parse(typeof(ItemName), selectionInfo[item_names[i]]);
            if (itemName.Contains(equipped))
            {
                itemName.Remove(equipped);
            }
        }
        if (itemName.Count == 0)
        {
            return;
        }
        for (int i = 0; i < item_names.Count; i++)
        {
            if (selectionInfo[item_names[i]].Equals("Null"))
            {
                selectionInfo[item_names[i]] = itemName[count].ToString();
                count++;
                if (count >= itemName.Count)
                {
                    break;
                }

            }
        }
    }

    public static void SaveSkillUnlock(ItemName skillIndex)
    {
        // Marks a role skill with 1, adding the key if it is missing. The RoleSkill category
        // itself must already exist in labInfoList.
        if (labInfoList == null)
        {
            StartLoad();
        }
        labInfoList[LabType.RoleSkill][skillIndex] = 1;
    }

    public static void SaveSkillUnlock(List<ItemName> skillIndexes)
    {
        if (labInfoList == null)
        {
            StartLoad();
        }
        for (int i = 0; i < skillIndexes.Count; i++)
        {
            labInfoList[LabType.RoleSkill][skillIndexes[i]] = 1;
        }
    }

    private static void GetLabData(XmlNodeList noteList, Dictionary<LabType, Dictionary<ItemName, int>> infoList = null
        , Dictionary<ItemName, string> seletionList = null)
    {
        // Parses the lab section. The optional dictionaries default to the static fields.
        // SelectionBuild attributes go to the build selection map, SelectionSkill attributes go to
        // seletionSkillList, and every other category becomes a new item-to-int dictionary. A
        // repeated category element throws on Add.
        if (infoList == null)
        {
            infoList = labInfoList;
        }
        if (seletionList == null)
        {
            seletionList = seletionItemList;
        }
        foreach (XmlElement node in noteList)
        {
            XmlAttributeCollection collection = node.Attributes;
            // Element names must parse as LabType and attribute names as ItemName; a malformed
            // file throws during the load.
            LabType type = (LabType)Enum.Parse(typeof(LabType), node.Name);
            if (type == LabType.SelectionBuild)
            {
                for (int j = 0; j < collection.Count; j++)
                {
                    ItemName pName = (ItemName)Enum.Parse(typeof(ItemName), collection[j].Name);
                    seletionList.Add(pName, collection[j].Value);
                }
            }
            else if (type == LabType.SelectionSkill)
            {
                for (int j = 0; j < collection.Count; j++)
                {
                    ItemName pName = (ItemName)Enum.Parse(typeof(ItemName), collection[j].Name);
                    seletionSkillList.Add(pName, collection[j].Value);
                }
            }
            else
            {
                Dictionary<ItemName, int> temp = new Dictionary<ItemName, int>();
                for (int j = 0; j < collection.Count; j++)
                {
                    ItemName pName = (ItemName)Enum.Parse(typeof(ItemName), collection[j].Name);
                    // Values of the count categories must be integer text; Int32.Parse throws on
                    // anything else, including "Null".
                    temp.Add(pName, Int32.Parse(collection[j].Value));
                }
                infoList.Add(type, temp);
            }


        }
    }


    private static void SaveLabData(XmlNodeList childNoteList)
    {
        // Writes memory back into the lab section attribute by attribute. Every attribute name in
        // the file needs a matching key in its dictionary, or the indexer throws
        // KeyNotFoundException.
        for (int i = 0; i < childNoteList.Count; i++)
        {
            XmlElement ele = (XmlElement)childNoteList[i];
            LabType type = (LabType)Enum.Parse(typeof(LabType), ele.Name);
            XmlAttributeCollection collection = ele.Attributes;
            if (type == LabType.SelectionBuild)
            {
                for (int j = 0; j < collection.Count; j++)
                {
                    ItemName pName = (ItemName)Enum.Parse(typeof(ItemName), collection[j].Name);

                    collection[j].Value = seletionItemList[pName];
                }
            }
            else if (type == LabType.SelectionSkill)
            {
                for (int j = 0; j < collection.Count; j++)
                {
                    ItemName pName = (ItemName)Enum.Parse(typeof(ItemName), collection[j].Name);

                    collection[j].Value = seletionSkillList[pName];
                }
            }
            else
            {
                for (int j = 0; j < collection.Count; j++)
                {
                    ItemName pName = (ItemName)Enum.Parse(typeof(ItemName), collection[j].Name);

                    collection[j].Value = labInfoList[type][pName].ToString();
                }
            }
        }
    }

    private static void RestoreLabValue(XmlNodeList childNoteList)
    {
        // Selections reset to "Null" and counts to "0", the same markers GetLabData and
        // AutoEquiItem treat as empty.
        for (int i = 0; i < childNoteList.Count; i++)
        {
            XmlElement ele = (XmlElement)childNoteList[i];
            LabType type = (LabType)Enum.Parse(typeof(LabType), ele.Name);
            XmlAttributeCollection collection = ele.Attributes;
            if (type == LabType.SelectionBuild || type == LabType.SelectionSkill)
            {
                for (int j = 0; j < collection.Count; j++)
                {
                    collection[j].Value = "Null";
                }
            }
            else
            {
                for (int j = 0; j < collection.Count; j++)
                {

                    collection[j].Value = "0";
                }
            }
        }
    }
    #endregion

    #region 玩家信息模块
    public static Dictionary<HeroInfomationType, int> LoadHeroInfoData()
    {
        // Returns the live hero dictionary, loading every file first when it has not been parsed.
        if (HeroInfomationDict == null)
        {
            StartLoad();
        }
        return HeroInfomationDict;
    }

    public static bool SaveChangeHeroInfomationValue(HeroInfomationType type, int getdValue)
    {
        // Applies a change rather than an absolute value. MaxWave is replaced only by a higher
        // wave, which is then reported to TrackEvent. Positive gold is added and also accumulated
        // into the TotalGold promotion value, which is saved to MonitorData2 at once. Negative
        // gold and every other type simply add getdValue. Always returns true.
        if (HeroInfomationDict == null)
        {
            StartLoad();
        }
        if (type == HeroInfomationType.MaxWave)
        {
            if (HeroInfomationDict[type] < getdValue)
            {
                HeroInfomationDict[type] = getdValue;
                TrackEvent.Instance.TrackProcess(UMTrackToken.Game_Process1, new string[] { getdValue.ToString() });
            }
        }
        else if (type == HeroInfomationType.Gold)
        {
            if (getdValue > 0)
            {
                HeroInfomationDict[type] += getdValue;
                // Example: Gold 50 plus 30 becomes 80, and TotalGold grows by 30 through
                // SavePromotionData with its default save=true.
                int total = XmlOperation.GetPromotionData(PromotionData.TotalGold);
                total += getdValue;
                XmlOperation.SavePromotionData(PromotionData.TotalGold, total);
            }
            else
            {
                HeroInfomationDict[type] += getdValue;
            }
        }
        else
        {
            HeroInfomationDict[type] += getdValue;
        }
        return true;
    }

    public static bool SaveHeroInfomationValue(HeroInfomationType type, int value)
    {
        // Sets an absolute value. A negative value is rejected with false before anything loads,
        // and MaxScore and MaxWave keep the larger of the old and new values.
        if (value < 0)
        {
            return false;
        }
        if (HeroInfomationDict == null)
        {
            StartLoad();
        }
        if (type == HeroInfomationType.MaxScore || type == HeroInfomationType.MaxWave)
        {
            if (HeroInfomationDict[type] < value)
            {
                HeroInfomationDict[type] = value;
            }
        }
        else
        {
            HeroInfomationDict[type] = value;
        }
        return true;
    }

    public static void SetHeroLevel(int targetLv)
    {
        if (HeroInfomationDict == null)
        {
            StartLoad();
        }
        // Forces the level and sets EXP to the requirement stored at index targetLv minus 1, so
        // targetLv must be at least 1 and inside AttributeData. Example: targetLv 3 sets EXP to
        // AttributeData[2].RequireExp.
        HeroDataHolder dataHolder = JsonOperation.ReadHeroDataHolder();
        HeroInfomationDict[HeroInfomationType.Level] = targetLv;
        HeroInfomationDict[HeroInfomationType.EXP] = dataHolder.AttributeData[targetLv - 1].RequireExp;
    }

    public static bool SetHeroLevel()
    {
        if (HeroInfomationDict == null)
        {
            StartLoad();
        }
        // Raises the level while EXP reaches the requirement at index Level and the level is below
        // HeroMaxLevel. EXP is not consumed. Example: level 2, EXP 300, with requirements of 250
        // at index 2 and 400 at index 3, ends at level 3 and returns true. Returns false when no
        // level was gained.
        bool needToSkill = false;
        HeroDataHolder dataHolder = JsonOperation.ReadHeroDataHolder();
        bool levelCondition = HeroInfomationDict[HeroInfomationType.Level] < MonitorData.Instance.HeroMaxLevel;
        if (!levelCondition)
        {
            return needToSkill;
        }
        // Level is re-read on each pass, so one call can gain several levels before the
        // requirement or HeroMaxLevel stops it.
        while (levelCondition && (HeroInfomationDict[HeroInfomationType.EXP] >= dataHolder.AttributeData[HeroInfomationDict[HeroInfomationType.Level]].RequireExp))
        {
            needToSkill = true;
            HeroInfomationDict[HeroInfomationType.Level]++;
            levelCondition = HeroInfomationDict[HeroInfomationType.Level] < MonitorData.Instance.HeroMaxLevel;
        }
        return needToSkill;
    }

    private static void SaveDiamondData(XmlElement parentXle)
    {
        // Copies the five hero values into the HeroInfomation element. Each attribute must already
        // exist, because GetNamedItem returns null for a missing one.
        parentXle.Attributes.GetNamedItem(HeroInfomationType.Gold.ToString()).Value = HeroInfomationDict[HeroInfomationType.Gold].ToString();
        parentXle.Attributes.GetNamedItem(HeroInfomationType.EXP.ToString()).Value = HeroInfomationDict[HeroInfomationType.EXP].ToString();
        parentXle.Attributes.GetNamedItem(HeroInfomationType.Level.ToString()).Value = HeroInfomationDict[HeroInfomationType.Level].ToString();
        parentXle.Attributes.GetNamedItem(HeroInfomationType.MaxScore.ToString()).Value = HeroInfomationDict[HeroInfomationType.MaxScore].ToString();
        parentXle.Attributes.GetNamedItem(HeroInfomationType.MaxWave.ToString()).Value = HeroInfomationDict[HeroInfomationType.MaxWave].ToString();


        // On Android and the Windows editor, a Dlog attribute is also written from MD5BC of the
        // gold, the Gat tag and "Gold". GetHeroInfomationData recomputes the same string on load,
        // so gold must be written together with its Dlog through this method.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {

            int levelToCode = GetPromotionData(PromotionData.Gat);
            string dlog=MD5BC(HeroInfomationDict[HeroInfomationType.Gold].ToString(),levelToCode.ToString(),HeroInfomationType.Gold.ToString());     
            parentXle.Attributes.GetNamedItem(HeroInfomationType.Dlog.ToString()).Value =dlog;
        }
    }

    private static void GetHeroInfomationData(XmlNode node)
    {
        XmlElement ele = (XmlElement)node;

        // Every hero attribute is parsed with int.Parse, which throws on missing or non-numeric
        // text.
        int level = int.Parse(ele.GetAttribute("Level"));
        int gold = int.Parse(ele.GetAttribute("Gold"));
        int exp = int.Parse(ele.GetAttribute("EXP"));
        int maxScore = int.Parse(ele.GetAttribute("MaxScore"));
        int maxWave = int.Parse(ele.GetAttribute("MaxWave"));

        HeroInfomationDict.Add(HeroInfomationType.Level, level);
        HeroInfomationDict.Add(HeroInfomationType.EXP, exp);
        HeroInfomationDict.Add(HeroInfomationType.MaxScore, maxScore);
        HeroInfomationDict.Add(HeroInfomationType.MaxWave, maxWave);

        // Gold is accepted only if the stored Dlog equals the string recomputed from the gold, the
        // Gat tag and "Gold"; otherwise gold loads as 0. This reads promotionDataDict, so
        // LoadMonitor2XML must run first. In the Windows editor MD5BC returns plain text, so gold
        // 150 expects a Dlog of "150Gold".
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
           
            string dlog=ele.GetAttribute(HeroInfomationType.Dlog.ToString());
            int levelToCode=GetPromotionData(PromotionData.Gat);
            var temp=MD5BC(gold.ToString(),levelToCode.ToString(),HeroInfomationType.Gold.ToString());
            if (dlog.ToString() == temp)
            {
                HeroInfomationDict.Add(HeroInfomationType.Gold, gold);
            }
            else
            {
                HeroInfomationDict.Add(HeroInfomationType.Gold, 0);
            }
           
        }
        else
        {
            HeroInfomationDict.Add(HeroInfomationType.Gold, gold);
        }
    }
    #endregion

    #region 商品购买模块
    public static Dictionary<ShopItemType, int> LoadShopItemCount()
    {
        // Returns the live shop count dictionary, loading every file first when it has not been
        // parsed.
        if (ShopItemCountDict == null)
        {
            StartLoad();
        }
        return ShopItemCountDict;
    }
    public static int LoadOneShopItemCount(ShopItemType type)
    {
        if (ShopItemCountDict == null)
        {
            StartLoad();
        }
        // Throws KeyNotFoundException for a type that had no attribute in the Shop element.
        int count = ShopItemCountDict[type];
        return count;
    }
    private static void GetShopItemData(XmlNode note, Dictionary<ShopItemType, int> Dict = null)
    {
        // Each Shop attribute name must parse as ShopItemType and its value as an integer. The
        // optional dictionary defaults to ShopItemCountDict, and a repeated name throws on Add.
        if (Dict == null)
        {
            Dict = ShopItemCountDict;
        }
        XmlAttributeCollection atts = note.Attributes;
        for (int j = 0; j < atts.Count; j++)
        {
            ShopItemType attributeName = (ShopItemType)Enum.Parse(typeof(ShopItemType), atts[j].Name);
            Dict.Add(attributeName, Int32.Parse(atts[j].Value));
        }
    }

    public static bool SaveShopItemValue(ShopItemType itemName, int value)
    {
        // Sets an absolute count in memory only; WriteXmlFile persists it.
        if (ShopItemCountDict == null)
        {
            StartLoad();
        }
        ShopItemCountDict[itemName] = value;
        return true;
    }

    public static bool SaveChangeShopItemValue(ShopItemType itemName, int value)
    {
        // Adds a delta and clamps the result at zero. Only positive deltas are also added to the
        // history in MonitorData2, which is saved at once. Example: count 2 with value -5 gives 0
        // and no history entry; count 2 with value 3 gives 5 and adds 3 to the history.
        if (ShopItemCountDict == null)
        {
            StartLoad();
        }
        ShopItemCountDict[itemName] += value;
        if (ShopItemCountDict[itemName] < 0)
        {
            ShopItemCountDict[itemName] = 0;
        }

        if (value > 0)
        {
            SaveShopItemHistoryData(itemName, value);
        }
        return true;
    }

    private static void SaveShopItemData(XmlNode childNoteList)
    {
        // Writes each Shop attribute from ShopItemCountDict; every attribute name needs a key in
        // the dictionary.
        XmlElement ele = (XmlElement)childNoteList;
        XmlAttributeCollection atts = ele.Attributes;
        for (int i = 0; i < atts.Count; i++)
        {
            ShopItemType attributeName = (ShopItemType)Enum.Parse(typeof(ShopItemType), atts[i].Name);
            atts[i].Value = ShopItemCountDict[attributeName].ToString();
        }
    }

    private static void RestoreShopValue(XmlNode note)
    {
        // Sets every shop attribute to "0" in the document; the caller saves it.
        XmlAttributeCollection atts = note.Attributes;
        for (int i = 0; i < atts.Count; i++)
        {
            atts[i].Value = "0";
        }
    }
    #endregion

    #region 存档1，存放额外关卡数据，包括成就和事件
    private static void ReadAchievementDataTxt()
    {
        //　Application.persistentDataPath
        string dataOut = dataOutXmlPath + "MonitorData.xml"; ;
        //　Application.streamingAssetsPath
        string inner = streamXmlPath + "MonitorData.xml";
        if (!File.Exists(dataOut))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(inner);
                float time = 0;
                time = Time.realtimeSinceStartup;
                while (!www.isDone)
                {
                    if (Time.realtimeSinceStartup - time > inveral)
                    {
                        Debuger.LogWarning("下载本地数据失败");
                        return;
                    }
                }
                if (www.error != null)
                {
                    Debuger.Log("www.error=" + www.error);
                    return;
                }
                File.WriteAllBytes(dataOut, www.bytes);
                Debuger.Log("读取本地文本完成");
            }
            else
            {
                File.Copy(inner, dataOut, true);
            }
        }
    }

    private static void LoadAchievementDataXML()
    {
        // Parses MonitorData.xml. Its wrapper holds four sections by position: achievements,
        // easter eggs, enemies met and red tips. Older files are then upgraded: when a marker key
        // of a newer group is missing, that group is added with "0" to both the document and the
        // dictionaries. The file is saved once at the end, and only if something was added.
        string path = dataOutXmlPath + "MonitorData.xml";
        achievementValueDict = new Dictionary<AchievementName, int>();
        easterEggDateDict = new Dictionary<EasterEggName, int>();
        enemyMeetDataDict = new Dictionary<string, string>();
        redTipsDataDict = new Dictionary<SceneName, List<string>>();

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(path);
        XmlNode nodeRoot = xmlDoc.SelectSingleNode("Root").FirstChild;
        XmlNodeList nodeList = nodeRoot.ChildNodes;
        GetAchievementValue(nodeList[0]);
        GetEasterEggValue(nodeList[1]);
        GetEnemyMeetDataValue(nodeList[2]);
        GetRedTipsValue(nodeList[3]);

        bool needToSave = false;

        // Each marker stands for its whole group. The helpers add with Dictionary.Add, which
        // throws if any key of the group already exists; SaveNewAchievementNameVersion3 is the
        // exception, because it checks each key first.
        if (!enemyMeetDataDict.ContainsKey("Boar"))
        {
            SaveNewEnemyNameVersion3(xmlDoc, (XmlElement)nodeList[2], path);
            needToSave = true;
        }

        if (!achievementValueDict.ContainsKey(AchievementName.StageMaster1))
        {
            SaveNewAchievementName(xmlDoc, (XmlElement)nodeList[0], path);
            needToSave = true;
        }

        if (!achievementValueDict.ContainsKey(AchievementName.CasualMaster1))
        {
            SaveNewAchievementNameVersion2(xmlDoc, (XmlElement)nodeList[0], path);
            needToSave = true;
        }

        if (!achievementValueDict.ContainsKey(AchievementName.SuperPerfume))
        {
            SaveNewAchievementNameVersion3(xmlDoc, (XmlElement)nodeList[0], path);
            needToSave = true;
        }

        if (!easterEggDateDict.ContainsKey(EasterEggName.FirstGreenBean))
        {
            SaveNewEasterName(xmlDoc, (XmlElement)nodeList[1], path);
            needToSave = true;
        }

        if (!easterEggDateDict.ContainsKey(EasterEggName.Stone2))
        {
            SaveNewEasterVersion3(xmlDoc, (XmlElement)nodeList[1], path);
            needToSave = true;
        }

        if (needToSave)
        {
            xmlDoc.Save(path);
        }
    }

    private static void SaveNewEnemyNameVersion3(XmlDocument doc, XmlElement ele, string dataOut)
    {
        // Adds Boar, Guitarist and Bomber with "0" to the enemy element and the dictionary.
        // SetAttributeNode replaces an attribute of the same name in the document.
        string name = "Boar";
        XmlAttribute att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        enemyMeetDataDict.Add(name, "0");

        name = "Guitarist";
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        enemyMeetDataDict.Add(name, "0");

        name = "Bomber";
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        enemyMeetDataDict.Add(name, "0");
    }

    private static void SaveNewAchievementName(XmlDocument doc, XmlElement ele, string dataOut)
    {
        // Adds StageMaster1 to StageMaster11 and ChallengeMaster1 to ChallengeMaster11 with value
        // 0, 22 attributes in all, to both the achievement element and the dictionary.
        string name = AchievementName.StageMaster1.ToString();
        XmlAttribute att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster1, 0);

        name = AchievementName.StageMaster2.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster2, 0);

        name = AchievementName.StageMaster3.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster3, 0);

        name = AchievementName.StageMaster4.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster4, 0);

        name = AchievementName.StageMaster5.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster5, 0);

        name = AchievementName.StageMaster6.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster6, 0);

        name = AchievementName.StageMaster7.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster7, 0);

        name = AchievementName.StageMaster8.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster8, 0);

        name = AchievementName.StageMaster9.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster9, 0);

        name = AchievementName.StageMaster10.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster10, 0);

        name = AchievementName.StageMaster11.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.StageMaster11, 0);



        name = AchievementName.ChallengeMaster1.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster1, 0);

        name = AchievementName.ChallengeMaster2.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster2, 0);

        name = AchievementName.ChallengeMaster3.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster3, 0);

        name = AchievementName.ChallengeMaster4.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster4, 0);

        name = AchievementName.ChallengeMaster5.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster5, 0);

        name = AchievementName.ChallengeMaster6.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster6, 0);

        name = AchievementName.ChallengeMaster7.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster7, 0);

        name = AchievementName.ChallengeMaster8.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster8, 0);

        name = AchievementName.ChallengeMaster9.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster9, 0);

        name = AchievementName.ChallengeMaster10.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster10, 0);

        name = AchievementName.ChallengeMaster11.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.ChallengeMaster11, 0);
    }

    private static void SaveNewAchievementNameVersion2(XmlDocument doc, XmlElement ele, string dataOut)
    {
        // Adds CasualMaster1 to CasualMaster11 with value 0 to the element and the dictionary.
        string name = AchievementName.CasualMaster1.ToString();
        XmlAttribute att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster1, 0);

        name = AchievementName.CasualMaster2.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster2, 0);

        name = AchievementName.CasualMaster3.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster3, 0);

        name = AchievementName.CasualMaster4.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster4, 0);

        name = AchievementName.CasualMaster5.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster5, 0);

        name = AchievementName.CasualMaster6.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster6, 0);

        name = AchievementName.CasualMaster7.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster7, 0);

        name = AchievementName.CasualMaster8.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster8, 0);

        name = AchievementName.CasualMaster9.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster9, 0);

        name = AchievementName.CasualMaster10.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster10, 0);

        name = AchievementName.CasualMaster11.ToString();
        att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        achievementValueDict.Add(AchievementName.CasualMaster11, 0);
    }

    private static void SaveNewAchievementNameVersion3(XmlDocument doc, XmlElement ele, string dataOut)
    {
        // Adds each of 15 later achievements only when its key is missing, so it also works on
        // files that already hold some of them.
        string name;
        XmlAttribute att;
        if (!achievementValueDict.ContainsKey(AchievementName.ThiefStage12))
        {
            name = AchievementName.ThiefStage12.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.ThiefStage12, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.SoEasy13))
        {
            name = AchievementName.SoEasy13.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.SoEasy13, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.ChestStage14))
        {
            name = AchievementName.ChestStage14.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.ChestStage14, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.CasualMaster12))
        {
            name = AchievementName.CasualMaster12.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.CasualMaster12, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.CasualMaster13))
        {
            name = AchievementName.CasualMaster13.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.CasualMaster13, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.CasualMaster14))
        {
            name = AchievementName.CasualMaster14.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.CasualMaster14, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.StageMaster12))
        {
            name = AchievementName.StageMaster12.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.StageMaster12, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.StageMaster13))
        {
            name = AchievementName.StageMaster13.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.StageMaster13, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.StageMaster14))
        {
            name = AchievementName.StageMaster14.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.StageMaster14, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.ChallengeMaster12))
        {
            name = AchievementName.ChallengeMaster12.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.ChallengeMaster12, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.ChallengeMaster13))
        {
            name = AchievementName.ChallengeMaster13.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.ChallengeMaster13, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.ChallengeMaster14))
        {
            name = AchievementName.ChallengeMaster14.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.ChallengeMaster14, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.SuperPerfume))
        {
            name = AchievementName.SuperPerfume.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.SuperPerfume, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.SuperBomber))
        {
            name = AchievementName.SuperBomber.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.SuperBomber, 0);
        }

        if (!achievementValueDict.ContainsKey(AchievementName.ScarecrowStage14))
        {
            name = AchievementName.ScarecrowStage14.ToString();
            att = doc.CreateAttribute(name);
            att.Value = "0";
            ele.SetAttributeNode(att);
            achievementValueDict.Add(AchievementName.ScarecrowStage14, 0);
        }
    }

    private static void SaveNewEasterName(XmlDocument doc, XmlElement ele, string dataOut)
    {
        // Adds the FirstGreenBean egg with 0 to the egg element and the dictionary.
        string name = EasterEggName.FirstGreenBean.ToString();
        XmlAttribute att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        easterEggDateDict.Add(EasterEggName.FirstGreenBean, 0);
    }

    private static void SaveNewEasterVersion3(XmlDocument doc, XmlElement ele, string dataOut)
    {
        // Adds the Stone2 egg with 0 to the egg element and the dictionary.
        string name = EasterEggName.Stone2.ToString();
        XmlAttribute att = doc.CreateAttribute(name);
        att.Value = "0";
        ele.SetAttributeNode(att);
        easterEggDateDict.Add(EasterEggName.Stone2, 0);
    }

    private static void GetRedTipsValue(XmlNode childNode)
    {
        // Builds the scene-to-tips map. Each child element name must parse as SceneName, and the
        // names of its own children become the list. A scene with no children is left out of the
        // dictionary, so callers must check ContainsKey.
        XmlNodeList childList = childNode.ChildNodes;
        for (int i = 0; i < childList.Count; i++)
        {
            if (childList[i].ChildNodes.Count == 0)
            {
                continue;
            }
            SceneName changeName = (SceneName)Enum.Parse(typeof(SceneName), childList[i].Name);
            List<string> valueList = new List<string>();
            for (int j = 0; j < childList[i].ChildNodes.Count; j++)
            {
                string itemName = childList[i].ChildNodes[j].Name;
                valueList.Add(itemName);
            }
            redTipsDataDict.Add(changeName, valueList);
        }
    }

    private static void GetAchievementValue(XmlNode childNode)
    {
        // Attribute names must parse as AchievementName and values as integers; a malformed
        // attribute throws during the load.
        XmlAttributeCollection atts = childNode.Attributes;
        for (int i = 0; i < atts.Count; i++)
        {
            AchievementName attributeName = (AchievementName)Enum.Parse(typeof(AchievementName), atts[i].Name);
            int num = Int32.Parse(atts[i].Value);
            achievementValueDict.Add(attributeName, num);
        }
    }

    private static void GetEasterEggValue(XmlNode childNode)
    {
        // Same parsing rule as the achievements, with names parsed as EasterEggName.
        XmlAttributeCollection atts = childNode.Attributes;
        for (int i = 0; i < atts.Count; i++)
        {
            EasterEggName attributeName = (EasterEggName)Enum.Parse(typeof(EasterEggName), atts[i].Name);
            int num = Int32.Parse(atts[i].Value);
            easterEggDateDict.Add(attributeName, num);
        }
    }

    private static void GetEnemyMeetDataValue(XmlNode childNode)
    {
        // Enemy names are kept as plain text with no enum parse, so any attribute name is
        // accepted.
        XmlAttributeCollection atts = childNode.Attributes;
        for (int i = 0; i < atts.Count; i++)
        {
            string attributeName = atts[i].Name;
            string num = atts[i].Value;
            enemyMeetDataDict.Add(attributeName, num);
        }
    }

    public static Dictionary<SceneName, List<string>> LoadRedTipsData()
    {
        // Lazy accessor returning the live red-tips dictionary.
        if (redTipsDataDict == null)
        {
            StartLoad();
        }
        return redTipsDataDict;
    }

    public static Dictionary<AchievementName, int> LoadAchievementData()
    {
        if (achievementValueDict == null)
        {
            StartLoad();
        }
        return achievementValueDict;
    }

    public static Dictionary<EasterEggName, int> LoadEasterEggData()
    {
        if (easterEggDateDict == null)
        {
            StartLoad();
        }
        return easterEggDateDict;
    }

    public static int LoadEasterEggData(EasterEggName easter)
    {
        // Returns one egg's value, first adding the egg with 0 to the file and the dictionary when
        // it is absent.
        if (easterEggDateDict == null)
        {
            StartLoad();
        }
        if (!easterEggDateDict.ContainsKey(easter))
        {
            AddEasterEggInXML(easter, 0);
        }
        return easterEggDateDict[easter];
    }

    private static void AddEasterEggInXML(EasterEggName easter, int v)
    {
        // Appends the egg as a new attribute of section 1 with value v and saves at once. The
        // dictionary entry is added only when the file exists.
        string path = dataOutXmlPath + "MonitorData.xml";
        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            string attribute = easter.ToString();
            XmlNode ele = noteList[1];
            XmlAttribute att = doc.CreateAttribute(attribute);
            ele.Attributes.Append(att);
            ele.Attributes[attribute].Value = v.ToString();
            doc.Save(path);
            easterEggDateDict.Add(easter, v);
        }
    }

    private static XmlDocument AddEasterEggInXMLForSave(EasterEggName easter, int v, XmlDocument xml, string path)
    {
        // Variant that loads into the caller's document and adds the attribute and the dictionary
        // entry without saving. It returns that document for the caller to save, or null when the
        // file is missing.
        if (File.Exists(path))
        {
            xml.Load(path);
            XmlNodeList nodeList = xml.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            string attribute = easter.ToString();
            XmlNode ele = noteList[1];
            XmlAttribute att = xml.CreateAttribute(attribute);
            ele.Attributes.Append(att);
            ele.Attributes[attribute].Value = v.ToString();
            easterEggDateDict.Add(easter, v);
            return xml;
        }
        return null;
    }

    public static Dictionary<string, string> LoadEnemyMeetData()
    {
        if (enemyMeetDataDict == null)
        {
            StartLoad();
        }
        return enemyMeetDataDict;
    }

    public static void AddRedTipsDataXML(SceneName scene, List<ItemName> list)
    {
        // Converts the item enums to their names and forwards them to the string-list overload.
        if (list == null || list.Count == 0)
        {
            return;
        }
        List<string> tempList = new List<string>();
        for (int i = 0; i < list.Count; i++)
        {
            tempList.Add(list[i].ToString());
        }
        AddRedTipsDataXML(scene, tempList);
    }

    public static void AddRedTipsDataXML(SceneName scene, List<string> values)
    {
        // Records tips for a scene in memory and as child elements of the scene node in
        // MonitorData.xml, creating the scene node when needed. A new scene stores the caller's
        // list object itself in the dictionary. Each value becomes an element name, so it must be
        // a valid XML name or CreateElement throws.
        if (values == null || values.Count == 0)
        {
            return;
        }
        string path = dataOutXmlPath + "MonitorData.xml";
        if (File.Exists(path))
        {
            if (!redTipsDataDict.ContainsKey(scene))
            {
                redTipsDataDict.Add(scene, values);
            }
            else
            {
                List<string> t_list = redTipsDataDict[scene];
                for (int i = 0; i < values.Count; i++)
                {
                    if (t_list.Contains(values[i]))
                    {
                        continue;
                    }
                    t_list.Add(values[i]);
                }
            }
            // Memory is updated before the file. The file is written only when it exists, which
            // the enclosing check ensures.
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[3];
            string attribute = scene.ToString();
            XmlNode sceneNode = ele.SelectSingleNode(attribute);
            if (sceneNode == null)
            {
                sceneNode = doc.CreateElement(attribute);
                ele.AppendChild(sceneNode);
            }
            for (int i = 0; i < values.Count; i++)
            {
                XmlNode node = doc.CreateElement(values[i]);
                sceneNode.AppendChild(node);
            }
            doc.Save(path);
        }
    }

    public static void AddRedTipsDataXML(SceneName scene, params string[] values)
    {
        // Same as the list overload, but the values are always copied into a list owned by the
        // dictionary, with duplicates of stored values skipped.
        if (values == null || values.Length == 0)
        {
            return;
        }
        string path = dataOutXmlPath + "MonitorData.xml";
        if (File.Exists(path))
        {
            if (!redTipsDataDict.ContainsKey(scene))
            {
                redTipsDataDict.Add(scene, new List<string>());
            }
            List<string> t_list = redTipsDataDict[scene];
            for (int i = 0; i < values.Length; i++)
            {
                if (t_list.Contains(values[i]))
                {
                    continue;
                }
                t_list.Add(values[i]);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[3];
            string attribute = scene.ToString();
            XmlNode sceneNode = ele.SelectSingleNode(attribute);
            if (sceneNode == null)
            {
                sceneNode = doc.CreateElement(attribute);
                ele.AppendChild(sceneNode);
            }
            for (int i = 0; i < values.Length; i++)
            {
                XmlNode node = doc.CreateElement(values[i]);
                sceneNode.AppendChild(node);
            }
            doc.Save(path);
        }
    }

    
    public static void RemoveRedTipsDataXML(SceneName scene, string value)
    {
        // Removes one tip. If the scene or the value is not in memory, it returns without touching
        // the file. Otherwise it removes the first child element with that name and saves. The
        // value is passed to SelectSingleNode as an XPath name.
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        string path = dataOutXmlPath + "MonitorData.xml";
        if (File.Exists(path))
        {
            if (!redTipsDataDict.ContainsKey(scene))
            {
                return;
            }
            List<string> t_list = redTipsDataDict[scene];
            if (t_list.Contains(value))
            {
                t_list.Remove(value);
            }
            else
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[3];
            string attribute = scene.ToString();
            XmlNode sceneNode = ele.SelectSingleNode(attribute);
            // Once the scene is known in memory, its node must exist in the file, or sceneNode is
            // null here.
            XmlNode valueDocNode = sceneNode.SelectSingleNode(value);
            if (valueDocNode == null)
            {
                return;
            }
            sceneNode.RemoveChild(valueDocNode);
            doc.Save(path);
        }
    }

    public static void RemoveRedTipsDataXML(SceneName scene, List<string> values)
    {
        // Removes each listed value from memory, skipping values that are not there. It then
        // removes each matching element from the file and saves once.
        if (values == null || values.Count == 0)
        {
            return;
        }
        string path = dataOutXmlPath + "MonitorData.xml";
        if (File.Exists(path))
        {
            if (!redTipsDataDict.ContainsKey(scene))
            {
                return;
            }
            List<string> t_list = redTipsDataDict[scene];
            for (int i = 0; i < values.Count; i++)
            {
                if (!t_list.Contains(values[i]))
                {
                    continue;
                }
                t_list.Remove(values[i]);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[3];
            string attribute = scene.ToString();
            XmlNode sceneNode = ele.SelectSingleNode(attribute);
            for (int i = 0; i < values.Count; i++)
            {
                XmlNode valueDocNode = sceneNode.SelectSingleNode(values[i]);
                if (valueDocNode == null)
                {
                    continue;
                }
                sceneNode.RemoveChild(valueDocNode);
            }
            doc.Save(path);
        }
    }

    public static void RemoveRedTipsDataXML(SceneName scene, params string[] values)
    {
        // Same as the list overload for a params array.
        if (values == null || values.Length == 0)
        {
            return;
        }
        string path = dataOutXmlPath + "MonitorData.xml";
        if (File.Exists(path))
        {
            if (!redTipsDataDict.ContainsKey(scene))
            {
                return;
            }
            List<string> t_list = redTipsDataDict[scene];
            for (int i = 0; i < values.Length; i++)
            {
                if (!t_list.Contains(values[i]))
                {
                    continue;
                }
                t_list.Remove(values[i]);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[3];
            string attribute = scene.ToString();
            XmlNode sceneNode = ele.SelectSingleNode(attribute);
            for (int i = 0; i < values.Length; i++)
            {
                XmlNode valueDocNode = sceneNode.SelectSingleNode(values[i]);
                if (valueDocNode == null)
                {
                    continue;
                }
                sceneNode.RemoveChild(valueDocNode);
            }
            doc.Save(path);
        }
    }

    public static void ClearRedTipsDataXml(SceneName scene)
    {
        // Empties one scene's tips. It does nothing when the scene is absent or already empty.
        // RemoveAll also strips any attributes of the scene node.
        string path = dataOutXmlPath + "MonitorData.xml";
        if (File.Exists(path))
        {
            if (!redTipsDataDict.ContainsKey(scene))
            {
                return;
            }
            if (redTipsDataDict[scene].Count == 0)
            {
                return;
            }
            redTipsDataDict[scene].Clear();
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[3];
            string attribute = scene.ToString();
            XmlNode sceneNode = ele.SelectSingleNode(attribute);
            sceneNode.RemoveAll();
            doc.Save(path);
        }
    }

    public static void SaveAchievementDataXML(Dictionary<AchievementName, int> AchiValue)
    {

        // Writes several achievement values to the file and memory with a single save. Each key
        // must already be an attribute of section 0, since GetNamedItem returns null for a missing
        // name.
        string path = dataOutXmlPath + "MonitorData.xml";

        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlAttributeCollection atts = noteList[0].Attributes;
            foreach (var item in AchiValue.Keys)
            {
                XmlNode attributeNode = atts.GetNamedItem(item.ToString());
                attributeNode.Value = AchiValue[item].ToString();
                achievementValueDict[item] = AchiValue[item];
            }
            doc.Save(path);
        }
    }

    public static void SaveAchievementDataXML(AchievementName achiName, int value)
    {

        // Writes one achievement value to the file and memory; the attribute must already exist in
        // section 0.
        string path = dataOutXmlPath + "MonitorData.xml";

        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlAttributeCollection atts = noteList[0].Attributes;
            XmlNode attributeNode = atts.GetNamedItem(achiName.ToString());
            attributeNode.Value = value.ToString();
            achievementValueDict[achiName] = value;
            doc.Save(path);
        }
    }

    public static void SaveEasterEggDataXML(EasterEggName easterName, int value)
    {
        // For an egg not yet in memory, the attribute is added with the given value and saved. For
        // a known egg the attribute is updated. Unlike the achievement setters, it runs StartLoad
        // when the dictionary is still null.
        if (easterEggDateDict == null)
        {
            StartLoad();
        }
        if (!easterEggDateDict.ContainsKey(easterName))
        {
            string t_path = dataOutXmlPath + "MonitorData.xml";
            XmlDocument docc = new XmlDocument();
            XmlDocument doccs = AddEasterEggInXMLForSave(easterName, value, docc, t_path);
            if (doccs == null)
            {
                return;
            }
            doccs.Save(t_path);
        }
        else
        {
            string path = dataOutXmlPath + "MonitorData.xml";

            if (File.Exists(path))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
                XmlNodeList noteList = nodeList[0].ChildNodes;
                XmlAttributeCollection atts = noteList[1].Attributes;
                XmlNode attributeNode = atts.GetNamedItem(easterName.ToString());
                attributeNode.Value = value.ToString();
                easterEggDateDict[easterName] = value;
                doc.Save(path);
            }
        }


    }

    public static void SaveEnemyMeetDataXML(string enemyName)
    {

        // Marks an enemy as met by storing "1"; the name must already be an attribute of section
        // 2.
        string path = dataOutXmlPath + "MonitorData.xml";

        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlAttributeCollection atts = noteList[2].Attributes;
            XmlNode attributeNode = atts.GetNamedItem(enemyName);
            attributeNode.Value = "1";
            enemyMeetDataDict[enemyName] = "1";
            doc.Save(path);
        }
    }

    public static void RestoreMonitorDataXml()
    {
        // Sets every achievement, egg and enemy attribute to "0", empties the SamLab, Shop,
        // Specters and Achievement tip nodes, and saves. The dictionaries keep their old values
        // until the file is parsed again. All four scene nodes must exist.
        string path = dataOutXmlPath + "MonitorData.xml";

        if (File.Exists(path))
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlAttributeCollection atts = noteList[0].Attributes;
            for (int i = 0; i < atts.Count; i++)
            {
                atts[i].Value = "0";
            }
            atts = noteList[1].Attributes;
            for (int i = 0; i < atts.Count; i++)
            {
                atts[i].Value = "0";
            }
            atts = noteList[2].Attributes;
            for (int i = 0; i < atts.Count; i++)
            {
                atts[i].Value = "0";
            }
            XmlElement e = (XmlElement)noteList[3];
            string attribute;
            XmlNode sceneNode;

            attribute = SceneName.SamLab.ToString();
            sceneNode = e.SelectSingleNode(attribute);
            sceneNode.RemoveAll();

            attribute = SceneName.Shop.ToString();
            sceneNode = e.SelectSingleNode(attribute);
            sceneNode.RemoveAll();

            attribute = SceneName.Specters.ToString();
            sceneNode = e.SelectSingleNode(attribute);
            sceneNode.RemoveAll();

            attribute = SceneName.Achievement.ToString();
            sceneNode = e.SelectSingleNode(attribute);
            sceneNode.RemoveAll();

            xmlDoc.Save(path);
        }
    }

    #endregion

    #region 存档2，额外数据，包括诱导数据和购买数据
    private static void ReadMonitor2Txt()
    {
        //　Application.persistentDataPath
        string dataOut = dataOutXmlPath + "MonitorData2.xml";
        //　Application.streamingAssetsPath
        string inner = streamXmlPath + "MonitorData2.xml";
        if (!File.Exists(dataOut))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(inner);
                float time = 0;
                time = Time.realtimeSinceStartup;
                while (!www.isDone)
                {
                    if (Time.realtimeSinceStartup - time > inveral)
                    {
                        Debuger.LogWarning("下载本地数据失败");
                        return;
                    }
                }
                if (www.error != null)
                {
                    Debuger.Log("www.error=" + www.error);
                    return;
                }
                File.WriteAllBytes(dataOut, www.bytes);
                Debuger.Log("读取本地文本完成");
            }
            else
            {
                File.Copy(inner, dataOut, true);
            }
        }
    }

    private static void LoadMonitor2XML()
    {
        // Parses MonitorData2.xml. Its wrapper holds six sections by position: level statistics,
        // shop history, promotion values, dates, purchases and stage payments. This method never
        // saves, but the promotion and date loaders call AppendNode, SavedNode and SaveNode on
        // this same document, and each of those writes it to disk.
        string path = dataOutXmlPath + "MonitorData2.xml";
        levelCollectDict = new List<Dictionary<string, int>>();
        ItemCollectDict = new Dictionary<string, int>();
        ShopItemCoolDownDict = new Dictionary<ShopItemType, string>();
        promotionDataDict = new Dictionary<PromotionData, string>();
        purchaseDataDict = new Dictionary<string, float>();
        stagePayDict = new Dictionary<string, string>();

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(path);
        XmlNodeList nodeList = xmlDoc.SelectSingleNode("Root").ChildNodes;
        XmlNodeList noteList = nodeList[0].ChildNodes;
        LoadLevelCollectValue(noteList[0]);
        LoadHistoryShopItemValue(noteList[1]);
        LoadPromotionValue(noteList[2], xmlDoc);
        LoadDate(noteList[3], xmlDoc);
        LoadPurchaseDataValue(noteList[4]);
        LoadStagePayDataValue(noteList[5]);
    }

    private static void LoadLevelCollectValue(XmlNode childNode)
    {
        // Each level node needs integer gameCount and failedCount attributes. Its child nodes, in
        // order, give round1failedCount, round2failedCount and so on, so a node with three
        // children yields five keys.
        levelCollectDict = new List<Dictionary<string, int>>();

        XmlNodeList childList = childNode.ChildNodes;
        for (int i = 0; i < childList.Count; i++)
        {
            Dictionary<string, int> dict = new Dictionary<string, int>();
            dict.Add("gameCount", Int32.Parse(childList[i].Attributes.GetNamedItem("gameCount").Value));
            dict.Add("failedCount", Int32.Parse(childList[i].Attributes.GetNamedItem("failedCount").Value));
            for (int j = 0; j < childList[i].ChildNodes.Count; j++)
            {
                string name = string.Format("round{0}failedCount", j + 1);
                dict.Add(name, Int32.Parse(childList[i].ChildNodes[j].Attributes.GetNamedItem("failedCount").Value));
            }
            levelCollectDict.Add(dict);
        }
        // Pads the list to 12 entries with null so indices 0 to 11 always exist. A file with more
        // level nodes keeps them all.
        while (levelCollectDict.Count < 12)
        {
            levelCollectDict.Add(null);
        }
    }

    private static void LoadPromotionValue(XmlNode childNode, XmlDocument xml)
    {
        XmlNodeList childList = childNode.ChildNodes;

        // The first ten entries are read by position, not by name. The file must list Payer,
        // PayForStage, FirstGiftOnLv2, StageOpenIndex, StageOpenCount, StageOpenTotal,
        // LoseGiftCount, TimeToOpenGift, FirstTipsOnLv4 and TotalGold in that order, each with
        // text content.
        promotionDataDict.Add(PromotionData.Payer, ((XmlElement)childList[0]).FirstChild.Value.ToString());
        promotionDataDict.Add(PromotionData.PayForStage, ((XmlElement)childList[1]).FirstChild.Value.ToString());
        promotionDataDict.Add(PromotionData.FirstGiftOnLv2, ((XmlElement)childList[2]).FirstChild.Value.ToString());
        promotionDataDict.Add(PromotionData.StageOpenIndex, ((XmlElement)childList[3]).FirstChild.Value.ToString());
        promotionDataDict.Add(PromotionData.StageOpenCount, ((XmlElement)childList[4]).FirstChild.Value.ToString());
        promotionDataDict.Add(PromotionData.StageOpenTotal, ((XmlElement)childList[5]).FirstChild.Value.ToString());
        promotionDataDict.Add(PromotionData.LoseGiftCount, ((XmlElement)childList[6]).FirstChild.Value.ToString());
        promotionDataDict.Add(PromotionData.TimeToOpenGift, ((XmlElement)childList[7]).FirstChild.Value.ToString());
        promotionDataDict.Add(PromotionData.FirstTipsOnLv4, ((XmlElement)childList[8]).FirstChild.Value.ToString());
        promotionDataDict.Add(PromotionData.TotalGold, ((XmlElement)childList[9]).FirstChild.Value.ToString());

        // Later entries are found by name. A missing one is appended with "0" through AppendNode,
        // which saves the file at once, and "0" is placed in the dictionary.
        XmlNode tempNode = childNode.SelectSingleNode("RefuseToPay");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "RefuseToPay", "0");
            promotionDataDict.Add(PromotionData.RefuseToPay, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.RefuseToPay, tempNode.FirstChild.Value.ToString());
        }

        // Outside the editors, Gat is mixed into every MD5BC string, so values hashed under one
        // tag no longer match once the tag changes.
        tempNode = childNode.SelectSingleNode("Gat");
        if (tempNode == null)
        {
            // Random.Range with int bounds excludes the maximum, so the tag is 1 to 999. A missing
            // node gets a new tag and writes it to the file at once.
            int value = UnityEngine.Random.Range(1, (int)1000);
            AppendNode(xml, 2, "Gat", value.ToString());
            promotionDataDict.Add(PromotionData.Gat, value.ToString());
        }
        else
        {
            // A stored "0" counts as unset and is replaced by a new random tag through SavedNode,
            // which also saves the file.
            if (tempNode.FirstChild.Value.ToString() == "0")
            {
                int value = UnityEngine.Random.Range(1, (int)1000);
                SavedNode(xml, 2, "Gat", value.ToString());
                promotionDataDict.Add(PromotionData.Gat, value.ToString());
            }
            else
            {
                promotionDataDict.Add(PromotionData.Gat, tempNode.FirstChild.Value.ToString());
            }
            
        }

        tempNode = childNode.SelectSingleNode("FirstEnterGame");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "FirstEnterGame", "0");
            promotionDataDict.Add(PromotionData.FirstEnterGame, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.FirstEnterGame, tempNode.FirstChild.Value.ToString());
        }

        tempNode = childNode.SelectSingleNode("RententionSendValue");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "RententionSendValue", "0");
            promotionDataDict.Add(PromotionData.RententionSendValue, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.RententionSendValue, tempNode.FirstChild.Value.ToString());
        }

        tempNode = childNode.SelectSingleNode("LoginForCount");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "LoginForCount", "0");
            promotionDataDict.Add(PromotionData.LoginForCount, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.LoginForCount, tempNode.FirstChild.Value.ToString());
        }

        tempNode = childNode.SelectSingleNode("VideoWatchCount");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "VideoWatchCount", "0");
            promotionDataDict.Add(PromotionData.VideoWatchCount, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.VideoWatchCount, tempNode.FirstChild.Value.ToString());
        }

        tempNode = childNode.SelectSingleNode("VideoSendValue");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "VideoSendValue", "0");
            promotionDataDict.Add(PromotionData.VideoSendValue, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.VideoSendValue, tempNode.FirstChild.Value.ToString());
        }

        tempNode = childNode.SelectSingleNode("IsGraded");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "IsGraded", "0");
            promotionDataDict.Add(PromotionData.IsGraded, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.IsGraded, tempNode.FirstChild.Value.ToString());
        }

        tempNode = childNode.SelectSingleNode("SignInIndex");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "SignInIndex", "0");
            promotionDataDict.Add(PromotionData.SignInIndex, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.SignInIndex, tempNode.FirstChild.Value.ToString());
        }

        tempNode = childNode.SelectSingleNode("FaceBookFollow");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "FaceBookFollow", "0");
            promotionDataDict.Add(PromotionData.FaceBookFollow, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.FaceBookFollow, tempNode.FirstChild.Value.ToString());
        }
        tempNode = childNode.SelectSingleNode("SignInGot");
        if (tempNode == null)
        {
            AppendNode(xml, 2, "SignInGot", "0");
            promotionDataDict.Add(PromotionData.SignInGot, "0");
        }
        else
        {
            promotionDataDict.Add(PromotionData.SignInGot, tempNode.FirstChild.Value.ToString());
        }
    }

    private static void LoadPurchaseDataValue(XmlNode childNode)
    {
        // The element name is the product code and its text a float; float.Parse uses the current
        // culture, as does the ToString that writes it.
        XmlNodeList childList = childNode.ChildNodes;
        for (int i = 0; i < childList.Count; i++)
        {
            XmlElement ele = (XmlElement)childList[i];
            purchaseDataDict.Add(ele.Name, float.Parse(ele.FirstChild.Value));
        }
    }

    private static void LoadStagePayDataValue(XmlNode childNode)
    {
        // Stage payment values are kept as stored text, so both plain and hashed forms load
        // unchanged.
        XmlNodeList childList = childNode.ChildNodes;
        for (int i = 0; i < childList.Count; i++)
        {
            XmlElement ele = (XmlElement)childList[i];
            stagePayDict.Add(ele.Name, ele.FirstChild.Value.ToString());
        }
    }


    private static void LoadDate(XmlNode childNode, XmlDocument xml)
    {
        XmlNodeList childList = childNode.ChildNodes;

        XmlNode tempNode = childNode.SelectSingleNode("FirstRun");
        // Dates are written with the current culture's default format. A save made under another
        // culture is read with the invariant culture, and one that still does not parse counts as
        // now.
        string tempString = System.DateTime.Now.ToString();
        if (tempNode == null)
        {
            AppendNode(xml, 3, "FirstRun", tempString);
            firstRun = DateTime.Now;
        }
        else
        {
            // A stored "0" marks an unset date. SaveNode writes the current time into this same
            // node, so the parse below reads the new text and yields that time.
            if (tempNode.FirstChild.Value.ToString() == "0")
            {
                SaveNode(xml, 3, "FirstRun", tempString);
            }
            firstRun = ParseSavedDate(tempNode.FirstChild.Value.ToString());
        }

        tempNode = childNode.SelectSingleNode("DayVideoDate");
        if (tempNode == null)
        {
            AppendNode(xml, 3, "DayVideoDate", tempString);
            dayVideoDate = DateTime.Now;
        }
        else
        {
            if (tempNode.FirstChild.Value.ToString() == "0")
            {
                SaveNode(xml, 3, "DayVideoDate", tempString);
            }
            dayVideoDate = ParseSavedDate(tempNode.FirstChild.Value.ToString());
        }

        tempNode = childNode.SelectSingleNode("LastLoginDate");
        if (tempNode == null)
        {
            AppendNode(xml, 3, "LastLoginDate", tempString);
            lastLoginDate = DateTime.Now;
        }
        else
        {
            if (tempNode.FirstChild.Value.ToString() == "0")
            {
                SaveNode(xml, 3, "LastLoginDate", tempString);
            }
            lastLoginDate = ParseSavedDate(tempNode.FirstChild.Value.ToString());
        }
    }

    private static DateTime ParseSavedDate(string text)
    {
        // Returns the first parse that succeeds. The DateTime.Now fallback is not written back to
        // the file, so an unreadable date gives a new value on each load.
        DateTime date;
        if (DateTime.TryParse(text, out date) || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            return date;
        }
        return DateTime.Now;
    }

    private static void LoadHistoryShopItemValue(XmlNode childNode)
    {
        // Maps the element name to the integer in its first attribute. Names are kept as text so
        // that ShopItemType names match in SaveShopItemHistoryData.
        XmlNodeList childList = childNode.ChildNodes;
        for (int i = 0; i < childList.Count; i++)
        {
            string name = childList[i].Name;
            int value = Int32.Parse(childList[i].Attributes[0].Value);
            ItemCollectDict.Add(name, value);
        }
    }

    public static void SaveShopItemHistoryData(ShopItemType type, int value)
    {

        // Adds value to the history count of a shop item and writes it to the first attribute of
        // its element. An item with no entry from the file is ignored, so a new item type needs an
        // element in section 1.
        string path = dataOutXmlPath + "MonitorData2.xml";

        if (File.Exists(path))
        {
            string itemName = type.ToString();
            if (!ItemCollectDict.ContainsKey(itemName))
            {
                return;
            }
            ItemCollectDict[itemName] += value;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[1];
            XmlNode node = ele.SelectSingleNode(itemName);
            if (node == null)
            {
                return;
            }
            node.Attributes[0].Value = ItemCollectDict[itemName].ToString();
            doc.Save(path);
        }
    }

    //add to xml(function) 把对应推广标记增加到xml文件
    public static XmlDocument  AppendNode(XmlDocument xml, int eleIndex, string nodeName, string content)
    {
        // Appends a child element with text content to section eleIndex of MonitorData2 and saves
        // whatever document is passed to the MonitorData2 path. The file is loaded only when xml
        // is null. No check is made for an existing element with the same name.
        string path = dataOutXmlPath + "MonitorData2.xml";
        if (xml == null)
        {
            xml = new XmlDocument();
            xml.Load(path);
        }
        XmlNodeList nodeList = xml.SelectSingleNode("Root").ChildNodes;
        XmlNodeList noteList = nodeList[0].ChildNodes;
        XmlElement xmlEle = (XmlElement)noteList[eleIndex];

        XmlElement newEle = xml.CreateElement(nodeName);
        XmlNode newNode = newEle;
        xmlEle.AppendChild(newNode);
        newNode.InnerText = content; //添加节点内容
        
        xml.Save(path);
        return xml;
    }

    public static XmlDocument SavedNode(XmlDocument xml, int eleIndex, string nodeName, string content)
    {
        // Replaces the text of an existing child element and saves. When the element is missing,
        // the document is returned unchanged and unsaved. The element must already have a text
        // child.
        string path = dataOutXmlPath + "MonitorData2.xml";
        if (xml == null)
        {
            xml = new XmlDocument();
            xml.Load(path);
        }
        XmlNodeList nodeList = xml.SelectSingleNode("Root").ChildNodes;
        XmlNodeList noteList = nodeList[0].ChildNodes;
        XmlElement xmlEle = (XmlElement)noteList[eleIndex];
        XmlNode node = xmlEle.SelectSingleNode(nodeName);
        if (node == null)
        {
            return xml;
        }
        node.FirstChild.Value = content;  //修改节点内容

        xml.Save(path);
        return xml;
    }
    public static XmlDocument SaveNode(XmlDocument xml, int eleIndex, string nodeName, string content)
    {
        // Same as SavedNode but without the missing-element check, so the caller must know that
        // the element exists.
        string path = dataOutXmlPath + "MonitorData2.xml";
        if (xml == null)
        {
            xml = new XmlDocument();
            xml.Load(path);
        }
        XmlNodeList nodeList = xml.SelectSingleNode("Root").ChildNodes;
        XmlNodeList noteList = nodeList[0].ChildNodes;
        XmlElement xmlEle = (XmlElement)noteList[eleIndex];
        XmlNode node = xmlEle.SelectSingleNode(nodeName);
        node.FirstChild.Value = content;  //修改节点内容

        xml.Save(path);
        return xml;
    }

    public static void SavePromotionVideoDate()
    {

        // Sets the video date to now in memory first, then writes it in the current culture's
        // default format, which is the format LoadDate tries first.
        string path = dataOutXmlPath + "MonitorData2.xml";
        dayVideoDate = DateTime.Now;
        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[3];
            XmlNode node = ele.SelectSingleNode("DayVideoDate");
            if (node == null)
            {
                return;
            }
            node.FirstChild.Value = dayVideoDate.ToString();
            doc.Save(path);
        }
    }

    public static void SaveLoginDate()
    {

        // Same pattern for the last login date: memory is set to now, then the file is written
        // when it exists.
        string path = dataOutXmlPath + "MonitorData2.xml";
        lastLoginDate = DateTime.Now;
        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[3];
            XmlNode node = ele.SelectSingleNode("LastLoginDate");
            if (node == null)
            {
                return;
            }
            node.FirstChild.Value = lastLoginDate.ToString();
            doc.Save(path);
        }
    }

    public static void SaveChangePurchaseData(string code, float price)
    {
        // Accumulates spending per product code in memory and in section 4. Example: 0.99 stored
        // plus a price of 0.99 gives 1.98 in both places.
        if (purchaseDataDict == null)
        {
            StartLoad();
        }
        string path = dataOutXmlPath + "MonitorData2.xml";
        if (!purchaseDataDict.ContainsKey(code))
        {
            purchaseDataDict.Add(code, price);
        }
        else
        {
            float tempV = purchaseDataDict[code];
            tempV = tempV + price;
            purchaseDataDict[code] = tempV;
        }
        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[4];
            XmlNode node = ele.SelectSingleNode(code);
            if (node == null)
            {
                XmlElement tempEle = doc.CreateElement(code);
                node = (XmlNode)tempEle;
                node.InnerText = price.ToString();
                ele.AppendChild(node);
            }
            // For a new code the element was created with the price as its text, and this line
            // then sets it to the running total from the dictionary.
            node.FirstChild.Value = purchaseDataDict[code].ToString();
            doc.Save(path);
        }
    }

    public static void SaveChangeStagePayData(int lvIndex, bool b)
    {
        if (stagePayDict == null)
        {
            StartLoad();
        }
        // Stores whether stage lvIndex is paid under the key "Lv" followed by lvIndex+1, so
        // lvIndex 0 becomes "Lv1". Memory is updated first and section 5 is written when the file
        // exists.
        string path = dataOutXmlPath + "MonitorData2.xml";
        string code = "Lv" + (lvIndex + 1);
        
        // On Android and the Windows editor the value is MD5BC of "True" or "False" with the Gat
        // tag and the label "StagePay" plus the key; elsewhere it is the plain bool text.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            int levelToCode=GetPromotionData(PromotionData.Gat);
            string stageNo = MD5BC(b.ToString(), levelToCode.ToString(), "StagePay"+code);
            if (!stagePayDict.ContainsKey(code))
            {
                stagePayDict.Add(code,stageNo);
            }
            else
            {
                stagePayDict[code] = stageNo;
            }
        }
        else
        {
            if (!stagePayDict.ContainsKey(code))
            {
                stagePayDict.Add(code, b.ToString());
            }
            else
            {
                stagePayDict[code] = b.ToString();
            }
        }

        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[5];
            XmlNode node = ele.SelectSingleNode(code);
            if (node == null)
            {
                XmlElement tempEle = doc.CreateElement(code);
                node = (XmlNode)tempEle;
                node.InnerText = b.ToString();
                ele.AppendChild(node);
            }
            node.FirstChild.Value = stagePayDict[code].ToString();
            doc.Save(path);
        }
    }

    public static void SavePromotionData(PromotionData type, int value, bool save = true)
    {
        // PayForStage, SignInIndex, SignInGot and FaceBookFollow are stored hashed on Android and
        // the Windows editor; every other type is stored as integer text. With save set to false,
        // only memory changes.
        if (type == PromotionData.PayForStage || type == PromotionData.SignInIndex || type == PromotionData.SignInGot || type == PromotionData.FaceBookFollow)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                int levelToCode=GetPromotionData(PromotionData.Gat);
       
                string account = MD5BC(value.ToString(), levelToCode.ToString(), type.ToString());
                promotionDataDict[type] = account;
            }
            else
            {
                promotionDataDict[type] = value.ToString();
            }
        }
        else
        {
            promotionDataDict[type] = value.ToString();
        }
        if (!save)
        {
            return;
        }
        string path = dataOutXmlPath + "MonitorData2.xml";
        if (File.Exists(path))
        {
            string attribute = type.ToString();
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            XmlElement ele = (XmlElement)noteList[2];
            XmlNode node = ele.SelectSingleNode(attribute);
            // A missing element is appended by AppendNode, which already saves the file. It is
            // then looked up again, filled and saved a second time.
            if (node == null)
            {
                AppendNode(doc, 2, attribute, promotionDataDict[type].ToString());
                node = ele.SelectSingleNode(attribute);
            }
            node.FirstChild.Value = promotionDataDict[type].ToString();
            doc.Save(path);
        }
    }

    public static int GetLevelCollectData(int level, int type)
    {
        // Type 0 returns gameCount and any other type returns failedCount. The level must not be
        // one of the null padding entries, or the lookup throws.
        Dictionary<string, int> tempDict = levelCollectDict[level];
        if (type == 0)
        {
            return levelCollectDict[level]["gameCount"];
        }
        else
        {
            return levelCollectDict[level]["failedCount"];
        }
    }

    public static int GetRoundCollectData(int level, int round)
    {
        // round is 1-based, matching the keys built by LoadLevelCollectValue; a round past the
        // stored count throws KeyNotFoundException.
        Dictionary<string, int> dictValue = levelCollectDict[level];
        string name = string.Format("round{0}failedCount", round);
        return levelCollectDict[level][name];
    }

    public static int GetPromotionData(PromotionData type)
    {
        // For PayForStage and FaceBookFollow on Android and the Windows editor, returns 1 when the
        // stored string equals the hash of "1" and 0 otherwise. Every other case parses the text
        // as an integer. SignInIndex and SignInGot, which SavePromotionData hashes on those
        // platforms, must therefore be read with GetSignIn. The recursive call for Gat takes the
        // parse path.
        if (type == PromotionData.PayForStage || type == PromotionData.FaceBookFollow )
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                int levelToCode=GetPromotionData(PromotionData.Gat);
                string account = MD5BC("1", levelToCode.ToString(), type.ToString());
                if (promotionDataDict[type] == account)
                {
                   
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
        }
        return Int32.Parse(promotionDataDict[type]);
    }

    public static int GetSignIn(PromotionData type)
    {
        // Tries the hashes of 1 to 7 in turn and returns the first match, or 0 when none matches,
        // so a stored 8 or higher reads as 0. On other platforms the text is parsed.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            int levelToCode=GetPromotionData(PromotionData.Gat);
            string account = MD5BC("1", levelToCode.ToString(), type.ToString());
            if (promotionDataDict[type] == account)
            {
                return 1;
            }
            account = MD5BC("2", levelToCode.ToString(), type.ToString());
            if (promotionDataDict[type] == account)
            {
                return 2;
            }
            account = MD5BC("3", levelToCode.ToString(), type.ToString());
            if (promotionDataDict[type] == account)
            {
                return 3;
            }
            account = MD5BC("4", levelToCode.ToString(), type.ToString());
            if (promotionDataDict[type] == account)
            {
                return 4;
            }

            account = MD5BC("5", levelToCode.ToString(), type.ToString());
            if (promotionDataDict[type] == account)
            {
                return 5;
            }

            account = MD5BC("6", levelToCode.ToString(), type.ToString());
            if (promotionDataDict[type] == account)
            {
                return 6;
            }

            account = MD5BC("7", levelToCode.ToString(), type.ToString());
            if (promotionDataDict[type] == account)
            {
                return 7;
            }
            return 0;
        }
        else
        {
            return Int32.Parse(promotionDataDict[type]);
        }
    }
   
    public static Dictionary<string, float> GetPurchaseData()
    {
        return purchaseDataDict;
    }

    public static float GetPurchaseData(string code)
    {
        // -1 marks a code with no recorded purchase, since real totals start from a stored price.
        if (!purchaseDataDict.ContainsKey(code))
        {
            return -1.0f;
        }
        return purchaseDataDict[code];
    }

    public static bool GetStagePayData(int lvIndex)
    {
        // Returns true only when the stored value equals the form SaveChangeStagePayData writes
        // for true on this platform. An unknown stage gives false.
        string code = "Lv" + (lvIndex + 1);
        if (!stagePayDict.ContainsKey(code))
        {
            return false;
        }
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            int levelToCode=GetPromotionData(PromotionData.Gat);
            string payOrNo = MD5BC(true.ToString(), levelToCode.ToString(), "StagePay"+code);

            return stagePayDict[code] == payOrNo ? true : false;

        }
        return stagePayDict[code] == true.ToString() ? true : false;
    }

    public static Dictionary<string, string> GetStagePayData()
    {
        return stagePayDict;
    }

    public static string GetAllRoundCollectData(int level)
    {
        // Builds a JSON-like object of consecutive round failure counts, starting at round 1 and
        // stopping at the first missing round. Example: 2 for round 1 and 5 for round 2 give
        // {"round1":2,"round2":5}. Returns an empty string for a null padding entry or when round
        // 1 is absent.
        if (levelCollectDict[level] == null)
        {
            return string.Empty;
        }
        bool condition = true;
        Dictionary<string, int> dictValue = levelCollectDict[level];
        int round = 1;
        string name = string.Format("round{0}failedCount", round);

        condition = levelCollectDict[level].ContainsKey(name);
        if (!condition)
        {
            return string.Empty;
        }
        string returnString = "{";
        while (condition)
        {
            returnString = returnString + string.Concat("\"round", round, "\":", levelCollectDict[level][name]);
            round++;
            name = string.Format("round{0}failedCount", round);
            condition = levelCollectDict[level].ContainsKey(name);
            if (condition)
            {
                returnString += ",";
            }
            else
            {
                returnString += "}";
            }
        }
        return returnString;
    }

    public static string GetShopItemCoolDown(ShopItemType type)
    {
        // Returns an empty string when the dictionary is null, the type has no entry, or the entry
        // is null.
        if (ShopItemCoolDownDict == null || !ShopItemCoolDownDict.ContainsKey(type) || ShopItemCoolDownDict[type] == null)
        {
            return string.Empty;
        }
        return ShopItemCoolDownDict[type];
    }

    public static DateTime GetFirstRunDate()
    {
        // Returns the value set by LoadDate; no date is re-read from the file here.
        return firstRun;
    }

    public static DateTime GetPromotionVideoDate()
    {
        return dayVideoDate;
    }

    public static DateTime GetLastLoginDate()
    {
        return lastLoginDate;
    }

    public static Dictionary<string, int> GetHistoryButShopItem()
    {
        return ItemCollectDict;
    }

    public static void RestoreMonitorData2()
    {
        // Clears the level statistics section and nulls every in-memory entry. It sets the shop
        // history attributes in the file to "0", zeroes ShopItemCountDict in memory, blanks the
        // attributes of the promotion elements, and empties the cooldown values, then saves.
        // ItemCollectDict and promotionDataDict keep their old values, and the shop counts reach
        // SaveData.xml only through WriteXmlFile.
        string path = dataOutXmlPath + "MonitorData2.xml";

        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            //等级收集
            XmlNode levelCollectFirst = noteList[0];
            levelCollectFirst.RemoveAll();
            for (int i = 0; i < levelCollectDict.Count; i++)
            {
                levelCollectDict[i] = null;
            }
            //道具历史数据
            XmlNodeList childxleList = noteList[1].ChildNodes;
            for (int i = 0; i < childxleList.Count; i++)
            {
                childxleList[i].Attributes[0].Value = "0";
            }
            //ShopItemCountDict
            List<ShopItemType> typeList = new List<ShopItemType>(ShopItemCountDict.Keys);
            for (int i = 0; i < typeList.Count; i++)
            {
                ShopItemCountDict[typeList[i]] = 0;
            }
            //推广
            XmlNodeList xleList = noteList[2].ChildNodes;
            for (int i = 0; i < xleList.Count; i++)
            {
                if (xleList[i].Attributes.Count > 0)
                {
                    xleList[i].Attributes[0].Value = string.Empty;
                }
                if (xleList[i].Attributes.Count > 1)
                {
                    xleList[i].Attributes[1].Value = string.Empty;
                    xleList[i].Attributes[2].Value = "False";
                }				
            }
            //冷却
            typeList = new List<ShopItemType>(ShopItemCoolDownDict.Keys);
            for (int i = 0; i < typeList.Count; i++)
            {
                ShopItemCoolDownDict[typeList[i]] = string.Empty;
            }
            doc.Save(path);
        }
    }
    #endregion

    #region 存档3，解锁数据
    private static void ReadLevelDataTxt()
    {
        //　Application.persistentDataPath
        string dataOut = dataOutXmlPath + "LevelData.xml";
        //　Application.streamingAssetsPath
        string inner = streamXmlPath + "LevelData.xml";
        if (!File.Exists(dataOut))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(inner);
                float time = 0;
                time = Time.realtimeSinceStartup;
                while (!www.isDone)
                {
                    if (Time.realtimeSinceStartup - time > inveral)
                    {
                        Debuger.LogWarning("下载本地数据失败");
                        return;
                    }
                }
                if (www.error != null)
                {
                    Debuger.Log("www.error=" + www.error);
                    return;
                }
                File.WriteAllBytes(dataOut, www.bytes);
                Debuger.Log("读取本地文本完成");
            }
            else
            {
                File.Copy(inner, dataOut, true);
            }
        }
    }

    private static void LoadLevelDataXML()
    {
        // Parses the LevelData.xml sections by name into the five level dictionaries. If any
        // section lacks a Level99 attribute, the file counts as an older layout and is upgraded:
        // ResetLv99 moves the Level12 data to Level99, CreateLvTo22 adds Level13 and up, and the
        // file is saved.
        string path = dataOutXmlPath + "LevelData.xml";
        UnlockLevelList = new Dictionary<string, string>();
        LevelGradeList = new Dictionary<string, string>();
        FirstEnterLevelList = new Dictionary<string, string>();
        FirstFinishLevelList = new Dictionary<string, string>();
        FirstClickLevelList = new Dictionary<string, string>();

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(path);
        XmlNodeList nodeList = xmlDoc.SelectSingleNode("Root").ChildNodes;
        XmlNodeList noteList = nodeList[0].ChildNodes;
        bool needToUpdateSave = false;
        for (int i = 0; i < noteList.Count; i++)
        {
            switch (noteList[i].Name)
            {
                case "UnlockLevel":
                    needToUpdateSave |= UnlockLevelData(noteList[i]);
                    break;
                case "LevelGrade":
                    needToUpdateSave |= LevelGradeData(noteList[i]);
                    break;
                case "FirstEnterLevel":
                    needToUpdateSave |= FirstEnterLevelData(noteList[i]);
                    break;
                case "FirstFinishLevel":
                    needToUpdateSave |= FirstFinishLevelData(noteList[i]);
                    break;
                case "FirstClickLevel":
                    needToUpdateSave |= FirstClickLevelData(noteList[i]);
                    break;
            }
        }
        if (needToUpdateSave)
        {
            Debug.Log("needToUpdateSave");
            // Both helpers index the sections by position 0 to 4. The file must therefore keep the
            // order UnlockLevel, LevelGrade, FirstEnterLevel, FirstFinishLevel, FirstClickLevel,
            // and no section may already hold Level99, since the helpers use Dictionary.Add.
            ResetLv99(xmlDoc, noteList);
            CreateLvTo22(xmlDoc, noteList);
            xmlDoc.Save(path);
        }
    }

    private static void ResetLv99(XmlDocument xml, XmlNodeList noteList)
    {
        // For each section, inserts Level99 as the first attribute with Level12's value, then
        // resets Level12 to that section's default: "0" for unlock and grade, "True" for first
        // enter and first click, "False" for first finish. Example: a Level12 unlock of "1"
        // becomes a Level99 of "1" and a Level12 of "0".
        XmlNode singleNode;
        XmlAttribute newAtt;
        singleNode = noteList[0];
        newAtt = xml.CreateAttribute("Level99");
        newAtt.InnerText = UnlockLevelList["Level12"];
        XmlAttribute insertAtt;
        XmlAttributeCollection attss = singleNode.Attributes;
        insertAtt = attss[0];
        attss.InsertBefore(newAtt, insertAtt);
        UnlockLevelList.Add("Level99", UnlockLevelList["Level12"]);
        if (UnlockLevelList["Level12"] != "0")
        {
            UnlockLevelList["Level12"] = "0";
            for (int j = 0; j < attss.Count; j++)
            {
                if (attss[j].Name == "Level12")
                {
                    attss[j].Value = "0";
                }
            }
        }

        singleNode = noteList[1];
        newAtt = xml.CreateAttribute("Level99");
        attss = singleNode.Attributes;
        insertAtt = attss[0];
        newAtt.InnerText = LevelGradeList["Level12"];
        attss.InsertBefore(newAtt, insertAtt);
        LevelGradeList.Add("Level99", LevelGradeList["Level12"]);
        if (LevelGradeList["Level12"] != "0")
        {
            LevelGradeList["Level12"] = "0";
            for (int j = 0; j < attss.Count; j++)
            {
                if (attss[j].Name == "Level12")
                {
                    attss[j].Value = "0";
                }
            }
        }

        singleNode = noteList[2];
        newAtt = xml.CreateAttribute("Level99");
        attss = singleNode.Attributes;
        insertAtt = attss[0];
        newAtt.InnerText = FirstEnterLevelList["Level12"];
        attss.InsertBefore(newAtt, insertAtt);
        FirstEnterLevelList.Add("Level99", FirstEnterLevelList["Level12"]);
        if (FirstEnterLevelList["Level12"] != "True")
        {
            FirstEnterLevelList["Level12"] = "True";
            for (int j = 0; j < attss.Count; j++)
            {
                if (attss[j].Name == "Level12")
                {
                    attss[j].Value = "True";
                }
            }
        }

        singleNode = noteList[3];
        newAtt = xml.CreateAttribute("Level99");
        attss = singleNode.Attributes;
        insertAtt = attss[0];
        newAtt.InnerText = FirstFinishLevelList["Level12"];
        attss.InsertBefore(newAtt, insertAtt);
        FirstFinishLevelList.Add("Level99", FirstFinishLevelList["Level12"]);
        if (FirstFinishLevelList["Level12"] != "False")
        {
            FirstFinishLevelList["Level12"] = "False";
            for (int j = 0; j < attss.Count; j++)
            {
                if (attss[j].Name == "Level12")
                {
                    attss[j].Value = "False";
                }
            }
        }

        singleNode = noteList[4];
        newAtt = xml.CreateAttribute("Level99");
        attss = singleNode.Attributes;
        insertAtt = attss[0];
        newAtt.InnerText = FirstClickLevelList["Level12"];
        attss.InsertBefore(newAtt, insertAtt);
        FirstClickLevelList.Add("Level99", FirstClickLevelList["Level12"]);
        if (FirstClickLevelList["Level12"] != "True")
        {
            FirstClickLevelList["Level12"] = "True";
            for (int j = 0; j < attss.Count; j++)
            {
                if (attss[j].Name == "Level12")
                {
                    attss[j].Value = "True";
                }
            }
        }
    }

    private static void CreateLvTo22(XmlDocument xml, XmlNodeList noteList)
    {
        // Appends Level13 up to MaxLevelIndex inclusive to each section, with the same defaults as
        // ResetLv99. Example: a MaxLevelIndex of 22 adds ten attributes per section. Add throws if
        // any of those names already exists.
        int begin = 13;
        XmlNode singleNode;
        singleNode = noteList[0];
        XmlAttribute newAtt;
        XmlAttributeCollection attss = singleNode.Attributes;
        for (int i = begin; i <= MonitorData.Instance.MaxLevelIndex; i++)
        {
            string name = "Level" + i;
            newAtt = xml.CreateAttribute(name);
            newAtt.InnerText = "0";
            attss.Append(newAtt);
            UnlockLevelList.Add(name, "0");
        }

        singleNode = noteList[1];
        attss = singleNode.Attributes;
        for (int i = begin; i <= MonitorData.Instance.MaxLevelIndex; i++)
        {
            string name = "Level" + i;
            newAtt = xml.CreateAttribute(name);
            newAtt.InnerText = "0";
            attss.Append(newAtt);
            LevelGradeList.Add(name, "0");
        }

        singleNode = noteList[2];
        attss = singleNode.Attributes;
        for (int i = begin; i <= MonitorData.Instance.MaxLevelIndex; i++)
        {
            string name = "Level" + i;
            newAtt = xml.CreateAttribute(name);
            newAtt.InnerText = "True";
            attss.Append(newAtt);
            FirstEnterLevelList.Add(name, "True");
        }

        singleNode = noteList[3];
        attss = singleNode.Attributes;
        for (int i = begin; i <= MonitorData.Instance.MaxLevelIndex; i++)
        {
            string name = "Level" + i;
            newAtt = xml.CreateAttribute(name);
            newAtt.InnerText = "False";
            attss.Append(newAtt);
            FirstFinishLevelList.Add(name, "False");
        }

        singleNode = noteList[4];
        attss = singleNode.Attributes;
        for (int i = begin; i <= MonitorData.Instance.MaxLevelIndex; i++)
        {
            string name = "Level" + i;
            newAtt = xml.CreateAttribute(name);
            newAtt.InnerText = "True";
            attss.Append(newAtt);
            FirstClickLevelList.Add(name, "True");
        }
    }

    public static void WriteLevelXmlFile()
    {
        // Persists the level dictionaries by overwriting the existing attributes. Every attribute
        // name needs a key in its dictionary, and keys that exist only in memory are not written.
        string path = dataOutXmlPath + "LevelData.xml";
        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;
            XmlNodeList noteList = nodeList[0].ChildNodes;
            string attName;
            for (int i = 0; i < noteList.Count; i++)
            {
                string name = noteList[i].Name;
                XmlAttributeCollection atts = noteList[i].Attributes;
                switch (name)
                {
                    case "UnlockLevel":
                        for (int j = 0; j < atts.Count; j++)
                        {
                            attName = atts[j].Name;
                            atts[j].Value = UnlockLevelList[attName].ToString();
                        }
                        break;
                    case "LevelGrade":
                        for (int j = 0; j < atts.Count; j++)
                        {
                            attName = atts[j].Name;
                            atts[j].Value = LevelGradeList[attName].ToString();
                        }
                        break;
                    case "FirstEnterLevel":
                        for (int j = 0; j < atts.Count; j++)
                        {
                            attName = atts[j].Name;
                            atts[j].Value = FirstEnterLevelList[attName].ToString();
                        }
                        break;
                    case "FirstFinishLevel":
                        for (int j = 0; j < atts.Count; j++)
                        {
                            attName = atts[j].Name;
                            atts[j].Value = FirstFinishLevelList[attName].ToString();
                        }
                        break;
                    case "FirstClickLevel":
                        for (int j = 0; j < atts.Count; j++)
                        {
                            attName = atts[j].Name;
                            atts[j].Value = FirstClickLevelList[attName].ToString();
                        }
                        break;
                }
            }
            doc.Save(path);
        }
    }

    private static bool UnlockLevelData(XmlNode note)
    {
        // Loads one section and returns true when it has no Level99, which triggers the upgrade in
        // LoadLevelDataXML. The other four section loaders below follow the same rule.
        XmlAttributeCollection atts = note.Attributes;
        for (int j = 0; j < atts.Count; j++)
        {
            UnlockLevelList.Add(atts[j].Name, atts[j].Value);
        }
        bool needToR = !UnlockLevelList.ContainsKey("Level99");
        return needToR;
    }

    private static bool LevelGradeData(XmlNode note)
    {
        XmlAttributeCollection atts = note.Attributes;
        for (int j = 0; j < atts.Count; j++)
        {
            LevelGradeList.Add(atts[j].Name, atts[j].Value);
        }
        bool needToR = !LevelGradeList.ContainsKey("Level99");
        return needToR;
    }

    private static bool FirstEnterLevelData(XmlNode note)
    {
        XmlAttributeCollection atts = note.Attributes;
        for (int j = 0; j < atts.Count; j++)
        {
            FirstEnterLevelList.Add(atts[j].Name, atts[j].Value);
        }
        bool needToR = !FirstEnterLevelList.ContainsKey("Level99");
        return needToR;
    }

    private static bool FirstFinishLevelData(XmlNode note)
    {
        XmlAttributeCollection atts = note.Attributes;
        for (int j = 0; j < atts.Count; j++)
        {
            FirstFinishLevelList.Add(atts[j].Name, atts[j].Value);
        }
        bool needToR = !FirstFinishLevelList.ContainsKey("Level99");
        return needToR;
    }

    private static bool FirstClickLevelData(XmlNode note)
    {
        XmlAttributeCollection atts = note.Attributes;
        for (int j = 0; j < atts.Count; j++)
        {
            FirstClickLevelList.Add(atts[j].Name, atts[j].Value);
        }
        bool needToR = !FirstClickLevelList.ContainsKey("Level99");
        return needToR;
    }

    public static int LoadUnlockLevelValue(int level)
    {
        if (UnlockLevelList == null)
        {
            StartLoad();
        }
        // On Android and the Windows editor, the stored string is compared with the MD5BC forms of
        // 1 and 2 for this level's name; the result is 1, 2, or 0 when neither matches. Elsewhere
        // the text is parsed. For indices 0 to 22 this name equals the "Level" plus level+1 label
        // used by SaveUnlockLevelValue.
        string attribute = GetLvNameWithIndex(level);
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            int levelToCode=GetPromotionData(PromotionData.Gat);
            string account = MD5BC("1", levelToCode.ToString(), attribute);
            if (UnlockLevelList[attribute] == account)
            {
                return 1;
            }
            string lockAccount = MD5BC("2", levelToCode.ToString(), attribute);
            if (UnlockLevelList[attribute] == lockAccount)
            {
                return 2;
            }
            return 0;
        }
        return Int32.Parse(UnlockLevelList[attribute]);
    }

    public static int LoadLevelGradeValue(int level)
    {
        if (LevelGradeList == null)
        {
            StartLoad();
        }
        // Returns -1 when level is at or past the number of stored grades. On Android and the
        // Windows editor the value is compared with the MD5BC forms of 1, 2 and 3, labelled
        // "Grade" plus level+1. So level 4 reads the key "Level5" with the label "Grade5", and no
        // match gives 0.
        if (level >= LevelGradeList.Count)
        {
            return -1;
        }
        string attribute = GetLvNameWithIndex(level);
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            int levelToCode=GetPromotionData(PromotionData.Gat);
            string gradeName = "Grade" + (level + 1);
            string account = MD5BC("1", levelToCode.ToString(), gradeName);
            if (LevelGradeList[attribute] == account)
            {
                return 1;
            }
            string account2 = MD5BC("2", levelToCode.ToString(), gradeName);
            if (LevelGradeList[attribute] == account2)
            {
                return 2;
            }
            string account3 = MD5BC("3", levelToCode.ToString(), gradeName);
            if (LevelGradeList[attribute] == account3)
            {
                return 3;
            }
            return 0;
        }
        return Int32.Parse(LevelGradeList[attribute]);
    }

    /// <summary>
    /// 统计地图完成状态
    /// type 0 代表全部，1代表地图1，2代表地图2
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static int LoadTotalLevelGrade(int type)
    {
        // Sums LoadLevelGradeValue over a range. Type 1 covers indices 0 to Map1LevelMax-1, type 2
        // covers Map1LevelMax to Map2LevelMax-1, and any other type covers 0 to MaxLevelIndex-1.
        // An index beyond the stored grades adds -1 to the sum.
        int grade = 0;
        switch (type)
        {
            case 0:
            default:
                for (int i = 0; i < MonitorData.Instance.MaxLevelIndex; i++)
                {
                    grade += LoadLevelGradeValue(i);
                }
                break;
            case 1:
                for (int i = 0; i < MonitorData.Instance.Map1LevelMax; i++)
                {
                    grade += LoadLevelGradeValue(i);
                }
                break;
            case 2:
                for (int i = MonitorData.Instance.Map1LevelMax; i < MonitorData.Instance.Map2LevelMax; i++)
                {
                    grade += LoadLevelGradeValue(i);
                }
                break;
        }
        return grade;
    }

    public static string LoadFirstEnterLevel(int level)
    {
        if (FirstEnterLevelList == null)
        {
            StartLoad();
        }
        // Returns the stored text, written as "True" or "False" by the upgrade, or lowercase
        // "false" when level is at or past the dictionary size.
        string attribute = GetLvNameWithIndex(level);
        if (FirstEnterLevelList.Count <= level)
        {
            return "false";
        }
        return FirstEnterLevelList[attribute];
    }

    public static string LoadFirstFinishLevel(int level)
    {
        if (FirstFinishLevelList == null)
        {
            StartLoad();
        }
        // Same lookup and lowercase "false" fallback as LoadFirstEnterLevel, for the first-finish
        // flags.
        string attribute = GetLvNameWithIndex(level);
        if (FirstFinishLevelList.Count <= level)
        {
            return "false";
        }
        return FirstFinishLevelList[attribute];
    }

    public static string LoadFirstClickLevel(int level)
    {
        if (FirstClickLevelList == null)
        {
            StartLoad();
        }
        // Same lookup and lowercase "false" fallback for the first-click flags.
        string attribute = GetLvNameWithIndex(level);
        if (FirstClickLevelList.Count <= level)
        {
            return "false";
        }
        return FirstClickLevelList[attribute];
    }

    public static int GetCurrTargetStageIndex()
    {
        // Finds the first level whose grade is 0 right after a graded level. Example: grades 3, 2,
        // 0 give index 2. Returns 0 when level 0 is ungraded, and also when no such gap is found
        // before MaxLevelIndex-1.
        int idx = 0;
        for (int i = 0; i < (MonitorData.Instance.MaxLevelIndex - 1); i++)
        {
            int t = XmlOperation.LoadLevelGradeValue(i);
            if (i == 0 && t == 0)
            {
                idx = 0;
                break;
            }
            int t2 = XmlOperation.LoadLevelGradeValue(i + 1);
            if (t > 0 && t2 == 0)
            {
                idx = i + 1;
                break;
            }
        }
        return idx;
    }

    public static Dictionary<string, string> LoadAllFirstEnterLevel()
    {
        // Returns the live first-enter dictionary, loading every file first when needed.
        if (FirstFinishLevelList == null)
        {
            StartLoad();
        }
        return FirstEnterLevelList;
    }

    public static Dictionary<string, string> LoadAllFirstFinishLevel()
    {
        if (FirstFinishLevelList == null)
        {
            StartLoad();
        }
        return FirstFinishLevelList;
    }

    public static Dictionary<string, string> LoadAllFirstClickLevel()
    {
        if (FirstFinishLevelList == null)
        {
            StartLoad();
        }
        return FirstClickLevelList;
    }

    public static bool SaveUnlockLevelValue(int level, int value)
    {
        // Stores the unlock value in memory only: hashed on the Windows editor and Android, plain
        // text elsewhere. On Android a value of 1 is also reported through SDKSetLevel.
        // WriteLevelXmlFile persists it.
        if (UnlockLevelList == null)
        {
            StartLoad();
        }
        string attribute = GetLvNameWithIndex(level);
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            int levelToCode=GetPromotionData(PromotionData.Gat);
            string levelName = "Level" + (level + 1);
            string account = MD5BC(value.ToString(), levelToCode.ToString(), levelName);
            UnlockLevelList[attribute] = account;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            int levelToCode=GetPromotionData(PromotionData.Gat);
            string levelName = "Level" + (level + 1);
            string account = MD5BC(value.ToString(), levelToCode.ToString(), levelName);
            UnlockLevelList[attribute] = account;
            if (value == 1)
            {
                SDKInterface.Instance().SDKSetLevel(level);
            }
        }
        else
        {
            UnlockLevelList[attribute] = value.ToString();
        }
        return true;
    }

    public static bool SaveLevelGradeValue(int level, int value)
    {
        // Stores the grade in memory only, hashed with the label "Grade" plus level+1 on Android
        // and the Windows editor, so LoadLevelGradeValue can match it.
        if (LevelGradeList == null)
        {
            StartLoad();
        }
        string attribute = GetLvNameWithIndex(level);
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            int levelToCode=GetPromotionData(PromotionData.Gat);
            string gradeName = "Grade" + (level + 1);
            string account = MD5BC(value.ToString(), levelToCode.ToString(), gradeName);
            LevelGradeList[attribute] = account;
        }
        else
        {

            LevelGradeList[attribute] = value.ToString();
        }
        return true;
    }

    /// <summary>
    /// 是否第一次进入关卡
    /// </summary>
    /// <param name="level"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SaveFirstEnterLevelValue(int level, string value)
    {
        // Stores the caller's text unchanged, with no hashing; the load methods return the same
        // text.
        if (FirstEnterLevelList == null)
        {
            StartLoad();
        }
        string attribute = GetLvNameWithIndex(level);
        FirstEnterLevelList[attribute] = value;
        return true;
    }

    /// <summary>
    /// 是否第一次通关
    /// </summary>
    /// <param name="level"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SaveFirstFinishLevelValue(int level, string value)
    {
        if (FirstFinishLevelList == null)
        {
            StartLoad();
        }
        string attribute = GetLvNameWithIndex(level);
        FirstFinishLevelList[attribute] = value;
        return true;
    }

    /// <summary>
    /// 是否第一次点击关卡
    /// </summary>
    /// <param name="level"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SaveFirstClickLevelValue(int level, string value)
    {
        if (FirstClickLevelList == null)
        {
            StartLoad();
        }
        string attribute = GetLvNameWithIndex(level);
        FirstClickLevelList[attribute] = value;
        return true;
    }
    #endregion

    #region 存档4,设置数据
    private static void ReadSettingDataTxt()
    {
        //　Application.persistentDataPath
        string dataOut = dataOutXmlPath + "SettingData.xml";
        //　Application.streamingAssetsPath
        string inner = streamXmlPath + "SettingData.xml";
        if (!File.Exists(dataOut))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(inner);
                float time = 0;
                time = Time.realtimeSinceStartup;
                while (!www.isDone)
                {
                    if (Time.realtimeSinceStartup - time > inveral)
                    {
                        Debuger.LogWarning("下载本地数据失败");
                        return;
                    }
                }
                if (www.error != null)
                {
                    Debuger.Log("www.error=" + www.error);
                    return;
                }
                File.WriteAllBytes(dataOut, www.bytes);
                Debuger.Log("读取本地文本完成");
            }
            else
            {
                File.Copy(inner, dataOut, true);
            }
        }
    }

    private static void LoadSettingDataXML()
    {
        // Reads each child of Root by name, removing CRLF before the conversion. Convert.ToBoolean
        // accepts "True" or "False" in any case and throws on other text. A Language of
        // "SystemLanguage" lets LTLocalization choose; any other text is mapped through
        // GetLanguageEnum.
        string path = dataOutXmlPath + "SettingData.xml";
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(path);
        XmlNode root = xmlDoc.SelectSingleNode("Root");
        XmlNodeList nodeList = root.ChildNodes;
        XmlElement ele = null;
        for (int i = 0; i < nodeList.Count; i++)
        {
            ele = (XmlElement)nodeList[i];
            switch (ele.Name)
            {
                case "UnAdvert":
                    string unAdvertString = ele.FirstChild.Value.Replace("\r\n", string.Empty);
                    unAdvert = Convert.ToBoolean(unAdvertString);
                    break;
                case "UnMusic":
                    string unMusicString = ele.FirstChild.Value.Replace("\r\n", string.Empty);
                    unMusic = Convert.ToBoolean(unMusicString);
                    break;
                case "UnVoise":
                    string unVoiseString = ele.FirstChild.Value.Replace("\r\n", string.Empty);
                    unVoise = Convert.ToBoolean(unVoiseString);
                    break;
                case "UnShake":
                    string unShakeString = ele.FirstChild.Value.Replace("\r\n", string.Empty);
                    unShake = Convert.ToBoolean(unShakeString);
                    break;
                case "Language":
                    string language = ele.FirstChild.Value.Replace("\r\n", string.Empty);
                    if (language.Equals("SystemLanguage"))
                    {
                        LTLocalization.Init();
                    }
                    else
                    {
                        SystemLanguage sl = LTLocalization.GetLanguageEnum(language);
                        LTLocalization.ManualSetLanguage(sl);
                    }

                    break;
                case "ControlType":
                    string control = ele.FirstChild.Value.Replace("\r\n", string.Empty);
                    cType = (ControlType)Int32.Parse(control);
                    break;
                case "CameraType":
                    string camera = ele.FirstChild.Value.Replace("\r\n", string.Empty);
                    cameraType = (CameraType)Int32.Parse(camera);
                    break;
            }
        }
        // A file without a ControlType element leaves cType at Default. An element with text "1"
        // is then appended and saved, and memory is set to Click. CameraType is handled the same
        // way, with "0" and Auto.
        if (cType == ControlType.Default)
        {
            XmlElement xe = xmlDoc.CreateElement("ControlType");
            XmlNode singleNode = xe;
            root.AppendChild(singleNode);
            singleNode.InnerText = "1";
            xmlDoc.Save(path);
            cType = ControlType.Click;
        }
        if (cameraType == CameraType.Default)
        {
            XmlElement xe = xmlDoc.CreateElement("CameraType");
            XmlNode singleNode = xe;
            root.AppendChild(singleNode);
            singleNode.InnerText = "0";
            xmlDoc.Save(path);
            cameraType = CameraType.Auto;
        }
    }

    public static void WriteSettingXML()
    {
        // Writes the current settings into the existing elements of SettingData.xml. A missing
        // Language element is created with "EN". Because ChildNodes is a live list, the loop then
        // reaches the new element and replaces its text with the current language.
        string path = dataOutXmlPath + "SettingData.xml";
        if (File.Exists(path))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodeList = doc.SelectSingleNode("Root").ChildNodes;

            XmlElement root = (XmlElement)doc.SelectSingleNode("Root");

            XmlElement xle = (XmlElement)root.GetElementsByTagName("Language")[0];

            if (xle == null)
            {
                xle = doc.CreateElement("Language");
                XmlText xt = doc.CreateTextNode("EN");
                xle.AppendChild(xt);
                root.AppendChild(xle);
            }

            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlElement e = (XmlElement)nodeList[i];
                string name = e.Name;
                switch (name)
                {
                    case "UnAdvert":
                        e.FirstChild.Value = unAdvert.ToString();
                        break;
                    case "UnMusic":
                        e.FirstChild.Value = unMusic.ToString();
                        break;
                    case "UnVoise":
                        e.FirstChild.Value = unVoise.ToString();
                        break;
                    case "UnShake":
                        e.FirstChild.Value = unShake.ToString();
                        break;
                    case "Language":
                        string currentLan = LTLocalization.GetCurrentLangauage();
                        e.FirstChild.Value = currentLan;
                        break;
                    case "ControlType":
                        e.FirstChild.Value = ((int)(cType)).ToString();
                        break;
                    case "CameraType":
                        e.FirstChild.Value = ((int)(cameraType)).ToString();
                        break;
                }
            }
            doc.Save(path);
        }
    }

    public static bool IsUnAvert()
    {
        // Getters return the values last loaded or set; none of them reads the file.
        return unAdvert;
    }

    public static bool IsUnVoise()
    {
        return unVoise;
    }

    public static bool IsUnMusic()
    {
        return unMusic;
    }

    public static bool IsUnShake()
    {
        return unShake;
    }

    public static ControlType GetControlType()
    {
        return cType;
    }

    public static CameraType GetCameraType()
    {
        return cameraType;
    }

    public static void SetUnAvert(bool value = false)
    {
        // The setters change memory only; WriteSettingXML persists them.
        unAdvert = value;
    }

    public static void SetUnVoise(bool value = false)
    {
        unVoise = value;
    }

    public static void SetUnMusic(bool value = false)
    {
        unMusic = value;
    }

    public static void SetUnShake(bool value = false)
    {
        unShake = value;
    }

    public static void SetLanguage(SystemLanguage la)
    {
    }

    public static void SetControlType(ControlType type)
    {
        cType = type;
    }

    public static void SetCameralType(CameraType type)
    {
        cameraType = type;
    }

    public static string GetLvNameWithIndex(int index)
    {
        // Maps a zero-based index to an attribute name: 0 to 22 give "Level1" to "Level23", 98 and
        // 99 give "Level1", and any other index gives "Level" followed by the index itself, so 30
        // gives "Level30".
        switch (index)
        {
            case 0:
                return "Level1";
            case 1:
                return "Level2";
            case 2:
                return "Level3";
            case 3:
                return "Level4";
            case 4:
                return "Level5";
            case 5:
                return "Level6";
            case 6:
                return "Level7";
            case 7:
                return "Level8";
            case 8:
                return "Level9";
            case 9:
                return "Level10";
            case 10:
                return "Level11";
            case 11:
                return "Level12";
            case 12:
                return "Level13";
            case 13:
                return "Level14";
            case 14:
                return "Level15";
            case 15:
                return "Level16";
            case 16:
                return "Level17";
            case 17:
                return "Level18";
            case 18:
                return "Level19";
            case 19:
                return "Level20";
            case 20:
                return "Level21";
            case 21:
                return "Level22";
            case 22:
                Debug.Log("LoadLevel 23");
                return "Level23";
            case 98:
                Debug.Log("LoadLevel 98");
                return "Level1";
            case 99:
                Debug.Log("LoadLevel 99");
                return "Level1";
            default:
                Debug.Log("LoadLevel " + index);
                return "Level" + (index);
        }
    }
    #endregion

    private static string MD5BC(string value, string tag, string type)
    {
        // In the Windows and macOS editors, returns value and type joined, with no hashing and no
        // tag, for example "1Level3". On other platforms it reverses type, appends it after value
        // and tag, and hashes the result. Example: value "250", tag "42", type "Gold" hashes
        // "25042dloG".
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            return value + type;
        }
        char[] charArray = type.ToCharArray();
        Array.Reverse(charArray);
        type = new string(charArray);
        string account = value.ToString() + tag.ToString() + type;
        string temp = MD5Operction(account);
        return temp;
    }

    private static string MD5Operction(string password)
    {
        // Computes the MD5 of the UTF-8 text and writes each byte as uppercase hex with no zero
        // padding. A byte 0x0A adds "A", so the result can be shorter than 32 characters. Stored
        // values match only strings produced by this same routine.
        string passWord = password;
        string pwd = string.Empty;
        MD5 md5 = MD5.Create();
        byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(passWord));
        for (int i = 0; i < s.Length; i++)
        {
            pwd = pwd + s[i].ToString("X");
        }

        return pwd;
    }

    private static void CreateWithStream(string sb, string path)
    {
        //获取文件数据流然后把路径读取出来放在数组中
        string[] vs = sb.Split(',');
        byte[] buf = new byte[vs.Length];
        for (int i = 0; i < vs.Length; i++)
        {
            buf[i] = byte.Parse(vs[i]);
        }
        string dataOut = dataOutXmlPath + path;
        File.WriteAllBytes(dataOut, buf);
    }
}
