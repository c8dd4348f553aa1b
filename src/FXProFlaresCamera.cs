/*
 * Points the flare batch at this object's camera on enable and on start, and ForceRefresh makes
 * the batch pick up the change. It returns early when flares are off, or when there is no
 * controller or no batch.
 */
using UnityEngine;

public class FXProFlaresCamera : MonoBehaviour {

	[SerializeField]
	private Camera mainCamera;

	private void OnEnable() {
		SetupCamera();
	}

	private void Start () {
		SetupCamera();
	}

	public void SetupCamera() {
		if (!GraphicsUtilities.CurrentFlares) 
			return;

		var controller = FXProFlaresController.Instance;
		if (controller == null) 
			return;

		
		ProFlareBatch flareBatch = controller.GetFlareBatch();

		if (flareBatch == null) 
			return;

		flareBatch.GameCamera = mainCamera;
		flareBatch.GameCameraTrans = mainCamera.transform;
		flareBatch.ForceRefresh();
	}
}
