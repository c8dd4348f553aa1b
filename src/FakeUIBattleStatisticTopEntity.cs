/*
 * Implements the row display interface with an empty Display, so showing data changes nothing.
 */
using UnityEngine;


public class FakeUIBattleStatisticTopEntity : MonoBehaviour, IDisplayable<UIBattleStatisticTopData>
{
    public void Display(UIBattleStatisticTopData data)
    {
    }
}
