using System.Collections.Generic;
using System.Text;
using System;

//数据统计事件
public class TrackEvent
{
    private static TrackEvent instance;

    public static TrackEvent Instance
    {
        get
        {
            if (instance == null)
                instance = new TrackEvent();
            return instance;
        }
    }
    Dictionary<string, string> dict = new Dictionary<string, string>();

    #region 统计事件集合
    /// <summary>
    /// 通关信息等级信息 random，event, array
    /// </summary>
    public void TrackLevelInfo(int level, GameDifficulty difficulty, int state)
    {
        switch (state)
        {
            case 0:
                {
                    SDKInterface.Instance().TrackTokenLevelInfo(TrackToken.LevelStart, level, difficulty);
                }
                break;
            case 1:
                {
                    SDKInterface.Instance().TrackTokenLevelInfo(TrackToken.LevelEnd, level, difficulty);
                }
                break;
            case 2:
                {
                    SDKInterface.Instance().TrackTokenLevelInfo(TrackToken.LevelFail, level, difficulty);
                }
                break;
        }
    }

    /// <summary>
    /// 新手引导信息
    /// </summary>
    /// <param name="index">Index.</param>
    public void TrackGuideInfo(int index)
    {
        dict.Clear();
        dict.Add("Guide", index.ToString());
        SDKInterface.Instance().TrackTokenCount(UMTrackToken.Guide_Sign, dict);
    }

    /// <summary>
    /// 进度信息
    /// </summary>
    /// <param name="token">Token.</param>
    public void TrackProcess(UMTrackToken token, params string[] paramList)
    {
        dict.Clear();
        switch (token)
        {
            case UMTrackToken.Game_Process1:
                {
                    string progress1 = paramList[0];
                    string value = progress1;
                    dict.Add(TrackKey.MaxWave.ToString(), value);
                }
                break;

            case UMTrackToken.Game_Process2:
                {
                    string progress1 = paramList[0];
                    string progress2 = paramList[1];
                    string progress3 = paramList[2];
                    string value = string.Format("{0}~{1}~{2}", progress1, progress2, progress3);
                    dict.Add("value", value);
                }
                break;
        }
        SDKInterface.Instance().TrackTokenCount(token, dict);
    }

    /// <summary>
    /// 计次
    /// </summary>
    /// <param name="token">Token.</param>
    public void TrackCount(UMTrackToken token)
    {
        dict.Clear();
        SDKInterface.Instance().TrackTokenCount(token, dict);
    }

    /// <summary>
    /// 购买
    /// </summary>
    /// <param name="type"></param>
    /// <param name="code"></param>
    /// <param name="price"></param>
    public void TrackPurchase(PurchaseType type, string code, float price = -1.0f)
    {
        dict.Clear();
        dict.Add(TrackKey.PurchaseType.ToString(), type.ToString());
        dict.Add(TrackKey.Price.ToString(), price.ToString());
        dict.Add(TrackKey.Code.ToString(), code);
        dict.Add(TrackKey.MaxStage.ToString(), GetMaxStage());
        dict.Add(TrackKey.MaxWave.ToString(), GetMaxWave());
        dict.Add(TrackKey.TotalTime.ToString(), GetHourFormInstall());

        SDKInterface.Instance().TrackTokenCount(UMTrackToken.Purchase_Buy, dict);
    }

    public void TrackOnShopLeave(int GBCount, int FFCount, int PBCount)
    {
        dict.Clear();
        if (GBCount == 0 && FFCount == 0 && PBCount == 0)
        {
            SDKInterface.Instance().TrackTokenCount(UMTrackToken.Shop_NoBuy, dict);
        }
        else
        {
            string value = string.Format("{0}~{1}~{2}", GBCount, FFCount, PBCount);
            dict.Add("Value", value);
            SDKInterface.Instance().TrackTokenCount(UMTrackToken.Shop_Buy, dict);
        }
    }

