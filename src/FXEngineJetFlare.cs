/*
 * Drives the brightness of the engine lens flares from throttle and forsage events, easing the
 * value each frame and passing it to each FXFlareIntensity. When the ship is disabled the flare
 * fades and its object is destroyed after 12 seconds; when the ship is destroyed it detaches from
 * it.
 */
using UnityEngine;

public class FXEngineJetFlare : MonoBehaviour
{
	public FXFlareIntensity[] jetsFlare;

	private float targetThrottle;
	private float forsageThrottle;

	public SpaceShip owner;

	public float throttle { get; private set; }

	// Use this for initialization
	public void Start()
	{
		//throttle events
		owner.SetThrottleEvent += OnThrottleChange;
		owner.ForsageModeEvent += OnForsageMode;
		owner.DisableSpaceObjectEvent += OnDisableSpaceObject;
		owner.DestroyShipEvent += OnShipDestroy;
		//------


		if (((SpaceShipFighter)owner).objectType == ResourceBuildManager.BuildType.network)
		{
			targetThrottle = 1f;
		}
	}

	public void OnDestroy()
	{
		//throttle events
		owner.SetThrottleEvent -= OnThrottleChange;
		owner.ForsageModeEvent -= OnForsageMode;
		owner.DisableSpaceObjectEvent -= OnDisableSpaceObject;
		owner.DestroyShipEvent -= OnShipDestroy;
		//------
	}

	public void OnShipDestroy()
	{
		// Unparented so it is not torn down with the ship's hierarchy and can keep fading on its
		// own.
		transform.SetParent(null);

		targetThrottle = 0f;
		forsageThrottle = 0f;
	}

	public void OnThrottleChange(float inputThrottle)
	{
		targetThrottle = inputThrottle;
	}

	public void OnForsageMode(bool inputForsage)
	{
		if (inputForsage)
		{
			forsageThrottle = 0.5f;
		}
		else
		{
			forsageThrottle = 0f;
		}
	}

	public void OnDisableSpaceObject(SpaceObject owner)
	{
		targetThrottle = 0f;
		forsageThrottle = 0f;

		Destroy(gameObject, 12f);
	}

	// Update is called once per frame
	public void Update()
	{
		// The 0.1 floor keeps an idle glow, and full throttle plus forsage aims at 1.6.
		throttle = Mathf.Lerp(throttle, 0.1f + targetThrottle + forsageThrottle, 5 * Time.deltaTime);
		foreach (var jetFlare in jetsFlare)
		{
			jetFlare.SetEngineFlareStrength(throttle);
		}
	}

	public void StateRenders(bool state)
	{
		foreach (var jetFlare in jetsFlare)
		{
			jetFlare.StateRenders(state);
		}
	}
}
