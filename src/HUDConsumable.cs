/*
 * Drives one consumable's HUD slot. Each frame, it reads the matching effect from the local ship's
 * ConsumablesManager along with the stored count. From these it sets the Animator flags, fill
 * images and count label. Use asks PlayerInput to spend the item and plays the trigger and sound
 * only on success.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDConsumable : MonoBehaviour
{
	[SerializeField]
	private ConsumableType consmbaleType = default;

	[SerializeField]
	private Animator animator = default;
	[SerializeField]
	private Image reloadImage = default;
	[SerializeField]
	private Image usingTimeImage = default;
	[SerializeField]
	private Text value = default;

	[SerializeField]
	private AudioSource useSource = default;
	[SerializeField]
	private AudioClip useSound = default;

	private Color defaultColor;

	private ConsumablesManager consumableManager;
	/// <summary>
	/// Returns null while there is no player input or ship; the first manager found is cached and
	/// reused.
	/// </summary>
	private ConsumablesManager ConsumableManager
	{
		get
		{
			var localPlayerInput = PlayerInput.Instance;
			if (localPlayerInput == null)
				return null;

			if (localPlayerInput.spaceShip == null)
				return null;

			if (consumableManager == null)
			{
				consumableManager = localPlayerInput.spaceShip.GetComponent<ConsumablesManager>();
			}

			return consumableManager;
		}
	}

	private void Start()
	{
		defaultColor = value.color;
	}

	private void Update()
	{
		var consumableManager = ConsumableManager;
		if (consumableManager == null)
			return;
		
		var ce = consumableManager.GetConsumableEffect(consmbaleType);
		var consumableCount = ConsumableTypeMethods.GetCount(consmbaleType);

		var currentUsingProcent = 0f;
		// Without an effect, the slot shows no usage and a full reload fill. A count of 0 or less
		// keeps the fill full; otherwise the fill is 1 minus the reloading fraction, so 0.25 gives
		// 0.75.
		var currentReloadingProcent = 1f;
		var isReloading = false;
		var isUsing = false;
		var isDisabled = consumableCount <= 0;

		if(ce != null)
		{
			currentUsingProcent = ce.GetCurrentDurationProcent();
			currentReloadingProcent = isDisabled ? 1f : 1f - ce.GetCurrentReloadingProcent();

			isReloading = ce.IsReloading();
			isUsing = ce.IsUsing();
		}

		animator.SetBool("Reloading", isReloading);
		animator.SetBool("Using", isUsing);
		animator.SetBool("Disabled", isDisabled);

		value.text = consumableCount.ToString();
		value.color = consumableCount > 0 ? defaultColor : Color.red;

		usingTimeImage.fillAmount = currentUsingProcent;
		reloadImage.fillAmount = currentReloadingProcent;
	}

	public void Use() {
		var isSuccess = PlayerInput.Instance.UseConsumable(consmbaleType);

		if (!isSuccess)
			return;

		animator.SetTrigger("Use");

		if (useSound != null && useSource != null)
			useSource.PlayOneShot(useSound);
	}
}