    public void TrackOnPromotionPanel(UMTrackToken token, bool isBuy, params string[] parmaList)
    {
        dict.Clear();
        string value = string.Empty;
        if (parmaList.Length > 0)
        {
            StringBuilder str = new StringBuilder();
            str.Append(isBuy.ToString());
            for (int i = 0; i < parmaList.Length; i++)
            {
                str.Append("~");
                str.Append(parmaList[i]);
            }
            value = str.ToString();
        }
        else
        {
            value = isBuy.ToString();
        }

        dict.Add("Value", value);
        SDKInterface.Instance().TrackTokenCount(token, dict);
    }

    public void TrackReinforceShopItem(bool isBuy, int level, int round, GameDifficulty diff)
    {
        dict.Clear();
        string value = isBuy.ToString() + "~Round" + round.ToString();
        dict.Add(GetKeyName(level, diff), value);
        SDKInterface.Instance().TrackTokenCount(UMTrackToken.Shop_Use_New, dict);
    }

    /// <summary>
    /// 点击星球上锁
    /// </summary>
    /// <param name="token"></param>
    /// <param name="buy"></param>
    public void TrackOnStarUnlock(UMTrackToken token, string levelName, bool buy, int targetValue, int currGoldValue)
    {
        dict.Clear();
        int count = currGoldValue / 500;
        int beyond = count * 500;
        string value = string.Format("{0}~{1}~{2}", buy, targetValue, beyond);
        dict.Add(levelName, value);
        SDKInterface.Instance().TrackTokenCount(token, dict);
    }

    /// <summary>
    /// 商店某项物品使用情况
    /// </summary>
    /// <param name="type"></param>
    public void TrackShopItem(ShopItemType type, int level, int round, GameDifficulty diff)
    {
        dict.Clear();
        string value = type.ToString() + "~Round" + round.ToString();
        dict.Add(GetKeyName(level, diff), value);
        SDKInterface.Instance().TrackTokenCount(UMTrackToken.Shop_Use_New, dict);
    }

    /// <summary>
    /// 建造过的塔或者技能情况
    /// </summary>
    /// <param name="type"></param>
    public void TrackBuildItem(ItemName type, int level, int round, GameDifficulty diff)
    {
        dict.Clear();
        string value = type.ToString() + "~Round" + round.ToString();
        dict.Add(GetKeyName(level, diff), value);
        SDKInterface.Instance().TrackTokenCount(UMTrackToken.Build_Use_New, dict);
    }

    /// <summary>
    /// 塔的选择信息
    /// </summary>
    public void TrackTowerSelection(int level, GameDifficulty diff)
    {
        Dictionary<ItemName, string> dict1 = XmlOperation.LoadSeletionBuildInfo();
        List<int> indexList = new List<int>();
        BuildLvDataHolder holder = JsonOperation.ReadBuildLvData();
        foreach (string item in dict1.Values)
        {
            if (!item.Equals("Null"))
            {
                ItemName name = (ItemName)Enum.Parse(typeof(ItemName), item);
                indexList.Add(holder.GetItemIndex(name));
            }
        }
        indexList.Sort();

        for (int i = 0; i < 5; i++)
        {
            if (indexList.Count <= i)
            {
                indexList.Add(0);
            }
        }
        string value = string.Format("{0}~{1}~{2}~{3}~{4}",
            indexList[0].ToString().PadLeft(2, '0'),
            indexList[1].ToString().PadLeft(2, '0'),
            indexList[2].ToString().PadLeft(2, '0'),
            indexList[3].ToString().PadLeft(2, '0'),
            indexList[4].ToString().PadLeft(2, '0')
            );

        dict.Clear();
        dict.Add(GetKeyName(level, diff), value);
        SDKInterface.Instance().TrackTokenCount(UMTrackToken.TowerSelection, dict);
    }

