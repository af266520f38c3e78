// Stand-in for UnityEngine.RectTransformUtility. With no camera a world point's screen point is its
// x, y (the overlay UI); with a camera, the camera's projection.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        // The screen point's ray (through cam, or straight along +z without one) meets the rect's
        // plane; the meeting point in the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), new Vector3(0f, 0f, 1f)) : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.forward, point = rect.position;
            float along = Vector3.Dot(ray.direction, normal);
            if (System.Math.Abs(along) < 1e-6f)
                return false;
            float t = Vector3.Dot(point - ray.origin, normal) / along;
            if (t < 0f)
                return false;
            localPoint = rect.InverseTransformPoint(ray.origin + ray.direction * t);
            return true;
        }
    }
}
