/*
 * Declares the texture pixel formats, filtering modes and wrap modes as plain enums, each numbered
 * from 0 in declared order.
 */
namespace Spine
{
	public enum Format
	{
		Alpha, Intensity, LuminanceAlpha, RGB565, RGBA4444, RGB888, RGBA8888
	}

	public enum TextureFilter
	{
		Nearest, Linear, MipMap, MipMapNearestNearest, MipMapLinearNearest, MipMapNearestLinear, MipMapLinearLinear
	}

	public enum TextureWrap
	{
		MirroredRepeat, ClampToEdge, Repeat
	}
}
