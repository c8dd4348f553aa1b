/*
 * Eases a flare's global scale toward a target with SmoothDamp over roughly 0.3 seconds once
 * StartShow is called; Clear snaps the scale to zero without stopping the easing.
 */
using UnityEngine;

public class FXProFlareScaler : MonoBehaviour {

	[SerializeField]
	private ProFlare proFlare;

	private bool mStartScale;
	private float mRefTargetScale;
	private float mTargetScale = 100;

	private void Start () {
	}

	private void Update () {
		if (!mStartScale)
			return;

		proFlare.GlobalScale = Mathf.SmoothDamp(proFlare.GlobalScale, mTargetScale, ref mRefTargetScale, 0.3f);
	}

	public void Clear() {
		proFlare.GlobalScale = 0;
	}

	public void StartShow( float scaleTarget = 100) {
		mStartScale = true;
		mTargetScale = scaleTarget;
	}

    
}
