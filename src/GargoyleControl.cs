/*
 * Enemy behaviour taken unchanged from EnemyControl; also marked as a message sender.
 */
using UnityEngine;

public class GargoyleControl : EnemyControl, IMsgSender
{
}
