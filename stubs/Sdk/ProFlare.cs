// Stand-in for the ProFlares asset: ProFlare and ProFlareBatch, components that hold their values; nothing is drawn.
using UnityEngine;

public class ProFlare : MonoBehaviour
{
	public float GlobalScale = 100f;
}

public class ProFlareBatch : MonoBehaviour
{
	public Camera GameCamera;
	public Transform GameCameraTrans;

	public void ForceRefresh()
	{
	}
}
