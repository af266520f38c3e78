using UnityEngine;

/// <summary>
/// The game's outline setting on a unit's body, added beside a HighlightingSystem.Highlighter and
/// removed with it: c is the outline colour (enemies red, the player blue in HighlighttingObj).
/// </summary>
public class HighlighterBase : MonoBehaviour
{
    public Color c;
}
