using UnityEngine;
using Spine;

namespace Spine.Unity.MeshGeneration {
	public interface ISimpleMeshGenerator {
		/// <summary>Update the mesh using the skeleton into the MeshRendererg.SharedMesh.</summary>
		Mesh GenerateMesh (Skeleton skeleton);

		/// <summary>
		/// Holds the mesh from the most recent GenerateMesh call.
		/// </summary>
		Mesh LastGeneratedMesh { get; }

		/// <summary>
		/// Scale is write-only, so callers that need the value must keep their own copy.
		/// </summary>
		float Scale { set; }

		/// <summary>Zero-value ZSpacing can result in z-fighting between meshRenderers with overlapping bounds, such as in skeletons with many transparent overlaps.</summary>
		float ZSpacing { get; set; }

		bool AddNormals { get; set; }
		bool AddTangents { get; set; }
	}
}
