using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shared helpers for scenes, screen tests, localized item names and small persisted flags.
/// </summary>
public static class Utilities
{
	// Set once a purchase removes the ads; a missing key means ads are shown.
	const string ADS_DISABLED_KEY = "ads-disabled";

	public static bool AdsIsEnabled()
	{
		return PlayerPrefs.GetInt(ADS_DISABLED_KEY, 0) == 0;
	}

	public static void DisableAds()
	{
		PlayerPrefs.SetInt(ADS_DISABLED_KEY, 1);
		PlayerPrefs.Save();
	}

	public static bool IsMainMenu()
	{
		return SceneManager.GetActiveScene().name == "hangar";
	}

	public static bool IsTestScene()
	{
		return SceneManager.GetActiveScene().name == "test-scene";
	}

	public static bool IsTutorial()
	{
		return SceneManager.GetActiveScene().name == "training-navigation";
	}

	/// <summary>
	/// True when the point is in front of the main camera and within margin pixels of the screen.
	/// </summary>
	public static bool ObjectInScreen(Vector3 point, float margin)
	{
		Camera camera = Camera.main;
		if (camera == null) return false;

		Vector3 screenPoint = camera.WorldToScreenPoint(point);
		return screenPoint.z > 0f
			&& screenPoint.x > -margin && screenPoint.x < Screen.width + margin
			&& screenPoint.y > -margin && screenPoint.y < Screen.height + margin;
	}

	public static void SetActiveFast(this GameObject go, bool active)
	{
		// Skips the call when nothing changes, which spares the enable/disable messages.
		if (go.activeSelf != active)
		{
			go.SetActive(active);
		}
	}

	/// <summary>
	/// Same rule as SpaceObject's own cache: child renderers with a "Standard" shader material.
	/// </summary>
	public static List<MeshRenderer> CacheMeshRenderers(Transform root)
	{
		List<MeshRenderer> meshRenderers = new List<MeshRenderer>();

		foreach (MeshRenderer meshRenderer in root.GetComponentsInChildren<MeshRenderer>(true))
		{
			var materials = Application.isPlaying ? meshRenderer.materials : meshRenderer.sharedMaterials;
			foreach (var material in materials)
			{
				if (material.shader.name.Contains("Standard") && !meshRenderers.Contains(meshRenderer))
				{
					meshRenderers.Add(meshRenderer);
				}
			}
		}

		return meshRenderers;
	}

	/// <summary>
	/// Items are localized under "&lt;name&gt;-name"; an item without a term keeps its catalogue name.
	/// </summary>
	public static string ItemNameToLocalizedName(string itemName)
	{
		string localized = LocalizationManager.GetTermTranslation(itemName + "-name");
		return string.IsNullOrEmpty(localized) ? itemName : localized;
	}

	public static string ItemNameToLocalizedDescription(string itemName)
	{
		return LocalizationManager.GetTermTranslation(itemName + "-description");
	}

	/// <summary>
	/// Player names travel as given at sign-in; an unnamed player shows as "unknown".
	/// </summary>
	public static string PlayerNameStringToPlayerName(string userName)
	{
		return string.IsNullOrEmpty(userName) ? LocalizationManager.GetTermTranslation("unknown") : userName;
	}

	public static string ToBoldItemName(this string s)
	{
		return "<b>" + s + "</b>";
	}

	public static string GetCurrencyColorHex(string currency)
	{
		// Credits in gold, crystals in cyan, anything else in white.
		switch (currency)
		{
			case "CR":
				return "#FFC83C";
			case "CRY":
				return "#3CDCFF";
			default:
				return "#FFFFFF";
		}
	}

	// Rating happens on the game's store page.
	public static void OpenRateUs()
	{
		ApplicationManager.Instance.OpenGooglePlayURL();
	}
}
