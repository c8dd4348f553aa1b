/*
 * Exposes one serialized HUD colour preset through a read-only getter.
 */
using UnityEngine;


public class SpaceShipHUDPreset : MonoBehaviour {

	[SerializeField]
	private HudColorPreset preset;

	public HudColorPreset GetPreset() {
		return preset;
	}
}
