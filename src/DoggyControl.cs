/*
 * Runs a simple enemy. When isCall is set, it stands still for one second with a summon effect
 * attached, then starts moving; otherwise it keeps its base behaviour.
 */
using UnityEngine;
using System.Collections;

public class DoggyControl : EnemyControl
{
    public bool isCall;

    public override void Start()
    {
        base.Start();

        if (isCall)
            StartCoroutine(ShowSummon());
    }

    IEnumerator ShowSummon()
    {
        State = CharacterState.Uncontrol;
        StopAgent(true,false);

        GameObject Effect = Instantiate(levelManager.GetPrefabInDict("Prefabs/Effect/WerewolfSummon"), transform.position, Quaternion.identity);
        Effect.transform.parent = transform;
        Effect.transform.localScale = Vector3.one;
        yield return Yielders.GetWaitForSeconds(1);
        MovingState();
    }
}
