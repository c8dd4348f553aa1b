/*
 * Updates the pilot license panel from character data raised by Hangar.onCharacterDataEvent.
 * Premium characters get the advanced colour, logo, expiry time and extend button; others get the
 * basic look with dimmed text and an activate button. The handler is added in Start and removed in
 * OnDestroy, so a destroyed panel gets no further updates.
 */
using UnityEngine;
using System;
using I2.Loc;
using UnityEngine.UI;

public class UIPilotLicense : MonoBehaviour {

    public Color basicLicenseColor;
    public Color advancedLicenseColor;
    public Image background;

    public GameObject logoBasic;
    public GameObject logoAdvanced;

    public UIDynamicDescriptionLoader licenseTypeLabel;
    public UIDynamicDescriptionLoader licenseValidityLabel;

    public CanvasGroup textsCanvasGroup;

    public GameObject activateButton;
    public GameObject extendButton;

    public void Start()
    {
        Hangar.onCharacterDataEvent += OnCharacterInfoChange;
    }

    public void OnDestroy()
    {
        Hangar.onCharacterDataEvent -= OnCharacterInfoChange;
    }
	
	public void OnCharacterInfoChange (HttpCharacter character)
	{
        bool isAdvancedLicense = character.premium;

        background.color = isAdvancedLicense ? advancedLicenseColor : basicLicenseColor;

        logoBasic.SetActive(!isAdvancedLicense);
        logoAdvanced.SetActive(isAdvancedLicense);

        licenseTypeLabel.SetValue(LocalizationManager.GetTermTranslation(isAdvancedLicense ? "advanced-pilot-license" : "basic-pilot-license").ToLower() );
        // premiumDate is parsed with the current culture and shown as day.month.year with 24-hour
        // time. A null or unparseable value makes DateTime.Parse throw.
        licenseValidityLabel.SetValue(isAdvancedLicense ? DateTime.Parse(character.premiumDate).ToString("dd.MM.yyyy HH:mm:ss") : LocalizationManager.GetTermTranslation("unlimited-license").ToLower());

        textsCanvasGroup.alpha = isAdvancedLicense ? 1f : 0.3f;

        activateButton.SetActive(!isAdvancedLicense);
        extendButton.SetActive(isAdvancedLicense);
    }

    public void ActivateAdvancedLicense()
    {
        // Activation only opens a notice; no request is made.
        UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("alpha-not-available").ToUpper(), LocalizationManager.GetTermTranslation("we-are-working"), LocalizationManager.GetTermTranslation("ok").ToUpper(), null);
    }

}
