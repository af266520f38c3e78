// Stand-in for UnityEngine.EventSystems.PhysicsRaycaster: on an enabled camera, it lets the event
// system find the 3D colliders of its eventMask under the pointer, nearest first, below the UI
// (a screen overlay, always in front).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PhysicsRaycaster : UIBehaviour
    {
        public LayerMask eventMask = -1;

        internal void Raycast(Vector2 position, List<RaycastResult> results)
        {
            Camera cam = GetComponent<Camera>();
            if (cam == null || !cam.isActiveAndEnabled)
                return;
            var hits = new List<RaycastHit>(Physics.RaycastAll(cam.ScreenPointToRay(position), float.PositiveInfinity, eventMask));
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            foreach (RaycastHit hit in hits)
                results.Add(new RaycastResult(hit.collider.gameObject));
        }
    }
}
