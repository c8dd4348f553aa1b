/*
 * Plays and stops a bundle of optional effects together: particles, animation, lens flare and any
 * IFX behaviours. It plays on every enable, and CompleteUsing stops it and returns the object to
 * the reusable pool.
 */
using UnityEngine;

public sealed class FXController : MonoBehaviour
{
	public ParticleSystem FXParticleSystem;
    public Animation FXAnimation;
    public LensFlare FXFlare;

    public MonoBehaviour[] IFXObjects;

    public void OnEnable()
    {
        Play();
    }

    public void CompleteUsing()
    {
        Stop();
        ResourceLoader.Instance.PutReusableInPool(gameObject);
    }

    public void Play()
	{
		// On a server, except in a test scene, all visuals are skipped.
		if (!Utilities.IsTestScene() && ApplicationManager.Instance.isServer)
		{
			return;
		}

		if (FXParticleSystem != null)
		{
			FXParticleSystem.Play();
		}

        if (FXAnimation != null)
        {
            FXAnimation.Play();
        }

		if (FXFlare != null)
		{
			FXFlare.enabled = true;
		}

        // Each entry must implement IFX or the cast throws, and its array index is passed as
        // Play's id.
        for (int i = 0; i < IFXObjects.Length; i++)
        {
            ((IFX)IFXObjects[i]).Play(i);
        }
    }

	public void Stop()
	{
		if (!Utilities.IsTestScene() && ApplicationManager.Instance.isServer)
		{
			return;
		}

		if (FXParticleSystem != null)
		{
			FXParticleSystem.Stop();
		}

		if (FXAnimation != null)
		{
			FXAnimation.Stop();
		}

        if (FXFlare != null)
        {
			FXFlare.enabled = false;
        }

        for (int i = 0; i < IFXObjects.Length; i++)
        {
            ((IFX)IFXObjects[i]).Stop();
        }
    }
}
