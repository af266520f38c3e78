using System;
using System.Collections;
using UnityEngine;

public class Orb : MonoBehaviour,IMsgReceiver
{
    private GameObject unActive;
    private GameObject chargeIng;
    private GameObject chargeCompleted;
    private GameObject actived;
    private int thisNumber;

    private void Start()
    {
        // The object name must be "Orb" followed by an integer, or int.Parse throws.
        thisNumber = int.Parse(transform.name.Replace("Orb", string.Empty));
        // GameObject.Find searches the whole scene, so every orb gets the first match of each
        // name, not its own children.
        unActive = GameObject.Find("UnActiveEffect");
        chargeIng = GameObject.Find("ChargeIng");
        chargeCompleted = GameObject.Find("ChargeCompleted");
        actived = GameObject.Find("Actived");
        ReceiveMsg();
    }

    private void OnDestroy()
    {
        UnReceiveMsg();
    }

    void OnRoundBegin(params object[] paramList)
    {
        int roundIndex = (int)paramList[0];
        // Orb n responds when round n+1 begins. Rounds 0 and 1 show no change.
        if (thisNumber == (roundIndex - 1))
        {
            StartCoroutine(EnterNextRound(roundIndex));
        }
    }

    IEnumerator EnterNextRound(int roundIndex)
    {
        if (roundIndex != 1 && roundIndex != 0)
        {
            chargeIng.SetActive(false);
            chargeCompleted.SetActive(true);
            yield return Yielders.GetWaitForSeconds(0.5f);
            actived.SetActive(true);
        }    
    }

    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.RoundBegin, OnRoundBegin);
    }

    protected void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.RoundBegin);
    }
}
