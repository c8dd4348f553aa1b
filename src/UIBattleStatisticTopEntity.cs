/*
 * Fills one ranking row from a UIBattleStatisticTopData. Display first checks each UI reference,
 * then the data, throwing a plain Exception with a fixed message at the first one that is missing.
 * It then tints the background for places 1 to 3 and writes every field into its text. Counts are
 * formatted with Russian-culture digit grouping, while name and bounty are copied as given.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleStatisticTopEntity : MonoBehaviour, IDisplayable<UIBattleStatisticTopData>
{
    public Image background;
    public Text numberText;
    public Text nameText;
    public Text battlesText;
    public Text winsText;
    public Text killsText;
    public Text bountyText;

    public Color firstPlaceBackgroundColor;
    public Color secondPlaceBackgroundColor;
    public Color thirdPlaceColor;





    public void Display(UIBattleStatisticTopData data)
    {
        if (background == null)
            throw new Exception("Background image component is null");
        if (numberText == null)
            throw new Exception("Number text component is null");
        if (nameText == null)
            throw new Exception("Name text component is null");
        if (battlesText == null)
            throw new Exception("Battles text component is null");
        if (winsText == null)
            throw new Exception("Wins text component is null");
        if (killsText == null)
            throw new Exception("Kills text component is null");
        if (bountyText == null)
            throw new Exception("Bounty text component is null");

        if (data == null)
            throw new Exception("Selected data is null");

        // Only ranks 1, 2 and 3 assign a color, so any other rank, including 0, leaves the
        // background with whatever color it already had.
        if (data.number == 1)
            background.color = firstPlaceBackgroundColor;
        if (data.number == 2)
            background.color = secondPlaceBackgroundColor;
        if (data.number == 3)
            background.color = thirdPlaceColor;

        // N0 in the ru culture groups thousands with that culture's separator and shows no
        // decimals, so 12345 shows as 12 and 345 split by the separator.
        numberText.text = data.number.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        nameText.text = data.name;
        battlesText.text = data.battles.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        winsText.text = data.wins.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        killsText.text = data.kills.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        bountyText.text = data.bounty;
    }
}
