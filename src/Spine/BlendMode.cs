/*
 * Four blend modes numbered 0 to 3, so an unset value reads as normal.
 */
namespace Spine {
	public enum BlendMode {
		normal, additive, multiply, screen
	}
}
