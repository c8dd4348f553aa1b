using UnityEngine;

public class FXExpFlare : FXFlareIntensity, IFX
{
	private float initBrgh;

    public override void Update()
    {
		// After Play the target falls from 1 to 0 within 0.2 s. Zero means no override.
		if (initBrgh != 0)
		{
			initBrgh -= Time.deltaTime * 5f;
			initBrgh = Mathf.Clamp(initBrgh, 0, 1);

            SetEngineFlareStrength(initBrgh);
		}

        // The base then eases the actual strength towards that target.
        base.Update();

    }

    public void Play(int inputModuleId)
    {
		initBrgh = 1f;
	}

    public void Stop()
    {
        initBrgh = 0f;

    }
}
