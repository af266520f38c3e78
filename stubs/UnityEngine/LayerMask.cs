// Stand-in for UnityEngine.LayerMask: a bit mask of layers, with the project's fixed layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = Names();
        int m_Mask;

        /// <summary>
        /// Names are fixed here; Unity reads layer names from the project's settings.
        /// </summary>
        static string[] Names()
        {
            var n = new string[32];
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            n[8] = "Enemy"; n[9] = "Player"; n[10] = "Trap"; n[11] = "Tower"; n[12] = "Path"; n[13] = "TowerBase";
            n[14] = "Floor"; n[15] = "Energy"; n[16] = "GuidanceObj"; n[17] = "wall"; n[18] = "EndlessOperation";
            n[19] = "Area"; n[20] = "Above";
            return n;
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }

        public static int NameToLayer(string layerName) { return System.Array.IndexOf(s_Names, layerName); }
    }
}
