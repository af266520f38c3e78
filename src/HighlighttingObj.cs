/*
 * Trigger volume that turns outline highlighting on for enemies and the player while they are
 * inside it. An enemy that enters without a HighlighterBase gets one added on its Body child in
 * enemyColor, and that one is removed again when the enemy leaves. Enemies that already had a
 * HighlighterBase are recorded by instance ID so that leaving never strips theirs. The player's
 * HighlighterBase is added once and cached together with its HighlightingSystem.Highlighter, and
 * both are enabled on enter and disabled on exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HighlighttingObj : MonoBehaviour
{
    HighlighterBase playerLither;
	HighlightingSystem.Highlighter playerLither2;

	/// <summary>
	/// Instance IDs of enemies whose highlighter existed before they entered. The set is created in
	/// Start, so triggers must not fire before Start runs, and nothing here removes entries.
	/// </summary>
	HashSet<int>  instanID;
    public Color enemyColor = Color.red;
    public Color playerColor = Color.blue;

    private void Start()
    {
        instanID = new HashSet<int>();

	}

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy")) {
            HighlighterBase h = other.transform.GetComponentInChildren<HighlighterBase>();
            if(h == null)
            {
                Transform b = other.transform.Find("Body");
                h = b.gameObject.AddComponent<HighlighterBase>();
                h.c = enemyColor;
            }
            else
            {
                if(!instanID.Contains(other.transform.gameObject.GetInstanceID()))
                {
                    instanID.Add(other.transform.gameObject.GetInstanceID());
                }
            }

          
          
        }else if(other.CompareTag("Player"))
        {
            if(playerLither == null)
            {
                playerLither = other.transform.gameObject.AddComponent<HighlighterBase>();
                playerLither.c = playerColor;
                playerLither2 = other.transform.GetComponent<HighlightingSystem.Highlighter>();
            }
            playerLither.enabled = true;
            playerLither2.enabled = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            
            // Only highlighters this trigger added are destroyed: the HighlighterBase and the
            // Highlighter from the enemy's children, both removed only when a HighlighterBase is
            // found.
            if (!instanID.Contains(other.transform.gameObject.GetInstanceID()))
            {
                HighlighterBase h = other.transform.GetComponentInChildren<HighlighterBase>();
                HighlightingSystem.Highlighter hs = other.transform.GetComponentInChildren<HighlightingSystem.Highlighter>();
                if (h != null)
                {
                    Destroy(h);
                    Destroy(hs);
                }

            }
        }
        else if (other.CompareTag("Player"))
        {
            playerLither.enabled = false;
            playerLither2.enabled = false;
        }


    }
}
