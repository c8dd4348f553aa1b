/*
 * Stretches the engine jet particle objects along their local z to follow the ship's throttle and
 * forsage events. The event handlers only set targets, and Update eases the flame length toward
 * them each frame.
 */
using UnityEngine;

public class FXEngineJetFlame : MonoBehaviour 
{
	public SpaceShip owner;
	public ParticleSystem[] jetsFlame;
	Vector3[] initialScale;
	private float targetThrottle;
	private float forsageThrottle;

	public float throttle { get; private set; }

	public bool scaleWithForsage = true;
	public bool scaleWithThrottle = true;
	public float flameSize = 1;

	// Use this for initialization
	public void Start () 
	{
		// owner must be a SpaceShipFighter or the cast throws; network-built ships start with a
		// flame target of 1.25.
		if (((SpaceShipFighter)owner).objectType == ResourceBuildManager.BuildType.network)
		{
			targetThrottle = 1.25f;
		}

		//throttle events
		owner.SetThrottleEvent += OnThrottleChange;
		owner.ForsageModeEvent += OnForsageMode;
		owner.DisableSpaceObjectEvent += OnDisableSpaceObject;
		//------

		initialScale = new Vector3[jetsFlame.Length];
		for (int i = 0; i < initialScale.Length; i++)
		{
			initialScale[i] = jetsFlame[i].transform.localScale;
		}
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
			forsageThrottle = 1.5f;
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
		// The target is (throttle if enabled + forsage if enabled) × flameSize, eased at
		// 5·deltaTime: with throttle 1, forsage 1.5 and size 1 the target is 2.5, and at 0.02 s
		// per frame the first step from 0 reaches 0.25.
		throttle = Mathf.Lerp(throttle, ((scaleWithThrottle ? targetThrottle : 0f) +(scaleWithForsage ? forsageThrottle : 0f)) * flameSize, 5 * Time.deltaTime);

		for (int i = 0; i < initialScale.Length; i++)
		{
			Vector3 newScale = initialScale[i];
			// z is replaced rather than scaled, so the prefab's own z scale is discarded while x
			// and y keep theirs.
			newScale.z = throttle;
			jetsFlame[i].transform.localScale = newScale;
		}
	}

	public void StateRenders(bool state)
	{
		foreach (var jetFlame in jetsFlame)
		{
			var em = jetFlame.emission;
			em.enabled = state;
		}
	}
}
