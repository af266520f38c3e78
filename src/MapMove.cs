using UnityEngine;

// Token: 0x0200010C RID: 268
public class MapMove : MonoBehaviour
{
	// Token: 0x06000803 RID: 2051 RVA: 0x0002CB20 File Offset: 0x0002AD20
	private void Start()
	{
		this.rend = base.GetComponent<Renderer>();
		// The corners are taken once, at the distance between this object and the camera, so
		// moving the camera or changing its field of view later leaves the bounds stale.
		this.viewSize = this.GetCorners(Vector3.Distance(base.transform.position, this.cam.transform.position));
	}

	private void Update()
	{
	}

	// Token: 0x06000806 RID: 2054 RVA: 0x0002CB78 File Offset: 0x0002AD78
	private void OnMouseDrag()
	{
		if (this.rend != null)
		{
			Vector3 b = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0f) * 0.2f;
			base.transform.position += b;
			// viewSize[1] is the top-right and viewSize[2] the bottom-left view corner, so the
			// move is undone whenever the map edge would come inside the view; the map must stay
			// at least as large as the view.
			if (this.rend.bounds.min.x > this.viewSize[2].x || this.rend.bounds.min.y > this.viewSize[2].y || this.rend.bounds.max.x < this.viewSize[1].x || this.rend.bounds.max.y < this.viewSize[1].y)
			{
				base.transform.position -= b;
			}
		}
	}

	// Token: 0x06000807 RID: 2055 RVA: 0x0002CCC0 File Offset: 0x0002AEC0
	private Vector3[] GetCorners(float distance)
	{
		Vector3[] array = new Vector3[4];
		// Half the vertical field of view in radians, e.g. 60 degrees gives 0.5236.
		float num = this.cam.fieldOfView * 0.5f * 0.0174532924f;
		float aspect = this.cam.aspect;
		Transform transform = this.cam.transform;
		// Half-height of the view at that distance, e.g. distance 10 and half-angle 30 degrees
		// give 5.77, and half-width 10.26 at aspect 16:9.
		float num2 = distance * Mathf.Tan(num);
		float num3 = num2 * aspect;
		array[0] = transform.position - transform.right * num3;
		array[0] += transform.up * num2;
		array[0] += transform.forward * distance;
		array[1] = transform.position + transform.right * num3;
		array[1] += transform.up * num2;
		array[1] += transform.forward * distance;
		array[2] = transform.position - transform.right * num3;
		array[2] -= transform.up * num2;
		array[2] += transform.forward * distance;
		array[3] = transform.position + transform.right * num3;
		array[3] -= transform.up * num2;
		array[3] += transform.forward * distance;
		return array;
	}

	// Token: 0x040006B9 RID: 1721
	public Camera cam;

	// Token: 0x040006BA RID: 1722
	private Renderer rend;

	// Token: 0x040006BB RID: 1723
	private Vector3[] viewSize;
}
