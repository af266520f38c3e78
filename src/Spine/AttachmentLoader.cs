/*
 * A factory contract for Skin attachments: the region and mesh creators also take a path, while
 * the bounding-box and path creators take only a name.
 */
using System;

namespace Spine {
	public interface AttachmentLoader {
		RegionAttachment NewRegionAttachment (Skin skin, String name, String path);
		MeshAttachment NewMeshAttachment (Skin skin, String name, String path);
		BoundingBoxAttachment NewBoundingBoxAttachment (Skin skin, String name);
        PathAttachment NewPathAttachment(Skin skin, String name);
	}
}
