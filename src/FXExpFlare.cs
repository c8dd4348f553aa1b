/*
 * A one-shot flare flash: Play sets full strength, which decays at 5 per second to 0 within 0.2 s
 * and feeds the base class's flare target.
 */
using UnityEngine;

public class FXExpFlare : FXFlareIntensity, IFX
{
	private float flashStrength;

    public override void Update()
    {
		if (flashStrength != 0)
		{
			flashStrength -= Time.deltaTime * 5f;
			flashStrength = Mathf.Clamp(flashStrength, 0, 1);

            SetEngineFlareStrength(flashStrength);
		}

        base.Update();

    }

    public void Play(int inputModuleId)
    {
		flashStrength = 1f;
	}

    public void Stop()
    {
        flashStrength = 0f;

    }
}
