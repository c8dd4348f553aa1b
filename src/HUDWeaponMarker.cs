/*
 * Shows one weapon's state on the HUD: charge count, heat gauge, preparation gauge, and a reload
 * indicator with a localized message. isReloading switches the display between normal and reload
 * modes. While it is set, heat updates are ignored and the count shows a reload mark or progress
 * instead of charges. Subclasses override the virtual methods to add visuals.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDWeaponMarker : MonoBehaviour {
	public Text chargeCount;
	public HUDRadialMarker heating;
	public HUDAngleMarker preparation;
    public HUDRotationMarker reloadingMarker;
    public HUDCustomizeGroup customizeGroup;
	public Animator textAnimator;
	public Text weaponMessage;
	public Image weaponHalo;
	public int weaponId;

	bool
		isReloading;

	bool
		isOverHeating;


	public virtual void SetChargeCount(int count, int maxCount)
	{
		if (isReloading)
		{
			if (chargeCount != null)
			{
				// This uses the localized term "r" in upper case, while ReloaingStart itself
				// writes a literal "R".
				chargeCount.text = I2.Loc.LocalizationManager.GetTermTranslation("r").ToUpper();
			}
		}
		else
		{
			if (chargeCount != null)
			{
				chargeCount.text = count.ToString();
			}
		}
	}

	public virtual void SetHeating(float heatingValue)
	{
		if (isReloading)
			return;

		// Heat is scaled to three quarters of the gauge, so overheating starts once the raw value
		// exceeds 1; for example, 1.2 becomes 0.9 and triggers it.
		heating.inputValue = heatingValue * 0.75f;


		if (heating.inputValue > 0.75f && !isOverHeating)
		{
			isOverHeating = true;
			textAnimator.SetBool("show", true);
			weaponMessage.text = I2.Loc.LocalizationManager.GetTermTranslation("overheating").ToUpper();
			textAnimator.SetTrigger("overheating");
		}

		// Both tests are strict, so a scaled value of exactly 0.75 keeps the current state.
		if (heating.inputValue < 0.75f && isOverHeating)
		{
			isOverHeating = false;
			textAnimator.SetBool("show", false);
		}
	}

	public virtual void SetPreparation(float inputPreparation)
	{
		if (preparation != null)
		{
			// Preparation is multiplied by 100, so 0.4 becomes 40.
			preparation.inputValue = inputPreparation * 100.0f;
		}
	}

	public virtual void Disable()
	{
		if (chargeCount != null)
		{
			chargeCount.text = "--";
		}

		if (preparation != null)
		{
			preparation.gameObject.SetActive(false);
		}
	}

	#region module Reloading
	public virtual void ReloaingStart(int charges)
	{
		isReloading = true;

		if (textAnimator != null)
		{
			textAnimator.SetTrigger("reloading");
		}

		if (heating != null)
		{
			// The heat gauge and the reload marker are shown as opposites, driven by the same
			// flag.
			heating.Show(!isReloading);
		}

        if (reloadingMarker != null)
        {
            reloadingMarker.Show(isReloading);
        }

        if (textAnimator != null)
        {
            textAnimator.SetBool("show", isReloading);
        }

        if (weaponMessage != null)
		{
			weaponMessage.text = I2.Loc.LocalizationManager.GetTermTranslation("reloading").ToUpper();
		}

		if (chargeCount != null)
		{
			chargeCount.text = "R";
		}
	}

	public virtual void ReloadingProgress(int moduleId, float progress)
	{
		if (chargeCount != null)
		{
			// Shown to one decimal place, so 0.46 becomes 0.5, with the separator taken from the
			// current culture.
			chargeCount.text = progress.ToString("F1");
		}
	}

	public virtual void ReloaingStop(int charges)
	{
		isReloading = false;

		if (heating != null)
		{
			heating.Show(!isReloading);
		}

        if (reloadingMarker != null)
        {
            reloadingMarker.Show(isReloading);
        }

        if (textAnimator != null)
		{
			textAnimator.SetBool("show", isReloading);
		}

		if (chargeCount != null)
		{
			chargeCount.text = charges.ToString();
		}
	}
	#endregion

	#region module Shooting
	public virtual void Shoot(int moduleId)
	{

	}
	#endregion

	#region module onLayout
	public virtual void Show()
	{
		this.gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		this.gameObject.SetActive(false);
	}

	public virtual void Reload()
	{
		// Recharge runs only when the ship has a weapon in the slot given by weaponId.
		if (PlayerInput.Instance.spaceShip.weapons[weaponId] != null)
		{
			PlayerInput.Instance.spaceShip.weapons[weaponId].Recharge();
		}
	}
	#endregion

	#region customize
	public virtual void SetColor(Color clr)
	{
		customizeGroup.SetColor(clr);
	}
	#endregion
}
