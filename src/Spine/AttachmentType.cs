/*
 * Lists the five attachment kinds, Region through Path, numbered 0 to 4.
 */
namespace Spine {
	public enum AttachmentType {
		Region, Boundingbox, Mesh, Linkedmesh, Path
	}
}
