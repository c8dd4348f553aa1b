/*
 * Sets a lens flare's brightness each frame from the flare's distance to the main camera, a
 * smoothed strength set through SetEngineFlareStrength, and a small random flicker.
 */
using UnityEngine;

public class FXFlareIntensity : MonoBehaviour
{
	public LensFlare lensFlare;

	public AnimationCurve flareIntensityCurve;

	public float engineFlareStrength;

	public float engineStrength = 1f;

	public float engineFlareStrengthMinRandom = 0.95f;
	public float engineFlareStrengthMaxRandom = 1.05f;

	private Color flameColor;

	private Color particlesColor;

	private float targetEngineStrength;

    public void SetEngineFlareStrength(float strength)
    {
        targetEngineStrength = strength;
    }

    public virtual void Start()
    {
        // Starts at full strength until a caller sets another target.
        targetEngineStrength = 1f;
    }

    public virtual void Update()
    {
		if (Camera.main != null)
		{
			engineFlareStrength = Mathf.Lerp(engineFlareStrength, targetEngineStrength, 10 * Time.deltaTime);

			float dist = 1f;

			dist = Vector3.Distance(transform.position, Camera.main.transform.position);

			// Brightness is curve(distance) × engineStrength × smoothed strength × a random
			// factor, 0.95 to 1.05 by default, drawn anew every frame; without a main camera
			// nothing changes.
			lensFlare.brightness = flareIntensityCurve.Evaluate(dist) * engineStrength * engineFlareStrength * Random.Range(engineFlareStrengthMinRandom, engineFlareStrengthMaxRandom);
		}
    }

	public void StateRenders(bool state)
	{
		lensFlare.enabled = state;
	}
}
