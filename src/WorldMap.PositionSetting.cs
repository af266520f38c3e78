using UnityEngine;

public partial class WorldMap
{
    /// <summary>
    /// The canvas is scaled to a fixed height, so its width follows the screen's aspect ratio.
    /// </summary>
    private const float CanvasHeight = 1080f;

    /// <summary>
    /// Width of the map strip: on a 1920 wide canvas it scrolls 6114 from end to end (the distance
    /// MoveCloudWithSR moves the clouds by over a full scroll).
    /// </summary>
    private const float MapStripWidth = 6114f + 1920f;

    /// <summary>
    /// Layout of the map for an aspect band of CheckResolution: srSize is the scroll area (the whole
    /// canvas: 1920×1080 at 16:9, 1440×1080 at 4:3, 2340×1080 at 19.5:9); wmSize is where the map
    /// strip starts, its left end at the area's left edge; maxX is the furthest scroll, the map
    /// moved left until its right end meets the area's right edge (-6114 at 16:9). The pixel width
    /// only picks the corner scale (GetResolutionScale); the layout follows the ratio alone.
    /// </summary>
    private void GetWorldMapPositionSetting(float persent, float width, out Vector3 srSize, out Vector3 wmSize, out int maxX)
    {
        float areaWidth = CanvasHeight * persent;
        srSize = new Vector3(areaWidth, CanvasHeight, 0);
        wmSize = Vector3.zero;
        maxX = -Mathf.RoundToInt(MapStripWidth - areaWidth);
    }
}
