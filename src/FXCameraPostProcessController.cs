/*
 * Applies the graphics post-processing setting to amplifyPost at start and, when that setting is
 * on, loads settings for the active scene into the component's lookup textures and blend amount
 * from a resource named after that scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FXCameraPostProcessController : MonoBehaviour
{
    [SerializeField]
    private AmplifyColorBase amplifyPost; //амплифай

    private void Start()
    {
		var enableColor = CheckGraphicSettings();
		if (!enableColor)
		{
			return;
		}

		LoadAmplifyColor();
    }

	public bool CheckGraphicSettings()
	{
        var enablePostProcessing = GraphicsUtilities.CurrentPostProcessing;
		if (amplifyPost != null)
		{
			// The component's enabled flag mirrors the setting, and LoadAmplifyColor checks that
			// flag before loading anything.
			amplifyPost.enabled = enablePostProcessing;
		}

		return enablePostProcessing;
	}

    private void LoadAmplifyColor()
    {
        if (amplifyPost == null || amplifyPost.enabled == false)
            return;


        var scene = SceneManager.GetActiveScene().name;

        // A scene without a matching asset leaves the component as the setting left it.
        var asset = Resources.Load<MapPostProcessSettings>("postprocessing/" + scene);
        if (asset != null)
        {
            amplifyPost.enabled = asset.AmplifyColor;
            amplifyPost.LutTexture = asset.AmplifyLutTexture;
            amplifyPost.LutBlendTexture = asset.AmplifyLutBlendTexture;
            amplifyPost.BlendAmount = asset.AmplifyIntencity;
        }
    }
}
