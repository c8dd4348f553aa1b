/*
 * Puts a random localized tip into the Text on the same GameObject, after counting how many terms
 * Tips/Tip01, Tips/Tip02 and so on have a translation, in order.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITips : MonoBehaviour
{
    [SerializeField] private string[] tipsId;
    public void UpdateTip()
    {
        int tipIndex = 0;
        // Counting stops at the first missing or empty term and never goes past Tip98, so a gap
        // hides every tip after it.
        for (int i = 1; i < 99; i++)
        {
            string path = "Tips/Tip" + (i < 10 ? "0" + i : i.ToString());
            string text = I2.Loc.LocalizationManager.GetTermTranslation(path);
            if (string.IsNullOrEmpty(text))
            {
                break;
            }
            tipIndex++;
            
        }
        // With ints the upper bound is excluded, so this picks from 1 to the count; with a count
        // of 0 it is Range(1, 1), which gives 1.
        int index = Random.Range(1, tipIndex + 1);
        string pathTip = "Tips/Tip" + (index < 10 ? "0" + index : index.ToString());
        GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation(pathTip);
    }
}
