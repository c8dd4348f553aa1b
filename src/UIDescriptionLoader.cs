/*
 * Fills a Text with the localized term for descriptionCode, upper-cased on request. If no Text is
 * assigned, it uses one on the same object.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UIDescriptionLoader : MonoBehaviour
{
    public string descriptionCode;
    public Text currentText;
    public bool upperText;

    public string description { get; protected set; }

    public void Start()
    {
        Init();
    }

    public virtual void Init()
    {
        if (currentText == null)
        {
            currentText = gameObject.GetComponent<Text>();
        }

        description = LocalizationManager.GetTermTranslation(descriptionCode);

        // A term with no translation shows its code instead of an empty label.
        string textToShow = !string.IsNullOrEmpty(description) ? description : descriptionCode;

        currentText.text = upperText ? textToShow.ToUpper() : textToShow;
    }
}