    /// <summary>
    /// 技能的选择信息
    /// </summary>
    public void TrackSkillSelection(int level, GameDifficulty diff)
    {
        SkillDescrHolder holder = JsonOperation.ReadSkillDescrHolder();
        Dictionary<ItemName, string> skillInfo = XmlOperation.LoadSeletionSkillInfo();
        List<int> indexList = new List<int>();
        if (!skillInfo[ItemName.Skill0].Equals("Null"))
        {
            ItemName info = (ItemName)Enum.Parse(typeof(ItemName), skillInfo[ItemName.Skill0]);
            indexList.Add(holder.GetSkillIndex(info));
        }
        if (!skillInfo[ItemName.Skill1].Equals("Null"))
        {
            ItemName info = (ItemName)Enum.Parse(typeof(ItemName), skillInfo[ItemName.Skill1]);
            indexList.Add(holder.GetSkillIndex(info));
        }

        indexList.Sort();

        for (int i = 0; i < 2; i++)
        {
            if (indexList.Count <= i)
            {
                indexList.Add(0);
            }
        }

        string value = string.Format("{0}~{1}",
            indexList[0].ToString().PadLeft(2, '0'),
             indexList[1].ToString().PadLeft(2, '0')
                              );
        dict.Clear();
        dict.Add(GetKeyName(level, diff), value);
        SDKInterface.Instance().TrackTokenCount(UMTrackToken.SkillSelection, dict);
    }
    #endregion

