using System.Collections.Generic;

/// <summary>
/// The signed-in player's profile on the client, filled from the backend's character, ship sets,
/// battles and statistics. Currency and experience are whole numbers here, as the UI shows them.
/// </summary>
public class UserInfo
{
	// Empty, not null, before sign-in (as a serialized field of UserManager starts): the tutorial's host keys its
	// players by these.
	public string userId = "";
	public string name = "";
	public HttpShipset[] shipSets = new HttpShipset[0];
	public string currentShipSetId;
	public int credits;
	public int crystallit;
	public int repairskit;
	public int shieldkit;
	public int exp;
	public float sellTax;
	public string premiumDate;
	public bool premium;
	public List<HttpInventory> inventory = new List<HttpInventory>();
	public HttpBattleStatistic battleStatistic;
	public HttpBattleStatistic weeklyBattleStatistic;
	public HttpBattleStatisticTop globalTop;
	public HttpBattleStatisticTop weeklyTop;
	public HttpBattle[] battles = new HttpBattle[0];
	public HttpTransaction[] transactions = new HttpTransaction[0];

	/// <summary>
	/// The active set of shipSets. It is called right after new sets arrive and before
	/// currentShipSetId is updated from it, so the active flag decides, not the stored id.
	/// </summary>
	public HttpShipset GetCurrentShipSet()
	{
		foreach (HttpShipset shipSet in shipSets)
		{
			if (shipSet.active) return shipSet;
		}

		return GetShipSet(currentShipSetId);
	}

	public HttpShipset GetShipSet(string id)
	{
		foreach (HttpShipset shipSet in shipSets)
		{
			if (shipSet._id == id) return shipSet;
		}

		return null;
	}

	public HttpShipset[] GetShipSets()
	{
		return shipSets;
	}

	/// <summary>
	/// Replaces the set stored under id, or adds the set when none has that id.
	/// </summary>
	public void SetShipset(string id, HttpShipset set)
	{
		for (int i = 0; i < shipSets.Length; i++)
		{
			if (shipSets[i]._id == id)
			{
				shipSets[i] = set;
				return;
			}
		}

		List<HttpShipset> sets = new List<HttpShipset>(shipSets);
		sets.Add(set);
		shipSets = sets.ToArray();
	}

	public HttpBattle GetBattle(string battleId)
	{
		foreach (HttpBattle battle in battles)
		{
			if (battle._id == battleId) return battle;
		}

		return null;
	}

	/// <summary>
	/// Replaces the stored battle with the same id, e.g. after its bonus was granted.
	/// </summary>
	public void SetBattle(HttpBattle battle)
	{
		for (int i = 0; i < battles.Length; i++)
		{
			if (battles[i]._id == battle._id)
			{
				battles[i] = battle;
				return;
			}
		}

		List<HttpBattle> list = new List<HttpBattle>(battles);
		list.Add(battle);
		battles = list.ToArray();
	}
}
