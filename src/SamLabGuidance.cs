/*
 * Tutorial version of the tower lab screen. On start it wires a guidance button that starts
 * disabled. A click shows the description and red tip of one fixed tower item, found by scene
 * path, through the base SamLab methods. Going back also destroys this object.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;


/// <summary>
/// 塔防教学界面
/// </summary>
public class SamLabGuidance : SamLab
{

    [SerializeField]
    GameObject guidanceGo;//遮罩物体 加载遮罩框架

    [SerializeField]
    Button guidanceBtn;


    [SerializeField]
    GameObject finger;//手指动画

    ShowMode showMode;

    protected override void Start()
    {

        base.Start();
        // The button starts non-interactable and the click handler disables it again, so each time
        // it is enabled it takes one press.
        guidanceBtn.onClick.AddListener(OnItem3Click);
        guidanceBtn.interactable = false;
        showMode = WorldMap.instance.GetComponent<ShowMode>();
        StartCoroutine(YiledToGuidance());

    }
    IEnumerator YiledToGuidance()
    {
        yield return Yielders.GetWaitForSeconds(0.35f);
    }
    void OnItem3Click()
    {
        guidanceBtn.interactable = false;
        GameObject clickGo = GameObject.Find("SceneSamLabGuidance/BottomContent/ItemWindow/TowerItem/Item2").gameObject;

        int instanceID = clickGo.GetInstanceID();
        string nowItemName = "";
        // The item's name is looked up by instance ID in the name map, then in the selection map;
        // an ID in neither throws KeyNotFoundException.
        if (instanceIDToNameDict.ContainsKey(instanceID))
            nowItemName = instanceIDToNameDict[instanceID];
        else
            nowItemName = instanceIDToSeletionDict[instanceID];

        SetDescrWindow(nowItemName);
        ClickRedTips(clickGo.transform, nowItemName);
    }





    /// <summary>
    ///  退出塔装配实验室　按键响应事件
    /// </summary>
    protected override void BtnBack()
    {
        base.BtnBack();
        Destroy(gameObject);
    }
}
