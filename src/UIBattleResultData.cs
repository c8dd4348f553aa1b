/// <summary>
/// One player's line of the battle results table.
/// </summary>
public class UIBattleResultData
{
	public string playerName;

	/// <summary>
	/// Shown as is, e.g. "3/1".
	/// </summary>
	public string killsDeaths;

	public int points;

	/// <summary>
	/// A fraction: 0.75 is shown as "75%".
	/// </summary>
	public float efficiency;
}
