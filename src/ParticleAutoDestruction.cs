/*
 * Removes a particle effect once it has finished, either destroying the object or deactivating it
 * depending on isDestroy. Start gathers the child particle systems once, and Update checks each
 * frame whether all of them are stopped. TimeLimit forces the same outcome after a fixed delay,
 * whatever the particles are doing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleAutoDestruction : MonoBehaviour
{
    List<ParticleSystem> particleSystems;
    public bool isDestroy;
    

    // Use this for initialization
    void Start()
    {

        particleSystems = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
    }

    // Update is called once per frame
    void Update()
    {
        // With no child particle systems the list is empty, so the object is removed on the first
        // Update.
        bool isDestroyable = true;
        for (int i = 0; i < particleSystems.Count; i++)
        {
            if (!particleSystems[i].isStopped)
            {
                isDestroyable = false;
                break;
            }
        }
        if (isDestroyable)
        {
            if (isDestroy)
            {
                Destroy(this.gameObject);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
    public void TimeLimit(float time)
    {
        StartCoroutine(Limit(time));
    }


    IEnumerator Limit(float time)
    {

        yield return Yielders.GetWaitForSeconds(time);

        if (isDestroy)
        {
            Destroy(this.gameObject);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