    #region 推广
    //#1,2,3三个通道数据
    /// <summary>
    /// 统计自己内部推广的数据
    /// </summary>
    public bool LoginInfo()
    {
#if UNITY_ANDROID
        bool firstLogin = XmlOperation.GetPromotionData(PromotionData.FirstEnterGame) == 0;
        if (firstLogin)
        {
            PointEnter();
            XmlOperation.SavePromotionData(PromotionData.FirstEnterGame, 1, true);
        }

        DateTime lastLoginDate = XmlOperation.GetLastLoginDate();
        DateTime firstRunDate = XmlOperation.GetFirstRunDate();
        DateTime currTime = System.DateTime.Now;
        System.TimeSpan timeSpan = currTime - lastLoginDate;
        int loginforValue = XmlOperation.GetPromotionData(PromotionData.LoginForCount);

        bool isNewDay = lastLoginDate.Day != currTime.Day || timeSpan.TotalDays >= 1.0f;
        if (isNewDay || firstLogin)
        {
            MonitorData.Instance.IsNewDay = true;
        }

        if (isNewDay)
        {
            int rententionSendValue = XmlOperation.GetPromotionData(PromotionData.RententionSendValue);
            System.TimeSpan firstRunTime = currTime - firstRunDate;


            if (rententionSendValue < MonitorData.Instance.Rentention1Day)
            {
                PointRententionSendDay(MonitorData.Instance.Rentention1Day);
                XmlOperation.SavePromotionData(PromotionData.RententionSendValue, MonitorData.Instance.Rentention1Day, true);
            }

            if (rententionSendValue < MonitorData.Instance.Rentention3Day && firstRunTime.TotalDays >= MonitorData.Instance.Rentention3Day)
            {
                PointRententionSendDay(MonitorData.Instance.Rentention3Day);
                XmlOperation.SavePromotionData(PromotionData.RententionSendValue, MonitorData.Instance.Rentention3Day, true);
            }

            if (rententionSendValue < MonitorData.Instance.Rentention7Day && firstRunTime.TotalDays >= MonitorData.Instance.Rentention7Day)
            {
                PointRententionSendDay(MonitorData.Instance.Rentention7Day);
                XmlOperation.SavePromotionData(PromotionData.RententionSendValue, MonitorData.Instance.Rentention7Day, true);

            }

            if (timeSpan.TotalHours <= 24)
            {
                loginforValue += 1;
                if (loginforValue == MonitorData.Instance.Loginfor1Day)
                {
                    PointLoginforSendDay(MonitorData.Instance.Loginfor1Day);
                }

                if (loginforValue == MonitorData.Instance.Loginfor3Day)
                {
                    PointLoginforSendDay(MonitorData.Instance.Rentention3Day);
                }

                if (loginforValue == MonitorData.Instance.Loginfor7Day)
                {
                    PointLoginforSendDay(MonitorData.Instance.Rentention7Day);
                }
                XmlOperation.SavePromotionData(PromotionData.LoginForCount, loginforValue, true);
            }
            else if (timeSpan.TotalHours > 24)
            {
                XmlOperation.SavePromotionData(PromotionData.LoginForCount, 0, true);
            }
        }

        XmlOperation.SaveLoginDate();
        return firstLogin;
#else
        return false;
#endif
    }
    /// <summary>
    /// 刷新隔天信息
    /// </summary>
    /// <returns></returns>
    public bool UpdateLoginInfo()
    {
#if UNITY_ANDROID
        DateTime lastLoginDate = XmlOperation.GetLastLoginDate();
        DateTime firstRunDate = XmlOperation.GetFirstRunDate();
        DateTime currTime = System.DateTime.Now;
        System.TimeSpan timeSpan = currTime - lastLoginDate;
        int loginforValue = XmlOperation.GetPromotionData(PromotionData.LoginForCount);

        bool isNewDay = lastLoginDate.Day != currTime.Day || timeSpan.TotalDays >= 1.0f;
        MonitorData.Instance.IsNewDay = isNewDay;
        if (isNewDay)
        {
            int rententionSendValue = XmlOperation.GetPromotionData(PromotionData.RententionSendValue);
            System.TimeSpan firstRunTime = currTime - firstRunDate;


            if (rententionSendValue < MonitorData.Instance.Rentention1Day)
            {
                PointRententionSendDay(MonitorData.Instance.Rentention1Day);
                XmlOperation.SavePromotionData(PromotionData.RententionSendValue, MonitorData.Instance.Rentention1Day, true);
            }

            if (rententionSendValue < MonitorData.Instance.Rentention3Day && firstRunTime.TotalDays >= MonitorData.Instance.Rentention3Day)
            {
                PointRententionSendDay(MonitorData.Instance.Rentention3Day);
                XmlOperation.SavePromotionData(PromotionData.RententionSendValue, MonitorData.Instance.Rentention3Day, true);
            }

            if (rententionSendValue < MonitorData.Instance.Rentention7Day && firstRunTime.TotalDays >= MonitorData.Instance.Rentention7Day)
            {
                PointRententionSendDay(MonitorData.Instance.Rentention7Day);
                XmlOperation.SavePromotionData(PromotionData.RententionSendValue, MonitorData.Instance.Rentention7Day, true);

            }

            if (timeSpan.TotalHours <= 24)
            {
                loginforValue += 1;
                if (loginforValue == MonitorData.Instance.Loginfor1Day)
                {
                    PointLoginforSendDay(MonitorData.Instance.Loginfor1Day);
                }

                if (loginforValue == MonitorData.Instance.Loginfor3Day)
                {
                    PointLoginforSendDay(MonitorData.Instance.Rentention3Day);
                }

                if (loginforValue == MonitorData.Instance.Loginfor7Day)
                {
                    PointLoginforSendDay(MonitorData.Instance.Rentention7Day);
                }
                XmlOperation.SavePromotionData(PromotionData.LoginForCount, loginforValue, true);
            }
        }
        XmlOperation.SaveLoginDate();
        return isNewDay;
#else
        return false;
#endif

    }
    #endregion

