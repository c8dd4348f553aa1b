/*
 * Describes one store offer as an asset and keeps purchase records for offers in PlayerPrefs. A
 * record is the key "PurchasingOffer_" plus the offer id, and only its presence counts, so id "x"
 * is bought once "PurchasingOffer_x" exists. CanAppear combines these records with the item's
 * prerequisites and its once-only flag.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Data", menuName = "Offers/Market offer", order = 1)]
public class UIStoreOfferMarketItem : ScriptableObject
{
	private const string PURCHASE_KEY = "PurchasingOffer";

	[Header("Market Product ID (same as google/apple store)")]
	public string productId;

	[Header("Required products before Appear")]
	public List<string> requiredProductsBefore;

	[Header("Can buy only once?")]
	public bool canBuyOnce;

	[Header("Visual settings")]
	public Sprite icon;
	[TextArea]
	public string text;
	public string text2;
	public string text3;

	[Header("discount")]
	public float discount = 0.2f;

	public static bool IsBought(string offerId)
	{
		return PlayerPrefs.HasKey(PURCHASE_KEY + "_" + offerId);
	}

	public static void DeletePurchase(string offerId)
	{
		var key = PURCHASE_KEY + "_" + offerId;
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.DeleteKey(key);
		}
	}

	public static void SavePurchase(string offerId)
	{
		var key = PURCHASE_KEY + "_" + offerId;
		PlayerPrefs.SetInt(key, 1);
	}

	/// <summary>
	/// Null or empty prerequisites pass; otherwise every listed id must be bought. A once-only item
	/// that passes is then hidden if its own id is bought.
	/// </summary>
	public bool CanAppear()
	{
		var result = true;

		if (requiredProductsBefore != null && requiredProductsBefore.Count > 0)
		{
			foreach (var requirment in requiredProductsBefore)
			{
				if (!IsBought(requirment))
				{
					result = false;
					break;
				}
			}
		}

		if (canBuyOnce && result)
		{
			result = !IsBought(productId);
		}

		return result;
	}
}
