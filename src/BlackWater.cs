/*
 * Spawns a pooled hazard that, after a delay, kills or removes whatever lies within its area.
 * Reset activates it at a position and starts Disappear, which waits duration seconds and then,
 * each frame while active, collects targets through GetTarget. Targets are destroyed, except the
 * object named SAM, which is killed through its Combat. Init runs on the first Reset: it builds
 * the list and layer masks, registers for the global GamePause message and captures the level
 * manager's frame value. The GamePause handler stops the coroutines and destroys the object, and
 * OnDestroy unregisters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackWater:MonoBehaviour,IMsgReceiver {
    public float radius = 0.45f;
    public float duration = 2.5f;
    private List<GameObject> targetList;
    private LayerMask layer;
    private LayerMask towerLayer;
    private int GetFrame;

    private void Init() {
        targetList = new List<GameObject>();
        layer = LayerMask.GetMask(new string[] { "Player", "Tower","Energy","Trap"});
        towerLayer = LayerMask.GetMask(new string[] { "Tower" });
        ReceiveMsg();
        // Captured once; Disappear acts only on frames where LevelManager.GetFrame returns this
        // same value.
        GetFrame = LevelManager.instance.GetFrame();
    }

    public void Reset(Vector3 position) {
        // targetList stays null until Init runs, so only the first Reset initializes.
        if (targetList == null) {
            Init();
        }
        gameObject.SetActive(true);
        transform.position = position;
        StartCoroutine(Disappear());
    }

    private IEnumerator Disappear() {
        yield return Yielders.GetWaitForSeconds(duration);
        while (gameObject.activeInHierarchy) {
            if (LevelManager.instance.GetFrame() == GetFrame) {
                GetTarget();
                if (targetList.Count != 0) {
                    for (int i = 0;i<targetList.Count;i++) {
                        // SAM is killed through Combat.Die only when alive and attackable; every
                        // other target GameObject is destroyed outright.
                        if (targetList[i].name == "SAM") {
                            Combat com = targetList[i].GetComponent<Combat>();
                            if (!com.IsDead() && com.CanBeAttacked)
                                com.Die(gameObject, false);
                        } else {
                            Destroy(targetList[i]);
                        }
                    } 
                }
            }
            yield return null;
        }
    }

    private void GetTarget() {
        targetList.Clear();
        // Sweeps a sphere of the given radius along Vector3.one for a distance of radius, over the
        // Player, Tower, Energy and Trap layers.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, radius, Vector3.one, radius, layer);
        if (hits == null || hits.Length == 0)
            return;
        for (int i = 0; i < hits.Length; i++) {
            if (!hits[i].transform.gameObject.activeInHierarchy)
                continue;
            // Tower hits count only when their pivot is within radius of the center, so a tower
            // 0.5 away with radius 0.45 is skipped; other layers count on any hit.
            if (((1 << hits[i].transform.gameObject.layer) & towerLayer) != 0) {
                float dis = Vector3.Distance(transform.position, hits[i].transform.position);
                if (dis <= radius) {
                    targetList.Add(hits[i].transform.gameObject);
                } else {
                    continue;
                }
            } else {
                targetList.Add(hits[i].transform.gameObject);
            }
        }
    }

    private void OnDestroy() {
        UnReceiveMsg();
    }

    protected virtual void ReceiveMsg() {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
    }

    protected virtual void OnGameFailed(params object[] paramList) {
        StopAllCoroutines();
        Destroy(gameObject);
    }

    protected virtual void UnReceiveMsg() {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
    }
}
