using System;
using UnityEngine;
 
public class Promotion :UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Lazily created on first access of Instance and reused through this static field afterwards.
	/// </summary>
	static private Promotion instance ;
	static public Promotion Instance{
		get{
			if( instance  == null){
				// The component is added to a new GameObject, and DontDestroyOnLoad keeps that
				// object across scene loads, so later accesses return the same component.
				instance  = new GameObject("PurchaseInstance").AddComponent<Promotion>() ;
				DontDestroyOnLoad(instance) ;
			}
			return instance ;
		}
	}
}
public class PromotionDataInstance
{
	/// <summary>
	/// Lazy singleton with a private constructor; every counter it uses is read and written through
	/// XmlOperation under a PromotionData key.
	/// </summary>
	static private PromotionDataInstance instance = null;
	static public PromotionDataInstance Instance{
		get{
			if( instance == null){
				instance = new PromotionDataInstance() ;
			}
			return instance ;
		}
	}
	private PromotionDataInstance(){
	}
	/// <summary>
	/// stageOpenIndex is only read here and saved back unchanged. The total count rises on every
	/// call. When levelIndex matches, the per-stage count rises instead, and reaching
	/// PromotionStageOpenThreshold sets TimeToOpenGift and resets that count; with threshold 3 and
	/// a stored count of 2, the call makes 3 and triggers. Earlier saves pass false and the last
	/// save on each path passes true.
	/// </summary>
	public void  OnOpenStage(int levelIndex){
		int stageOpenIndex = XmlOperation.GetPromotionData(PromotionData.StageOpenIndex) ;
		int currentOpenCount = XmlOperation.GetPromotionData(PromotionData.StageOpenTotal) ;
		currentOpenCount++ ;
		if(  stageOpenIndex == levelIndex)
		{
			int stageOpenCount = XmlOperation.GetPromotionData(PromotionData.StageOpenCount) ;
			stageOpenCount++ ;
			if( stageOpenCount >=  MonitorData.Instance.PromotionStageOpenThreshold   ){
				XmlOperation.SavePromotionData(PromotionData.TimeToOpenGift,1,false) ;
				XmlOperation.SavePromotionData(PromotionData.StageOpenCount,0,false) ;
			}else{
				XmlOperation.SavePromotionData(PromotionData.StageOpenCount,stageOpenCount,false) ;
			}
		}else{
			//超过阈值就存待开启标志 并重新计次
			if( currentOpenCount >= MonitorData.Instance.PromotionStageOpenTotalThreshold ){
				XmlOperation.SavePromotionData(PromotionData.TimeToOpenGift,1,false) ;

				XmlOperation.SavePromotionData(PromotionData.StageOpenTotal,0,false) ;
				XmlOperation.SavePromotionData(PromotionData.StageOpenIndex,stageOpenIndex,false) ;
				XmlOperation.SavePromotionData(PromotionData.StageOpenCount,1,true) ;
				// Returning here skips the saves below, so the total stays at the 0 just stored
				// instead of being overwritten with currentOpenCount.
				return;
			}
		}
		//持久化
		XmlOperation.SavePromotionData(PromotionData.StageOpenIndex,stageOpenIndex,false) ;
		XmlOperation.SavePromotionData(PromotionData.StageOpenTotal,currentOpenCount,true) ;
	}

