/*
 * Shows one consumable shop item's stock and cooldown and turns a press into a use request. Init
 * reads the stock for shopItemType and registers four global messages and two InputManager pointer
 * actions; OnDestroy removes the messages. A release broadcasts UseShopItem, but the stock only
 * drops when a ShopItemConsumption message for this type arrives, which also starts the radial
 * cooldown that Update drains. At zero stock the item enters PayMode, where a click opens the
 * payment window instead. AddCount, AddCountFormFindAtScene or a UseForPlayerPay message take it
 * out of PayMode again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ShopItem : MonoBehaviour,IMsgReceiver, IMsgSender, IPointerDownHandler, IPointerUpHandler {
    public GameUIShopItemWindow window;

    public Image mask;
    public Text text;
    
    public int count;
    public ShopItemType shopItemType;

    /// <summary>
    /// Blocks use while the shake tween runs, or after an UnAllowedClick message of type 1 or 2.
    /// </summary>
    private bool unAllowedClick;
    /// <summary>
    /// Seconds of cooldown left; exactly 0 means ready, and OnClick tests for that exact value.
    /// </summary>
    private float fillDealt;
    /// <summary>
    /// Full cooldown length, used as the divisor for the mask fill.
    /// </summary>
    private float duration;
    private bool PayMode;
    private Combat samCom;
	// Use this for initialization
	public void Init (GameUIShopItemWindow w,Dictionary<ShopItemType,int> data,Combat samCombat) {
        ReceiveMessage();
        window = w;
        // Indexing throws KeyNotFoundException when shopItemType has no entry; a zero or negative
        // stock is clamped to 0 and puts the item in PayMode.
        count = data[shopItemType];
        if (count <= 0)
        {
            count = 0;
            PayMode = true;

            // In PayMode the label reads "0" when Commingsoon is set and "+" otherwise;
            // OnShopItemConsumption uses the same rule.
            if (MonitorData.Instance.Commingsoon)
            {
                LTLocalization.SetText(text, "0");
            }
            else
            {
                LTLocalization.SetText(text, "+");
            }
        }
        else
        {
            LTLocalization.SetText(text, count.ToString());
        }
		
        samCom = samCombat;
        //监听输入事件
        InputManager.Instance.AddUINormalAction(InputType.Fire1Down,gameObject,DisplayInfo); 
        // Press shows the item info and release tries to use it; the pointer handlers below only
        // publish this object and the event data on InputManager.
        InputManager.Instance.AddUINormalAction(InputType.Fire1Up, gameObject, OnClick);
    }
	
	// Update is called once per frame
	void Update () {
		// Drains the cooldown each frame: with cd 5, after 2 s fillDealt is 3 and the fill is 0.6;
		// at or below zero both are set to exactly 0, which stops the countdown and lets OnClick
		// pass.
		if(fillDealt!=0)
        {
            fillDealt -= Time.deltaTime;
			mask.fillAmount = fillDealt/duration;

            if (fillDealt <= 0)
            {
                fillDealt = 0;
				mask.fillAmount = 0;
            } 
        }
	}

    private void OnDestroy()
    {
        UnReceiveMessage();
    }

    /// <summary>
    /// Raises the pointer down event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnPointerDown(PointerEventData eventData)
    {
        InputManager.Instance.CurrentSelectedGameObject = gameObject;
        InputManager.Instance.EventData = eventData;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        InputManager.Instance.CurrentSelectedGameObject = gameObject;
        InputManager.Instance.EventData = eventData;
    }

    void OnClick(PointerEventData eventData)
    {
        // In PayMode a click never uses the item; it opens the pay window only when Commingsoon is
        // off and an SDK is present, and otherwise does nothing.
        if (PayMode)
        {
            //跳转支付界面
            if (!MonitorData.Instance.Commingsoon)
            {
                if (!SDKInterface.Instance().NoSDK)
                {
                    GameUIShopItemWindow.instance.SetPayWindow(shopItemType);
                }
            }
           
            return;
        }

        // Use requires no click lock, a finished cooldown, a samCom health other than 0 and a
        // running level.
        if (!unAllowedClick &&
            fillDealt == 0 &&
            samCom.Health != 0 &&
            LevelManager.instance.IsRunning)
        {
            // Any build selection is dropped and CancelBuild is broadcast before the item-specific
            // checks.
            BuildManager.Instance.CurrBuildName = null;
            QMsgDispatcher.SendGlobalMsg(this, MsgName.CancelBuild);
            // Shake locks clicks for 1.2 s even when a check below then returns without using the
            // item.
            Shake();
            //当带娜血满的时候
            if (shopItemType == ShopItemType.GreenBean
                && samCom.Health >= samCom.OrigiHealth)
            {
                return;
            }

            // TheFrostFalls is refused when the level has no enemy list or the list is empty.
            if (shopItemType == ShopItemType.TheFrostFalls)
            {
                if (LevelManager.instance.Enemies == null ||
                    LevelManager.instance.Enemies.Count == 0)
                {
                    return;
                }
            }
            NormalUse();
        }
    }

    private void DisplayInfo(PointerEventData eventData)
    {
        QMsgDispatcher.SendGlobalMsg(this, MsgName.DisplayShopIconInfo, gameObject.name);     
    }

    private void NormalUse()
    {
        // Only announces the use; count decreases in OnShopItemConsumption when a matching
        // ShopItemConsumption message arrives.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.UseShopItem, this.shopItemType);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.UseShopItem, shopItemType.ToString());
    }

    void OnPay(object[] paramList)
    {
        // The message parameters are not read, so every registered item adds one to its stock per
        // UseForPlayerPay message.
        AddCount();
    }

    //任务奖励中添加这里
    //已经支付成功
    public void AddCountFormFindAtScene(ShopItemType type,int value = 1)
    {
        // Only the matching item reacts; a count of exactly 0 leaves PayMode before value is
        // added, so 0 plus the default 1 shows "1".
        if (type != shopItemType)
        {
            return;
        }
        if (count == 0)
        {
            this.PayMode = false; ;
        }

        count += value;

        LTLocalization.SetText(text, string.Format("{0}",count.ToString()));
    }

    //购买道具检查更新
    public void AddCount()
    {
        if (count == 0)
        {
            this.PayMode = false;
        }

        // After the increment the count is raised to at least 1.
        count++;
        if (count <= 0)
        {
            count = 1;
        }
        LTLocalization.SetText(text, string.Format("{0}",count.ToString()));
    }

    void Shake()
    {
        unAllowedClick = true;
        Vector3 initpos = transform.localPosition;
        // Shakes the local position for 1.2 s with strength 8; the completion callback clears the
        // click lock.
        Tweener tween = transform.DOShakePosition(1.2f, 8);
        tween.OnComplete(() => { if(this.transform!=null){ unAllowedClick = false; } });
    }

    void OnShopItemConsumption(object[] paramList)
    {
        // Expects paramList[0] to be a ShopItemType and paramList[1] a boxed float; other types
        // make these casts throw InvalidCastException.
        ShopItemType type = (ShopItemType)paramList[0];
        float cd = (float)paramList[1];

        if (type == shopItemType)
        {
            count -= 1;
            // Each consumption costs one and restarts the cooldown: 1 becomes 0 and switches to
            // PayMode, while 3 becomes 2 and shows "2".
            if (count<=0)
            {
                fillDealt = cd;
                duration = cd;
                mask.fillAmount = 1;
                count = 0;
                this.PayMode = true;

                if (MonitorData.Instance.Commingsoon)
                {
                    LTLocalization.SetText(text, "0");
                }
                else
                {
                    LTLocalization.SetText(text, "+");
                }
            }
            else if(count > 0)
            {
                fillDealt = cd;
                duration = cd;
                mask.fillAmount = 1;
                LTLocalization.SetText(text, string.Format("{0}",count.ToString()));
            }
        } 
    }

    void OnUnAllowedClick(object[] paramList)
    {
        int type = (int)paramList[0];
        // Only types 1 and 2 lock the item; OnAllowedClick releases the lock for the same two
        // types.
        if (type == 1 || type == 2)
        {
            unAllowedClick = true;
        }
    }

    void OnAllowedClick(object[] paramList)
    {
        int type = (int)paramList[0];
        if (type == 1 || type == 2)
        {
            unAllowedClick = false;
        }
    }

    private void ReceiveMessage()
    {
        // Registered in Init and removed in OnDestroy; the message names must match between the
        // two methods.
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.AllowedClick, OnAllowedClick);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.UnAllowedClick, OnUnAllowedClick);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.ShopItemConsumption, OnShopItemConsumption);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.UseForPlayerPay, OnPay);
    }

    private void UnReceiveMessage()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.AllowedClick);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.UnAllowedClick);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.ShopItemConsumption);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.UseForPlayerPay);
    }

    public void OnPointerExit(PointerEventData eventData)
    {

    }
}
