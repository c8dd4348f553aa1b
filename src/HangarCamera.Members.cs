using UnityEngine;

public partial class HangarCamera
{
	// Targets that CameraUpdate eases toward.
	private Vector3 targetRotation;
	private Vector3 targetDistance;
	private Vector3 rootRotation;
	private Vector3 rootPosition;

	/// <summary>
	/// Orbit around a given pose at the default ship distance of ActiveShipCameraOrbit().
	/// </summary>
	public void ActiveShipCameraOrbit(Vector3 position, Vector3 rotation)
	{
		ActiveShipCameraOrbit(position, rotation, -16.5f);
	}

	/// <summary>
	/// Weapon close-up at the distance the outfitting screens use.
	/// </summary>
	public void ActiveWeaponCameraOrbit(int slotId)
	{
		ActiveWeaponCameraOrbit(slotId, -5f);
	}
}
