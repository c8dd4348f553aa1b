/*
 * Spins its transform about local z at a rate driven by the ship's throttle and forsage events,
 * easing toward the target rate each frame.
 */
using UnityEngine;

public class FXEngineJetRotate : MonoBehaviour 
{
	public SpaceShip owner;
	private float targetThrottle;
	private float forsageThrottle;

	public float speed;

	public float throttle { get; private set; }

	// Use this for initialization
	public void Start () 
	{
		//throttle events
		owner.SetThrottleEvent += OnThrottleChange;
		owner.ForsageModeEvent += OnForsageMode;
		owner.DisableSpaceObjectEvent += OnDisableSpaceObject;
		//------
	}

	public void OnDestroy()
	{
		//throttle events
		owner.SetThrottleEvent -= OnThrottleChange;
		owner.ForsageModeEvent -= OnForsageMode;
		owner.DisableSpaceObjectEvent -= OnDisableSpaceObject;
		//------
	}

	public void OnThrottleChange(float inputThrottle)
	{
		targetThrottle = inputThrottle;
	}

	public void OnForsageMode(bool inputForsage)
	{				
		if (inputForsage)
		{
			forsageThrottle = .5f;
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
	}

	// Update is called once per frame
	public void Update () 
	{
		// The 0.2 floor keeps it turning at idle, and throttle 1 plus forsage aims at 1.7.
		throttle = Mathf.Lerp(throttle, 0.2f + targetThrottle + forsageThrottle, 5 * Time.deltaTime);
		// Each frame turns it by speed × throttle × deltaTime degrees, so speed 360 at throttle 1
		// makes one turn per second.
		transform.localRotation *= Quaternion.Euler(Vector3.forward * speed * throttle * Time.deltaTime);
	}
}
