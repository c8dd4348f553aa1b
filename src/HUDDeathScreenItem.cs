/*
 * Fills one death-screen row with an icon and a localized, upper-cased item name.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class HUDDeathScreenItem : MonoBehaviour
{
    [SerializeField] private Image itemIcon;
    [SerializeField] private Text itemName;

    public void SetItem(Sprite icon, string itemNameText)
    {
        itemIcon.sprite = icon;
        // The term key is the given text plus "-name", so "laser" looks up "laser-name".
        itemName.text = LocalizationManager.GetTermTranslation(itemNameText + "-name").ToUpper();
    }
}
