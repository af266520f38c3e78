// Stand-in for the Spine runtime's mesh-generation types (namespace Spine.Unity.MeshGeneration) that the
// src/Spine generator interfaces name. No meshes are built here, so they carry no members.
namespace Spine.Unity.MeshGeneration
{
    public struct SubmeshInstruction
    {
    }

    public class SubmeshedMeshInstruction
    {
    }

    public struct MeshAndMaterials
    {
    }
}
