// Stand-in for UnityEngine.AI.NavMesh, NavMeshPath and NavMeshObstacle. The areas are Unity's three
// built-in ones and the scene's own: 3 Player, 4 Enemy, 5 EnemyOnly. An obstacle holds its size
// (agents here walk straight, through obstacles).
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        static readonly string[] s_Areas = { "Walkable", "Not Walkable", "Jump", "Player", "Enemy", "EnemyOnly" };

        public static int GetAreaFromName(string areaName) { return System.Array.IndexOf(s_Areas, areaName); }
    }

    public class NavMeshPath
    {
        Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners { get { return m_Corners; } internal set { m_Corners = value; } }
    }

    public class NavMeshObstacle : Behaviour
    {
        Vector3 m_Size = Vector3.one;

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    }
}
