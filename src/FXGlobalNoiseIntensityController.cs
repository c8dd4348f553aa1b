/*
 * Eases the static noiseIntensity toward 0.1 plus the static throttle each physics step and clamps
 * it to 0..1: throttle 0.5 aims at 0.6, while throttle 1 aims at 1.1 and is capped at 1.
 */
using UnityEngine;

public class FXGlobalNoiseIntensityController : MonoBehaviour
{
	public static float noiseIntensity;
	public static float throttle;

    public float smooth;
    
	private static float m_baseNoiseIntensity = 0.1f;
	private static float lastTime;
	private static float deltaTime;

    private float startTime;

    public void FixedUpdate()
    {
        noiseIntensity = Mathf.Lerp(noiseIntensity, m_baseNoiseIntensity + throttle, smooth * Time.deltaTime);
        noiseIntensity = Mathf.Clamp(noiseIntensity, 0, 1);
    }
}