	//判断是否需要弹出促销礼包
	public bool NeedToDisplayGift(int levelIndex  ){
		if (SDKInterface.Instance ().NoSDK)
						return false;
		if (MonitorData.Instance.Commingsoon )
			return false ;
		// On level 1 the flag is set so this gift appears only once; the early return leaves any
		// pending TimeToOpenGift for a later call.
		if(levelIndex == 1 && XmlOperation.GetPromotionData(PromotionData.FirstGiftOnLv2) == 0 ){
			SaveFirstGiftOnLv2() ;
			return true ;
		}
		// Reading the flag also clears it through ResetGiftFlag, so each trigger from OnOpenStage
		// shows the gift once.
		bool needtoShow = XmlOperation.GetPromotionData(PromotionData.TimeToOpenGift) > 0 ;
		if( needtoShow){
			ResetGiftFlag() ;
		}
		return needtoShow ;
	}
	//判断是否需要弹出促销提示
	public bool NeedToDisplayTips(int levelIndex  ){
		if (MonitorData.Instance.Commingsoon)
			return false ;
		// Tips appear only at stagePayIndexFirst and only once, guarded by the saved flag.
		if(levelIndex == MonitorData.Instance.stagePayIndexFirst   && XmlOperation.GetPromotionData(PromotionData.FirstTipsOnLv4) == 0){
			SaveFirstTipsOnLv4() ;
			return true ;
		}
		return false ;
	}
	//第关卡2 赠送礼包保存
	public void  SaveFirstGiftOnLv2(){
		XmlOperation.SavePromotionData(PromotionData.FirstGiftOnLv2,1,true) ;
	}
	//第五关 赠送大额
	public void  SaveFirstTipsOnLv4(){
		XmlOperation.SavePromotionData(PromotionData.FirstTipsOnLv4,1,true) ;
	}
	//保存付费
	public void  SaveToPayer(string code,float price){
		// Payer is set only the first time, but every call records the purchase code and price.
		if( XmlOperation.GetPromotionData( PromotionData.Payer ) == 0 ){
			XmlOperation.SavePromotionData(PromotionData.Payer,1,false) ;
		}
		XmlOperation.SaveChangePurchaseData(code,price) ;
	}

	//礼包使用标志
	public void  ResetGiftFlag(){
		XmlOperation.SavePromotionData(PromotionData.TimeToOpenGift,0,true) ;
	}
	//判断是否为付费玩家
	public bool IsStagePayer(){
		return XmlOperation.GetPromotionData(PromotionData.PayForStage) == 1 ;
	}
	//保存付费玩家标志
	public  void  SaveToStagePayFlag(){
		if( XmlOperation.GetPromotionData(PromotionData.PayForStage) == 0 ){
			XmlOperation.SavePromotionData(PromotionData.PayForStage,1,true) ;
		}
	}
	//判断是否需要显示关卡内的广告按钮
	public bool CheckVideoButton(){
		return true ;
	}
	//未付费用户拒绝付费
	public void  SaveRefuseToPay(){
		if (XmlOperation.GetPromotionData(PromotionData.RefuseToPay) == 0) {
			XmlOperation.SavePromotionData(PromotionData.RefuseToPay,1,true) ;
		}
	}

	//时间是否到达
	public bool TimeToGetVideo( out int hasBeenSec ,out int hasBeenMin)
	{
		hasBeenSec = 0 ;
		hasBeenMin = 0 ;
		if (MonitorData.Instance.Commingsoon )
		    return  false ;
		DateTime savedData = XmlOperation.GetPromotionVideoDate() ;
		// A default DateTime means no video date is stored; the method returns false with both
		// outputs left at 0.
		if(savedData == default(DateTime))
			return false ;
		DateTime now = DateTime.Now;
		TimeSpan ts1 = now - savedData;
        // Both casts truncate: 90.7 elapsed seconds give hasBeenSec 90 and hasBeenMin 1.
        hasBeenMin = (int)ts1.TotalMinutes ;
		hasBeenSec = (int)ts1.TotalSeconds ;
		return hasBeenMin >= MonitorData.Instance.PromotionVideoIntervalMIn ;
	}
	//获取广告目标时间
	public bool TimeToGetVideo( out DateTime targetTime){
		targetTime = default(DateTime) ;;

		if (MonitorData.Instance.Commingsoon )
			return  false ;
		DateTime savedData = XmlOperation.GetPromotionVideoDate() ;

		// Unlike the other overload, there is no check for a default date; the target is the saved
		// date plus the interval in minutes.
		targetTime = savedData.AddMinutes(MonitorData.Instance.PromotionVideoIntervalMIn) ;

		return  DateTime.Now >= targetTime ;
	}
	//设置下次广告时间 返回下次时间间隔
	public int SetVideoDate(){
		// Both TimeToGetVideo overloads measure from the date stored here.
		XmlOperation.SavePromotionVideoDate() ;
		return MonitorData.Instance.PromotionVideoIntervalMIn ;
	}
}
