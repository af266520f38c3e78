// Stand-in for HighlightingSystem's Highlighter: a component that can be added, found, enabled and
// destroyed. Nothing is drawn, so it holds no state beyond Behaviour's.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : Behaviour
    {
    }
}
