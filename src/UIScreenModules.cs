using UnityEngine;

public class UIScreenModules : UIObject
{
	public UIScreenShipLabel ship;
	public UIScreenModuleLabel subsystems;
	public UIScreenModuleLabel[] weaponLabels;

	public void Init(HttpShipset shipset)
	{
		ship.Init(shipset.shipId, HangarShipBuilder.loadedShip == null ? HangarShipBuilder.getShipMountingPoint : HangarShipBuilder.loadedShip.shipMarker);

		// An empty ship id, this particular id or no ship on the mount (an empty set previewed)
		// gets only the ship label, without subsystem or weapon labels.
		if(string.IsNullOrEmpty(shipset.shipId) || shipset.shipId == "57bd489b595141bc305cf5a7" || HangarShipBuilder.loadedShip == null)
			return;

		subsystems.Init(-1, shipset.subsystems, HangarShipBuilder.loadedShip.subsystemsMountingPoint);
		subsystems.gameObject.SetActive(true);

		for(int i = 0; i < weaponLabels.Length; i++)
		{
			var currentLabel = weaponLabels[i];
			if(currentLabel == null)
				continue;

			// Labels beyond the shipset's weapons or the ship's weapon mounting points are hidden.
			if(i >= shipset.weapons.Length || i >= HangarShipBuilder.loadedShip.weaponMountingPoints.Length)
			{
				currentLabel.gameObject.SetActive(false);
				continue;
			}

			currentLabel.Init(i, new string[] { shipset.weapons[i] }, HangarShipBuilder.loadedShip.weaponMountingPoints[i]);
			currentLabel.gameObject.SetActive(true);
		}
	}
}
