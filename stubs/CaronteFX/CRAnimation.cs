// Stand-in for CaronteFX: CRAnimation, the component that plays a baked simulation (here it only keeps
// its `animate` switch; nothing moves), and CommandNode, the node type src/CaronteFX's clone interface names.
using UnityEngine;

namespace CaronteFX
{
    public class CRAnimation : MonoBehaviour
    {
        public bool animate;
    }

    public class CommandNode
    {
    }
}
