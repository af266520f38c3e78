/*
 * Load receives an atlas page and a path, and Unload takes the texture as System.Object through
 * the using System directive.
 */
using System;

namespace Spine {
	public interface TextureLoader {
		void Load (AtlasPage page, String path);
		void Unload (Object texture);
	}
}
