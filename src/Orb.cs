/*
 * A round indicator that listens for the global RoundBegin message. Its number comes from its
 * GameObject name, and when a round starts, the orb numbered one less than the round index
 * switches from charging to completed, then to activated half a second later.
 */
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
        // The name must be Orb followed by an integer, e.g. Orb3 gives 3; any other name makes
        // int.Parse throw.
        thisNumber = int.Parse(transform.name.Replace("Orb", string.Empty));
        // Each orb looks up its own child effects, including ones that start inactive.
        unActive = FindChild("UnActiveEffect");
        chargeIng = FindChild("ChargeIng");
        chargeCompleted = FindChild("ChargeCompleted");
        actived = FindChild("Actived");
        ReceiveMsg();
    }

    private GameObject FindChild(string childName)
    {
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            if (t.name == childName)
                return t.gameObject;
        }
        return null;
    }

    private void OnDestroy()
    {
        // Pairs the registration made in Start so the dispatcher stops calling this orb once it is
        // gone.
        UnReceiveMsg();
    }

    void OnRoundBegin(params object[] paramList)
    {
        int roundIndex = (int)paramList[0];
        if (thisNumber == (roundIndex - 1))
        {
            StartCoroutine(EnterNextRound(roundIndex));
        }
    }

    IEnumerator EnterNextRound(int roundIndex)
    {
        // Rounds 0 and 1 change nothing, so Orb0 never lights up from round 1.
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
