/// <summary>
/// Holds one ranking row: rank and counts as integers, and name and bounty as ready-made text.
/// </summary>
public class UIBattleStatisticTopData
{
    public int number;
    public string name;
    public int battles;
    public int wins;
    public int kills;
    public string bounty;
}
