// Stand-in for UnityEngine.Camera: a pinhole camera at its transform, looking along its forward
// axis, onto the 1920×1080 screen (vertical field of view m_FieldOfView, default 60°); or, with
// orthographic set (a layout may set it and orthographicSize, half the view's height in world
// units), a parallel projection. ScreenPointToRay and WorldToScreenPoint are each other's inverse.
// Camera.main is the first enabled camera tagged "MainCamera".
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float nearClipPlane = 0.3f;

        float m_FieldOfView = 60f;
        internal bool orthographic;
        internal float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (Camera cam in Host.All<Camera>())
                    if (cam.isActiveAndEnabled && cam.CompareTag("MainCamera"))
                        return cam;
                return null;
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // World units per screen pixel: at unit depth (perspective) or anywhere (orthographic).
        float PixelSize
        {
            get
            {
                float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(m_FieldOfView * Math.PI / 360.0);
                return halfHeight / (Screen.height / 2f);
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Transform t = transform;
            float px = PixelSize;
            Vector3 side = t.right * ((pos.x - Screen.width / 2f) * px) + t.up * ((pos.y - Screen.height / 2f) * px);
            if (orthographic)
                return new Ray(t.position + side + t.forward * nearClipPlane, t.forward);
            Vector3 dir = t.forward + side;
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float depth = Vector3.Dot(d, t.forward);
            float scale = PixelSize * (orthographic ? 1f : depth);
            return new Vector3(Screen.width / 2f + Vector3.Dot(d, t.right) / scale, Screen.height / 2f + Vector3.Dot(d, t.up) / scale, depth);
        }
    }
}
