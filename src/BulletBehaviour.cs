/*
 * Shows two bullet parts in turn: Play hides b2, shows b1 at once and shows b2 after interval
 * seconds, and both trails are cleared on every enable.
 */
using System.Collections;
using UnityEngine;

public class BulletBehaviour : MonoBehaviour
{
    public GameObject b1, b2;
    public TrailRenderer trailA, trailB;
    public float interval = 0.05f;

    private void OnEnable()
    {
        trailA.Clear();
        trailB.Clear();
    }

    public void Play()
    {
        b2.SetActive(false);
        StartCoroutine(P());
    }

    IEnumerator P()
    {
        b1.gameObject.SetActive(true);
        yield return Yielders.GetWaitForSeconds(interval);
        b2.gameObject.SetActive(true);
    }
}
