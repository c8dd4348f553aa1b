/*
 * Fills one transaction row: the operation word and date go in the first label, the signed amount
 * with its currency name in the second, and the product name in the third. Currency, ship and
 * module records come from BackendManager. Init throws when the date cannot be parsed, and the log
 * list catches that and drops the row.
 */
using System;
using I2.Loc;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UITransactionsLogButton : MonoBehaviour
{
    public Text operationLabel;
    public Text valueLabel;
    public Text productLabel;

    private HttpTransaction m_transaction;

    public void Init(HttpTransaction transaction)
    {
        m_transaction = transaction;
        string operation = "sale";
        string sign = "+";
        Color color = Color.green;
        // A value of zero counts as a sale with a plus. A negative value already prints its own
        // minus sign, so no sign is added.
        if (m_transaction.value < 0)
        {
            operation = "purchase";
            sign = string.Empty;
            color = Color.red;
        }

        operationLabel.text = LocalizationManager.GetTermTranslation(operation).ToUpper() + "\n" + DateTime.Parse(transaction.date).ToString("dd.MM.yyyy HH:mm:ss");
        valueLabel.text = string.Format("{0}{1} {2}", sign, transaction.value.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat), BackendManager.GetCurrency(transaction.currencyId).name).ToUpper();
        valueLabel.color = color;

        string product = string.Empty;
        // Any product type other than these three leaves the product label empty.
        switch (transaction.productType)
        {
            case "ship":
                HttpShip ship = BackendManager.GetShip(transaction.product);
                product = Utilities.ItemNameToLocalizedName(ship.name);
                break;
            case "module":
                HttpModule module = BackendManager.GetModule(transaction.product);
                product = Utilities.ItemNameToLocalizedName(module.name);
                break;
            case "mission":
                // Missions replace the operation text set above with the mission term, keeping the
                // same date format, and use a fixed localized reward line as the product.
                operationLabel.text = LocalizationManager.GetTermTranslation("mission").ToUpper() + "\n" + DateTime.Parse(transaction.date).ToString("dd.MM.yyyy HH:mm:ss");
                product = LocalizationManager.GetTermTranslation("reward-for-participating-in-the-battle") + ":\n" + LocalizationManager.GetTermTranslation("abandoned-ore-extraction-site-B-36A");
                break;
        }

        productLabel.text = product;
    }
}
