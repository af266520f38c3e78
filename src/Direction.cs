/*
 * Maps a building's configured facing to Euler angles in degrees about the Y axis, for example
 * X正方向 to 90 and Z负方向 to 180.
 */
using UnityEngine;

public class Direction : MonoBehaviour
{

	[SerializeField]
	[Tooltip("建筑的朝向")]
	public Dir Forward;

	public Vector3 direction
	{
		get
		{
			switch (Forward)
			{
				case Dir.Z正方向:
					return new Vector3(0, 0, 0);
				case Dir.Z负方向:
					return new Vector3(0, 180, 0);
				case Dir.X正方向:
					return new Vector3(0, 90, 0);
				case Dir.X负方向:
					return new Vector3(0, 270, 0);
				default:
					return Vector3.zero;
			}
		}
	}

	public enum Dir {
		Z正方向,
		Z负方向,
		X正方向,
		X负方向,
	}

}
