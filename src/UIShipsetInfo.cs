/*
 * Fills nine radial gauges with the combined stats of a shipset and can compare a second shipset
 * against them. For each shipset it looks up the ship, fighter data and physical model in
 * BackendManager. It lets the shipset's CalculateStats adjust them by ref and produce DPS and
 * alpha-strike totals. It then maps the results to fixed indices shared by ShowShipset and
 * Compare.
 */
using UnityEngine;

public class UIShipsetInfo : UIObject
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

	public void ShowShipset(HttpShipset baseShipset)
	{
		// Gauges return to defaults first so a previous shipset's values never remain.
		ResetInfo();

		var baseShip = BackendManager.GetShip(baseShipset.shipId);
		// A ship named empty-ship gets freshly constructed fighter and model objects, so its stats
		// start from the types' defaults; other ships use what SupportMethods.DeepClone returns
		// for the backend records.
		var baseShipFighter = baseShip.name == "empty-ship" ? new HttpShipFighter() : SupportMethods.DeepClone(BackendManager.GetShipFighter(baseShip.shipFighterId));
		var baseShipPhysicalBasedModel = baseShip.name == "empty-ship" ? new HttpShipPhysicalBasedModel() : SupportMethods.DeepClone(BackendManager.GetShipPhysicalBasedModel(baseShip.shipPhysicalBasedModelId));

		float sumDPS = 0;
		float alpha = 0;

		// CalculateStats overwrites both outputs and may replace or modify the fighter and model
		// passed by ref; every gauge below reads from them after this call.
		baseShipset.CalculateStats(out sumDPS, out alpha, ref baseShipFighter, ref baseShipPhysicalBasedModel);

		// DPS
		radialsInfo[0].Init(I2.Loc.LocalizationManager.GetTermTranslation("dps"), sumDPS);

		// Alpha strike
		radialsInfo[1].Init(I2.Loc.LocalizationManager.GetTermTranslation("alpha-strike"), alpha);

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
	/// Same agility formula as UIShipInfo: the mean of the three maximum rates times 0.005.
	/// </summary>
	public double CalculateAgility(HttpShipPhysicalBasedModel shipPhysicalBasedModel)
	{
		return ((float)shipPhysicalBasedModel.maxPitch + (float)shipPhysicalBasedModel.maxYaw + (float)shipPhysicalBasedModel.maxRoll) / 3f * 0.005f;
	}

	/// <summary>
	/// Computes the compared shipset's stats the same way and hands them to each gauge's Compare in
	/// ShowShipset's index order.
	/// </summary>
	public void Compare(HttpShipset compareShipset)
	{
		var baseShip = BackendManager.GetShip(compareShipset.shipId);
		var baseShipFighter = SupportMethods.DeepClone(BackendManager.GetShipFighter(baseShip.shipFighterId));
		var baseShipPhysicalBasedModel = SupportMethods.DeepClone(BackendManager.GetShipPhysicalBasedModel(baseShip.shipPhysicalBasedModelId));

		float sumDPS = 0;
		float alpha = 0;

		compareShipset.CalculateStats(out sumDPS, out alpha, ref baseShipFighter, ref baseShipPhysicalBasedModel);

		// DPS
		radialsInfo[0].Compare(sumDPS);

		// Alpha strike
		radialsInfo[1].Compare(alpha);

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
}
