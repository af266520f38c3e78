using UnityEngine;
using Spine;

namespace Spine.Unity.MeshGeneration {
	public interface ISubmeshSetMeshGenerator {
		/// <summary>
		/// Builds one mesh from instructions, taking only the submeshes from startSubmesh to
		/// endSubmesh.
		/// </summary>
		MeshAndMaterials GenerateMesh (ExposedList<SubmeshInstruction> instructions, int startSubmesh, int endSubmesh);

		/// <summary>Zero-value ZSpacing can result in z-fighting between meshRenderers with overlapping bounds, such as in skeletons with many transparent overlaps.</summary>
		float ZSpacing { get; set; }

		bool AddNormals { get; set; }
		bool AddTangents { get; set; }
	}
}
