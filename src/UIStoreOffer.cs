/*
 * Shows one store offer and sends its product id to UIStore.Purchase when bought. LoadOffer fills
 * it from a UIStoreOfferMarketItem, and every frame CheckOffer switches a once-only offer between
 * its buy buttons and its already-bought buttons according to the purchase record that
 * UIStoreOfferMarketItem keeps.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStoreOffer : MonoBehaviour
{
	[SerializeField]
	private UIStore store;
	[SerializeField]
	private Button offerButton;
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private Image offerIcon;

	[SerializeField]
	private Text offerText;
	[SerializeField]
	private Text offerText2;
	[SerializeField]
	private Text offerText3;
	[SerializeField]
	private Text offerPriceText;
	[SerializeField]
	private Text offerDiscountText;

	[SerializeField]
	private string offerId = string.Empty;

	[SerializeField]
	private RectTransform buyButtonGroup;
	[SerializeField]
	private RectTransform AlreadyButtonGroup;

	/// <summary>
	/// Copied from the item's canBuyOnce; while false, CheckOffer changes nothing, so reusable
	/// offers keep the buttons they already have.
	/// </summary>
	private bool onlyOneBuy;

	void Update()
	{
		CheckOffer();
	}

	private void CheckOffer()
	{
		if (string.IsNullOrEmpty(offerId)) return;

		if (!onlyOneBuy) return;

		if (UIStoreOfferMarketItem.IsBought(offerId))
		{
			BlockOffer();
		}
		else
		{
			ResetOffer();
		}
	}

	/// <summary>
	/// Both this and BlockOffer write interactable only when it differs.
	/// </summary>
	private void ResetOffer()
	{
		if (!offerButton.interactable)
			offerButton.interactable = true;

		Utilities.SetActiveFast(buyButtonGroup.gameObject, true);
		Utilities.SetActiveFast(AlreadyButtonGroup.gameObject, false);
	}

	private void BlockOffer()
	{
		if (offerButton.interactable)
			offerButton.interactable = false;

		Utilities.SetActiveFast(buyButtonGroup.gameObject, false);
		Utilities.SetActiveFast(AlreadyButtonGroup.gameObject, true);
	}

	public void OnAppear()
	{
		animator.SetTrigger("Appear");
	}

	public void Purchase()
	{
		store.Purchase(offerId);
	}

	public void LoadOffer(UIStoreOfferMarketItem item)
	{
		offerId = item.productId;
		onlyOneBuy = item.canBuyOnce;
		offerIcon.sprite = item.icon;
		offerText.text = item.text;
		// discount is a fraction shown as a whole negative percent: 0.2 gives "-20%", -0.35 also
		// gives "-35%" through the absolute value, and the cast truncates, so 0.155 gives "-15%".
		offerDiscountText.text = "-" + ((int)Mathf.Abs(item.discount * 100f)).ToString() + "%";
		offerPriceText.text = StoreManager.Instance.GetPriceString(offerId);

		// text2 and text3 are translation terms, uppercased and set only when both the label and
		// the term exist; text is written as given.
		if (offerText2 != null && !string.IsNullOrEmpty(item.text2))
		{
			offerText2.text = I2.Loc.LocalizationManager.GetTermTranslation(item.text2).ToUpper();
		}

		if (offerText3 != null && !string.IsNullOrEmpty(item.text3))
		{
			offerText3.text = I2.Loc.LocalizationManager.GetTermTranslation(item.text3).ToUpper();
		}
	}
}
