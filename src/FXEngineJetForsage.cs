/*
 * Plays the jet spark particles while forsage is on and stops them when forsage ends or the ship
 * is disabled; StateRenders toggles their emission without stopping the system.
 */
using UnityEngine;

public class FXEngineJetForsage : MonoBehaviour
{
	public ParticleSystem jetSparks;
	public SpaceShip owner;

	// Use this for initialization
	public void Start()
	{
		//throttle events		
		owner.ForsageModeEvent += OnForsageMode;
		owner.DisableSpaceObjectEvent += OnDisableSpaceObject;
		//------
	}

	public void OnDestroy()
	{
		//throttle events
		owner.ForsageModeEvent -= OnForsageMode;
		owner.DisableSpaceObjectEvent -= OnDisableSpaceObject;
		//------
	}

	public void OnForsageMode(bool inputForsage)
	{
		if (inputForsage)
		{
			jetSparks.Play();
		}
		else
		{
			jetSparks.Stop();
		}
	}

	public void OnDisableSpaceObject(SpaceObject owner)
	{
		jetSparks.Stop();
	}

	public void StateRenders(bool state)
	{
		var em = jetSparks.emission;
		// The emission module is a struct view onto the particle system, so setting it through
		// this copy still changes the system.
		em.enabled = state;
	}
}
