/*
 * A lazily created singleton that keeps a test toggle across scenes: the first read of Instance
 * builds a GameObject, adds this component and registers it for the global Test message. Each Test
 * message flips isTest, then rewrites the Interval entries of WeaponGun and TreasureBox in the
 * shop item data and shows or hides the homepage button image to match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestMode : MonoBehaviour, IMsgReceiver
{
    private static TestMode instance;
    public static TestMode Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject ins = new GameObject("Test");
                instance = ins.AddComponent<TestMode>();
                instance.Init();
            }
            return instance;
        }
    }
    public bool isTest = false;
    private Image image;

    private void Init()
    {
        DontDestroyOnLoad(gameObject);
        instance = this;
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.Test, OnTestButtonClick);
    }
    private void OnTestButtonClick(params object[] paramList)
    {
        isTest = !isTest;
        SetCoolDown(isTest);
        SetImage(isTest);
    }
    private void SetImage(bool t)
    {
        if (image == null)
        {
            // The button image is found by scene path on first use and cached after that.
            image = GameObject.Find("Homepage/Button").GetComponent<Image>();
        }
        if (t)
        {
            image.color = Color.white;
        }
        else
        {
            // Fully transparent white hides the image without disabling it.
            image.color = new Color(1, 1, 1, 0);
        }
    }
    private void SetCoolDown(bool t)
    {
        Dictionary<string, Dictionary<ShopItemDataType, string>> data = JsonOperation.ReadShopItemJson(false);
        if (t)
        {
            data["WeaponGun"][ShopItemDataType.Interval] = "2";
            data["TreasureBox"][ShopItemDataType.Interval] = "2";
        }
        else
        {
            // Both entries are restored from TreasureBox's Interval in the data read with true, so
            // WeaponGun takes that same value.
            string oldCoolDown = JsonOperation.ReadShopItemJson(true)["TreasureBox"][ShopItemDataType.Interval];

            data["WeaponGun"][ShopItemDataType.Interval] = oldCoolDown;
            data["TreasureBox"][ShopItemDataType.Interval] = oldCoolDown;
        }
    }
}
