// Stand-in for UnityEngine.UI.BaseMeshEffect, Shadow, Outline, VertexHelper and UIVertex. No mesh
// is drawn, so no effect is asked to modify one; the types hold what a caller gives them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        internal VertexHelper() { }

        public int currentVertCount { get { return m_Vertices.Count; } }
        public int currentIndexCount { get { return m_Indices.Count; } }

        public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }

        // One vertex per index: the triangles as a flat list.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices)
                stream.Add(m_Vertices[i]);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }

        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class Outline : Shadow { }
}