    #region adjust Token
    /// <summary>
    /// 推广打开商店购买商品
    /// </summary>
    /// <param name="type"></param>
    public void PointShopItemBuy(ShopItemType type)
    {
        string ev = string.Empty;
        switch (type)
        {
            case ShopItemType.GreenBean:
                ev = "1udmka";
                break;
            case ShopItemType.TheFrostFalls:
                ev = "l2kyo2";
                break;
            case ShopItemType.PowerfulBean:
                ev = "ugv6bi";
                break;
        }
        SDKInterface.Instance().ADJustEvent(ev);

        switch (type)
        {
            case ShopItemType.GreenBean:
                ev = "t02kxx";
                break;
            case ShopItemType.TheFrostFalls:
                ev = "kwvk4z";
                break;
            case ShopItemType.PowerfulBean:
                ev = "kao9z1";
                break;
        }
        SDKInterface.Instance().ADJustEvent(ev);
    }
    /// <summary>
    /// 推广页面购买Coins点
    /// </summary>
    /// <param name="type"></param>
    public void PointCoinsBuy(int type)
    {
        string ev = string.Empty;
        switch (type)
        {
            case 1:
                ev = "mk7016";
                break;
            case 2:
                ev = "t153d1";
                break;
            case 3:
                ev = "xhddhi";
                break;
        }
        SDKInterface.Instance().ADJustEvent(ev);
        switch (type)
        {
            case 1:
                ev = "co3nj6";
                break;
            case 2:
                ev = "3wzz90";
                break;
            case 3:
                ev = "mnrr2h";
                break;
        }
        SDKInterface.Instance().ADJustEvent(ev);
    }
    /// <summary>
    /// 新手引导
    /// </summary>
    /// <param name="type"></param>
    public void PointGuide(int type)
    {
        string ev = string.Empty;
        switch (type)
        {
            case 1:
                ev = "n6vqrg";
                break;
            case 2:
                ev = "j0no3n";
                break;
        }
        SDKInterface.Instance().ADJustEvent(ev);
    }
    /// <summary>
    /// 首次进入游戏
    /// </summary>
    public void PointEnter()
    {
        string ev = "kw075k";
        SDKInterface.Instance().ADJustEvent(ev);
    }
    /// <summary>
    /// 关卡开始游戏--第一关
    /// </summary>
    /// <param name="lvIndex"></param>
    public void PointLvStart(int lvIndex)
    {
        string ev = string.Empty;
        switch (lvIndex)
        {
            case 1:
                ev = "b81dp2";//easy
                SDKInterface.Instance().ADJustEvent(ev);
                ev = "dlj102";//stage
                SDKInterface.Instance().ADJustEvent(ev);
                break;
            case 2:
                ev = "hsi76h";//easy
                SDKInterface.Instance().ADJustEvent(ev);
                ev = "w95tep";//stage
                SDKInterface.Instance().ADJustEvent(ev);
                break;
            case 3:
                ev = "gzqrka";//easy
                SDKInterface.Instance().ADJustEvent(ev);
                ev = "5pj7sq";//stage
                SDKInterface.Instance().ADJustEvent(ev);
                break;
        }
    }
    public void PointLvFail(int lvIndex)
    {
        string ev = string.Empty;
        switch (lvIndex)
        {
            case 1:
                ev = "3rg0tk";//easy
                SDKInterface.Instance().ADJustEvent(ev);
                ev = "9xs468";//stage
                SDKInterface.Instance().ADJustEvent(ev);
                break;
            case 2:
                ev = "r4gh8a";//easy
                SDKInterface.Instance().ADJustEvent(ev);
                ev = "sgyplm";//stage
                SDKInterface.Instance().ADJustEvent(ev);
                break;
            case 3:
                ev = "gnplu4";//easy
                SDKInterface.Instance().ADJustEvent(ev);
                ev = "eubzk4";//stage
                SDKInterface.Instance().ADJustEvent(ev);
                break;
        }
    }
    public void PointLvCompleted(int lvIndex)
    {
        string ev = string.Empty;
        switch (lvIndex)
        {
            case 1:
                ev = "yr8mmy";//first
                break;
            case 2:
                ev = "d9jbx6";//second
                break;
            case 3:
                ev = "p9s50y";
                break;
            case 4:
                ev = "rdhwjs";
                break;
            case 5:
                ev = "s8thqk";
                break;
            case 6:
                ev = "gk37i0";
                break;
            case 7:
                ev = "22ee4t";
                break;
            case 8:
                ev = "kagx03";
                break;
            case 9:
                ev = "urtqvn";
                break;
            case 10:
                ev = "axykpd";
                break;
            case 11:
                ev = "zh6b76";
                break;
        }
        if (ev != string.Empty)
        {
            SDKInterface.Instance().ADJustEvent(ev);
        }
    }

