using UnityEngine;

/// <summary>
/// Exposes a serialized weapon slot type through a read-only getter.
/// </summary>
public class WeaponSlotFilter : MonoBehaviour {
	[SerializeField]
	WeaponSlotType slotType;

	public WeaponSlotType GetSlotType()
	{
		return slotType;
	}
}
