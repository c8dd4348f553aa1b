/*
 * Fills a panel of radial stat gauges for one ship and can then compare another ship against it.
 * It looks the ship's fighter data and physical model up by id in BackendManager and maps nine
 * stats to fixed radialsInfo indices. ShowShip and Compare must keep the same index order, so the
 * array needs at least nine entries.
 */
using UnityEngine;

public class UIShipInfo : UIObject
{
	public UIRadialInfo[] radialsInfo;

	public void ResetInfo()
	{
		foreach (var radial in radialsInfo)
		{
			radial.SetDefaultValue();
		}
	}

	public void Reset()
	{
		foreach (var radial in radialsInfo)
		{
			radial.Reset();
		}
	}

	public void ShowShip(HttpShip baseShip)
	{
		// Returns every gauge to its default first so no value from a previously shown ship
		// survives.
		ResetInfo();

		var baseShipFighter = BackendManager.GetShipFighter(baseShip.shipFighterId);
		var baseShipPhysicalBasedModel = BackendManager.GetShipPhysicalBasedModel(baseShip.shipPhysicalBasedModelId);

		// Weapon mounting point
		radialsInfo[0].Init(I2.Loc.LocalizationManager.GetTermTranslation("weapon-mounting-point"), baseShipFighter.weaponSlots);
		
		// Subsystem mounting point
		radialsInfo[1].Init(I2.Loc.LocalizationManager.GetTermTranslation("subsystem-mounting-point"), baseShipFighter.subsystemSlots);

		// Mass
		radialsInfo[2].Init(I2.Loc.LocalizationManager.GetTermTranslation("mass"), (float)baseShipPhysicalBasedModel.mass, true);

		// Shield capacity
		radialsInfo[3].Init(I2.Loc.LocalizationManager.GetTermTranslation("shield-capacity"), baseShipFighter.shieldCapacity);

		// Hull armor
		radialsInfo[4].Init(I2.Loc.LocalizationManager.GetTermTranslation("hull-armor"), baseShipFighter.hullArmor);

		// Agility
		radialsInfo[5].Init(I2.Loc.LocalizationManager.GetTermTranslation("agility"), baseShipPhysicalBasedModel.mass == 0 ? 0 : (float)CalculateAgility(baseShipPhysicalBasedModel));

		// Full Speed
		radialsInfo[6].Init(I2.Loc.LocalizationManager.GetTermTranslation("full-speed"), baseShipPhysicalBasedModel.mass == 0 ? 0 : (float)(baseShipPhysicalBasedModel.enginePower / baseShipPhysicalBasedModel.mass / 0.8f));

		// Afterburner power
		radialsInfo[7].Init(I2.Loc.LocalizationManager.GetTermTranslation("afterburner-power"), (float)baseShipPhysicalBasedModel.forsagePower);

		// Afterburner duration
		radialsInfo[8].Init(I2.Loc.LocalizationManager.GetTermTranslation("afterburner-duration"), (float)baseShipPhysicalBasedModel.forsageTime);
	}

	/// <summary>
	/// Feeds the same nine stats, computed identically, to each gauge's Compare without resetting
	/// the gauges first.
	/// </summary>
	public void Compare(HttpShip baseShip)
	{
		var baseShipFighter = BackendManager.GetShipFighter(baseShip.shipFighterId);
		var baseShipPhysicalBasedModel = BackendManager.GetShipPhysicalBasedModel(baseShip.shipPhysicalBasedModelId);

		// Weapon mounting point
		radialsInfo[0].Compare(baseShipFighter.weaponSlots);

		// Subsystem mounting point
		radialsInfo[1].Compare(baseShipFighter.subsystemSlots);

		// Mass
		radialsInfo[2].Compare((float)baseShipPhysicalBasedModel.mass);

		// Shield capacity
		radialsInfo[3].Compare(baseShipFighter.shieldCapacity);

		// Hull armor
		radialsInfo[4].Compare(baseShipFighter.hullArmor);

		// Agility
		radialsInfo[5].Compare(baseShipPhysicalBasedModel.mass == 0 ? 0 : (float)CalculateAgility(baseShipPhysicalBasedModel));

		// Full Speed
		radialsInfo[6].Compare(baseShipPhysicalBasedModel.mass == 0 ? 0 : (float)(baseShipPhysicalBasedModel.enginePower / baseShipPhysicalBasedModel.mass / 0.8f));

		// Afterburner power
		radialsInfo[7].Compare((float)baseShipPhysicalBasedModel.forsagePower);

		// Afterburner duration
		radialsInfo[8].Compare((float)baseShipPhysicalBasedModel.forsageTime);
	}

	/// <summary>
	/// Agility is the mean of maxPitch, maxYaw and maxRoll times 0.005: 90, 90 and 120 give 300 / 3
	/// = 100, then 0.5. The callers pass 0 instead when mass is 0.
	/// </summary>
	public double CalculateAgility(HttpShipPhysicalBasedModel shipPhysicalBasedModel)
	{
		return ((float)shipPhysicalBasedModel.maxPitch + (float)shipPhysicalBasedModel.maxYaw + (float)shipPhysicalBasedModel.maxRoll) / 3f * 0.005f;
	}
}