    public void PointLvPass(int lvIndex)
    {
        string ev = string.Empty;
        switch (lvIndex)
        {
            case 1://LV1 pass
                ev = "p79i97";//easy
                SDKInterface.Instance().ADJustEvent(ev);
                ev = "gp4o5q";//stage
                SDKInterface.Instance().ADJustEvent(ev);
                break;
            case 2://LV2 pass
                ev = "2b1ram";//easy
                SDKInterface.Instance().ADJustEvent(ev);
                ev = "jefwar";//stage
                SDKInterface.Instance().ADJustEvent(ev);
                break;
            case 3://LV3 pass
                ev = "76hig1";//easy
                SDKInterface.Instance().ADJustEvent(ev);
                ev = "zf7kkd";//stage
                SDKInterface.Instance().ADJustEvent(ev);
                break;
        }
    }

    public void PointVideoAD(int count)
    {
        string ev;
        if (count == MonitorData.Instance.VideoPointCount1)
        {
            ev = "u6ecl9";
        }
        else if (count == MonitorData.Instance.VideoPointCount2)
        {
            ev = "u6pmyr";
        }
        else if (count == MonitorData.Instance.VideoPointCount3)
        {
            ev = "22q0jv";
        }
        else
        {
            return;
        }
        SDKInterface.Instance().ADJustEvent(ev);
    }

    public void PointRententionSendDay(int day)
    {
        string ev;
        if (day == MonitorData.Instance.Rentention1Day)
        {
            ev = "f3fe5l";//day1
        }
        else if (day == MonitorData.Instance.Rentention3Day)
        {
            ev = "g8erc7";//day3
        }
        else if (day == MonitorData.Instance.Rentention7Day)
        {
            ev = "1rpg8q";//day7
        }
        else
        {
            return;
        }
        SDKInterface.Instance().ADJustEvent(ev);
    }

    public void PointLoginforSendDay(int day)
    {
        string ev;
        if (day == MonitorData.Instance.Loginfor1Day)
        {
            ev = "argp8w";//day1
        }
        else if (day == MonitorData.Instance.Loginfor3Day)
        {
            ev = "hqt0vu";//day3
        }
        else if (day == MonitorData.Instance.Loginfor7Day)
        {
            ev = "p5hd1m";//day7
        }
        else
        {
            return;
        }
        SDKInterface.Instance().ADJustEvent(ev);
    }

    public void PointShunt1(int key)
    {
        string ev = string.Empty;
        switch (key)
        {
            case 1:
                ev = "3ex7of";
                break;
            case 2:
                ev = "dh2p6n";
                break;
            case 3:
                ev = "xlpupn";
                break;
        }
        SDKInterface.Instance().ADJustEvent(ev);
    }

    #endregion
    #region Internal
    /// <summary>
    /// 获得最大关卡
    /// </summary>
    string GetMaxStage()
    {
        int maxLevel = 11;
        for (int i = 11; i >= 0; i--)
        {
            int value = XmlOperation.LoadUnlockLevelValue(i);
            if (value > 0)
            {
                maxLevel = i;
                break;
            }
        }
        return maxLevel.ToString();
    }
    /// <summary>
    /// 获得最大波数
    /// </summary>
    /// <returns></returns>
    string GetMaxWave()
    {
        int count = XmlOperation.LoadHeroInfoData()[HeroInfomationType.MaxWave];
        return count.ToString();
    }
    /// <summary>
    /// 获得安装的时间
    /// </summary>
    /// <returns></returns>
    string GetHourFormInstall()
    {
        DateTime currDate = System.DateTime.Now;
        DateTime firstDate = XmlOperation.GetFirstRunDate();
        TimeSpan sp = currDate - firstDate;
        return ((int)sp.TotalHours).ToString();
    }

    string GetKeyName(int level, GameDifficulty diff)
    {
        string diffName = string.Empty;
        switch (diff)
        {
            case GameDifficulty.easy:
                diffName = "Easy";
                break;
            case GameDifficulty.normal:
                diffName = "Stage";
                break;
            case GameDifficulty.challenge:
                diffName = "Challege";
                break;
        }

        string lvName = level.ToString().PadLeft(2, '0');
        diffName += lvName;
        return diffName;
    }
    #endregion
}
