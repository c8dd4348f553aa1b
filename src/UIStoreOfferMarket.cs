/*
 * Builds the limited-offer list from UIStoreOfferMarketItem assets loaded from Resources and
 * instantiates one UIStoreOffer per shown item under offerRect. Generation is deferred:
 * ResetOffers only raises RequiredGenerateOffers, and the next Update regenerates once and clears
 * it. Each regeneration destroys the previous offer objects first, then shows every item that
 * CanAppear or, when none can, the already-bought items with no prerequisites.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class UIStoreOfferMarket : MonoBehaviour
{
	[Header("Debug only")]
	[SerializeField]
	private List<UIStoreOffer> offers;
	[SerializeField]
	private string offersResourcePath = "offers";
	[SerializeField]
	private List<UIStoreOfferMarketItem> marketItems;

	[SerializeField]
	private UIStoreOffer offerReference;
	[SerializeField]
	private RectTransform offerRect;

	void Awake()
	{
		ResetOffers();
	}

	public void ResetOffers()
	{
		RequiredGenerateOffers = true;
	}

	private void LoadOffersReferences()
	{
		if (marketItems == null) marketItems = new List<UIStoreOfferMarketItem>();

		// Loads every item in the offersResourcePath folder and sorts by discount ascending, so
		// 0.1 comes before 0.3.
		marketItems = Resources.LoadAll<UIStoreOfferMarketItem>(offersResourcePath + "/").ToList();
		if (marketItems.Count > 0)
		{
			marketItems = marketItems.OrderBy(item => item.discount).ToList();
		}
	}

	public bool RequiredGenerateOffers;

	void Update()
	{
		if (!RequiredGenerateOffers) return;

		GenerateProducts();

		RequiredGenerateOffers = false;
	}

	public void GenerateProducts()
	{
		// Loading happens only while the list is null or empty, so a non-empty inspector list is
		// used as is.
		if (marketItems == null || marketItems.Count == 0)
		{
			LoadOffersReferences();
		}

		if (offers == null) offers = new List<UIStoreOffer>();

		DeleteLastOffers();

		if (AnyOfferAvailable())
		{
			foreach (var item in marketItems)
			{
				if (item.CanAppear())
				{
					CreateOffer(item);
				}
			}
		}
		else
		{
			CreateBlankOffers();
		}
	}

	private void CreateBlankOffers()
	{
		// when not any available offer gui, we show one variation of purchase
		foreach (var item in marketItems)
		{
			if (UIStoreOfferMarketItem.IsBought(item.productId) && item.requiredProductsBefore.Count == 0)
			{
				CreateOffer(item);
			}
		}
	}

	private bool AnyOfferAvailable()
	{
		var value = false;

		foreach (var item in marketItems)
		{
			if (item.CanAppear())
			{
				value = true;
				break;
			}
		}

		return value;
	}

	private void CreateOffer(UIStoreOfferMarketItem item)
	{
		// The copy is parented with worldPositionStays false so its local layout values hold under
		// offerRect, then activated and filled.
		UIStoreOffer newOffer = Instantiate<UIStoreOffer>(offerReference);
		RectTransform newOfferRect = newOffer.GetComponent<RectTransform>();
		newOfferRect.SetParent(offerRect.transform, false);
		newOffer.gameObject.SetActive(true);
		newOffer.LoadOffer(item);
		offers.Add(newOffer);
	}

	private void DeleteLastOffers()
	{
		if (offers.Count > 0)
		{
			foreach (var offer in offers)
			{
				Destroy(offer.gameObject);
			}
			offers.Clear();
		}
	}
}
