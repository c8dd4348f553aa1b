/*
 * Drives the engine sounds of the local player's ship: a looping sound whose pitch follows forward
 * speed, and start or finish sounds as the throttle moves. Awake subscribes Init to the
 * local-player start event. Init and OnDestroy hook or unhook the ship's throttle and Forsage
 * events only when eventCaster is the local player's ship, matched by hash code, and Update skips
 * other ships the same way. SetThrottle marks that a change has begun, and LateUpdate ends it on
 * the first frame the throttle holds still, so the two share m_throttle, m_oldThrottle and
 * m_throttleChanging.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SFXEngine : MonoBehaviour
{
	public SpaceShip eventCaster;
	public SFXPlayer startAndFinishPlayer, loopPlayer;
	public float minPitch, maxPitch;

	/// <summary>
	/// m_oldThrottle is the throttle as LateUpdate last saw it.
	/// </summary>
	private bool m_throttleChanging;
	private float m_throttle, m_oldThrottle, m_deltaThrottle;

	/// <summary>
	/// While set, the throttle start and finish sounds are suppressed so they do not cut off the
	/// Forsage sound.
	/// </summary>
	private bool m_forsage;

	public void Awake()
	{
		SpaceShipNetworkBehaviour.StartLocalPlayerEvent += Init;
	}

	public void Init()
	{
        if (eventCaster == null || SpaceShipNetworkBehaviour.Local == null || eventCaster.GetHashCode() != SpaceShipNetworkBehaviour.Local.owner.GetHashCode()) {
            return;
        }
		eventCaster.SetThrottleEvent += SetThrottle;		
		eventCaster.ForsageModeEvent += Forsage;
		loopPlayer.Play();
	}

	public void OnDestroy()
	{
		SpaceShipNetworkBehaviour.StartLocalPlayerEvent -= Init;
		if( eventCaster == null || SpaceShipNetworkBehaviour.Local == null || eventCaster.GetHashCode() != SpaceShipNetworkBehaviour.Local.owner.GetHashCode() )
        {
            return;
        }
        eventCaster.SetThrottleEvent -= SetThrottle;		
		eventCaster.ForsageModeEvent -= Forsage;
	}

	private void OnThrottleStartChanging(bool throttleChangingDirection)
	{
		if(!m_forsage)
		{
			// Clip 0 plays when the throttle rises and clip 1 when it falls.
			int id = throttleChangingDirection ? 0 : 1;
			startAndFinishPlayer.Play(id);
		}
	}

	private void OnThrottleFinishChanging()
	{
		if(!m_forsage)
		{
			startAndFinishPlayer.Stop(0.5f);
		}
	}

	public void Update()
	{
        if (eventCaster == null || SpaceShipNetworkBehaviour.Local == null || eventCaster.GetHashCode() != SpaceShipNetworkBehaviour.Local.owner.GetHashCode())
        {
            return;
        }

        // The result is a factor on the players' starting pitch. For example, minPitch 1, maxPitch
        // 0.5 and a forward speed of 100 give 1 + 100 * 0.01 * 0.5 = 1.5.
        float pitchValue = minPitch + eventCaster.spaceShipPhysicalBasedModel.GetLocalVelocity().z * 0.01f * maxPitch;
        startAndFinishPlayer.SetPitch(pitchValue);
        loopPlayer.SetPitch(pitchValue);
    }

	public void LateUpdate()
	{
		if(m_throttleChanging)
		{
			// If the throttle did not change since the last LateUpdate, the change is over, and
			// the start sound fades out after a 0.5 second delay.
			m_deltaThrottle = m_throttle - m_oldThrottle;
			m_oldThrottle = m_throttle;
			if(m_deltaThrottle == 0)
			{
				m_throttleChanging = false;
				OnThrottleFinishChanging();
			}
		}
	}

	public void SetThrottle( float throttle )
	{
		// The value is held to the range 0 to 1.5, so 2 becomes 1.5 and -0.3 becomes 0. A repeat
		// of the same value is ignored.
		float newThrottle = Mathf.Clamp(throttle, 0, 1.5f);
		if( m_throttle != newThrottle )
		{
			m_throttle = newThrottle;
			if(!m_throttleChanging)
			{
				m_throttleChanging = true;
				// The direction compares the new value with the last one LateUpdate saw, not with
				// the previous SetThrottle call.
				OnThrottleStartChanging( m_throttle - m_oldThrottle > 0 );
			}			
		}
	}

	public void Forsage( bool forsage )
	{
		m_forsage = forsage;
		if(m_forsage)
		{
			// Clip 0 fades out just before it ends, and the callback then clears m_forsage so
			// throttle sounds resume.
			startAndFinishPlayer.PlayWithFadeToEnd(0, () => {
				m_forsage = false;
			});
		}
		else
		{
			startAndFinishPlayer.Stop();
		}
	}
}
