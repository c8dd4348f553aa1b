using UnityEngine;

/// <summary>
/// Level of detail of an effect: it is worth showing only within showDistance of the camera.
/// </summary>
public class LodSfxController : MonoBehaviour
{
	public float showDistance = 1000f;

	public bool IsShow()
	{
		Camera camera = Camera.main;
		return camera == null || Vector3.Distance(camera.transform.position, transform.position) <= showDistance;
	}
}
