// Stand-in for UnityEngine.Renderer and its kinds MeshRenderer, SkinnedMeshRenderer, SpriteRenderer,
// LineRenderer and TrailRenderer: nothing is drawn. A renderer's bounds are a unit box placed and
// scaled by its transform; `material`, as in Unity, is the renderer's own copy of the shared material.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_SharedMaterial;
        [NonSerialized] Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material();
                    if (m_SharedMaterial != null) { m_Material.name = m_SharedMaterial.name + " (Instance)"; m_Material.color = m_SharedMaterial.color; }
                }
                return m_Material;
            }
            set { m_SharedMaterial = value; m_Material = value; }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.one;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Vector3 l = t.localScale;
                    s = new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
                }
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        internal Color color = Color.white;   // for DOTween's SpriteRenderer.DOFade
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];

        // A new array each time, so a clone made by Instantiate keeps its own points.
        public void SetPosition(int index, Vector3 position)
        {
            var p = new Vector3[Math.Max(positions.Length, index + 1)];
            positions.CopyTo(p, 0);
            p[index] = position;
            positions = p;
        }
    }

    public class TrailRenderer : Renderer
    {
        // No trail points are kept, so there are none to remove.
        public void Clear() { }
    }
}
