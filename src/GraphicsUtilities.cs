using UnityEngine;

/// <summary>
/// Graphics settings chosen in UISettings, kept in PlayerPrefs so each one is saved as it is set.
/// </summary>
public static class GraphicsUtilities
{
	// UISettings reads "verticalSync" directly as 0/1, so that key is fixed.
	const string VERTICAL_SYNC_KEY = "verticalSync";
	const string GRAPHICS_LEVEL_KEY = "graphics-level";
	const string CAMERA_VIEW_MODE_KEY = "camera-view-mode";
	const string SHIPS_LEVEL_KEY = "ships-level";
	const string FLARES_KEY = "flares";
	const string POST_PROCESSING_KEY = "post-processing";
	const string DAMAGE_INDICATOR_KEY = "damage-indicator";

	public static bool CurrentVerticalSync
	{
		get { return PlayerPrefs.GetInt(VERTICAL_SYNC_KEY, 0) == 1; }
		set { SetInt(VERTICAL_SYNC_KEY, value ? 1 : 0); }
	}

	/// <summary>
	/// Until the player picks one, the quality level the device started with.
	/// </summary>
	public static int CurrentGraphicsLevel
	{
		get { return PlayerPrefs.GetInt(GRAPHICS_LEVEL_KEY, QualitySettings.GetQualityLevel()); }
		set { SetInt(GRAPHICS_LEVEL_KEY, value); }
	}

	public static int CurrentCameraViewMode
	{
		get { return PlayerPrefs.GetInt(CAMERA_VIEW_MODE_KEY, 0); }
		set { SetInt(CAMERA_VIEW_MODE_KEY, value); }
	}

	public static int CurrentShipsLevel
	{
		get { return PlayerPrefs.GetInt(SHIPS_LEVEL_KEY, 0); }
		set { SetInt(SHIPS_LEVEL_KEY, value); }
	}

	public static bool CurrentFlares
	{
		get { return PlayerPrefs.GetInt(FLARES_KEY, 1) == 1; }
		set { SetInt(FLARES_KEY, value ? 1 : 0); }
	}

	public static bool CurrentPostProcessing
	{
		get { return PlayerPrefs.GetInt(POST_PROCESSING_KEY, 1) == 1; }
		set { SetInt(POST_PROCESSING_KEY, value ? 1 : 0); }
	}

	public static bool DamageIndicator
	{
		get { return PlayerPrefs.GetInt(DAMAGE_INDICATOR_KEY, 1) == 1; }
		set { SetInt(DAMAGE_INDICATOR_KEY, value ? 1 : 0); }
	}

	static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}
}
