/*
 * On Start, writes StoreManager's price string for productId into the Text on the same object,
 * once.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UITextPrice : MonoBehaviour {

	public string productId;

	public void Start()
	{
		this.GetComponent<Text>().text = StoreManager.Instance.GetPriceString(productId);
	}

}
