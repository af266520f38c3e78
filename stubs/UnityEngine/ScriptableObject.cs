// Stand-in for UnityEngine.ScriptableObject: a data asset; Resources.Load builds one from
// Assets/Resources/<path>.json (Layout.cs).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
