/*
 * Turns over-G input into camera shake: the ship's over-G event feeds one shared intensity, and
 * every noiseDelay seconds each NoiseFX is moved along a random unit direction scaled by that
 * intensity.
 */
using UnityEngine;

public class FXCameraNoiseGenerator : MonoBehaviour 
{
	public NoiseFX[] noiseFXs;
	public float noiseDelay;

	private static float noiseIntensity;

    private float startTime;

    public void Start()
    {
        PlayerInput.Instance.spaceShip.OverGEvent += AddIntensity;
    }

    public void OnDestroy()
    {
        PlayerInput.Instance.spaceShip.OverGEvent -= AddIntensity;
    }

    public static void AddIntensity(float intensity)
	{
        noiseIntensity += intensity;

		// Kept in 0..1, so 0.7 plus 0.5 yields 1.
		noiseIntensity = Mathf.Clamp(noiseIntensity, 0, 1);
	}

	public static Vector3 CreateRandomVector()
	{
		return new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
	}

    public void Update()
	{
		if (Time.time > startTime + noiseDelay)
		{
			foreach (var noiseFX in noiseFXs)
			{
				noiseFX.SetRandomPosition(CreateRandomVector() * noiseIntensity);
			}

			// Cleared after use so the next shake holds only what arrived in the new window.
			noiseIntensity = 0;

			startTime = Time.time;
		}
	}
}
