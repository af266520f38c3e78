/*
 * Sends LeaveFireArea whenever a collider tagged Player enters this object's trigger.
 */
using UnityEngine;
/// <summary>
/// 新手引导火焰区
/// </summary>
public class FireArea : MonoBehaviour , IMsgSender
{

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            QMsgDispatcher.SendGlobalMsg(this, MsgName.LeaveFireArea);
        }
    }
}
