/*
 * Position, spacing and rotation modes; in each enum the first member is 0 and is therefore the
 * default.
 */
namespace Spine {
	public enum PositionMode {
		Fixed, Percent
	}

	public enum SpacingMode {
		Length, Fixed, Percent
	}

	public enum RotateMode {
		Tangent, Chain, ChainScale
	}
}
