using System.Collections.Generic;
using Spine;
using Spine.Unity.MeshGeneration;

namespace Spine.Unity.MeshGeneration {
	/// <summary>
	/// This works in two steps: GenerateInstruction reads the skeleton, and GenerateMesh builds
	/// only from that instruction. Skeleton changes made between the two calls are not seen.
	/// </summary>
	public interface ISubmeshedMeshGenerator {
		SubmeshedMeshInstruction GenerateInstruction (Skeleton skeleton);

		/// <summary>Creates a Mesh and Material based on a SubmeshedMeshInstruction.</summary>
		MeshAndMaterials GenerateMesh (SubmeshedMeshInstruction wholeMeshInstruction);

		/// <summary>
		/// The mesh is split into separate submeshes at these slots.
		/// </summary>
		List<Slot> Separators { get; }

		/// <summary>Zero-value ZSpacing can result in z-fighting between meshRenderers with overlapping bounds, such as in skeletons with many transparent overlaps.</summary>
		float ZSpacing { get; set; }

		bool AddNormals { get; set; }
		bool AddTangents { get; set; }
	}
}
