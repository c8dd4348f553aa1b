/*
 * Spins the object at a fixed speed, with a direction that drifts smoothly.
 */
using UnityEngine;

public partial class RandomRotation : MonoBehaviour
{

    public float speed; //!< rotate speed
		
	private Transform m_transform;

    public void Start()
    {
        m_transform = GetComponent<Transform>();
        // generating initial vectors
        startRotation = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
    }

    public void Update()
    {
        // Each axis samples Perlin noise along its own path, offset by the random start angles.
        // Normalizing keeps only the direction, so the Euler step always has length speed times
        // deltaTime.
        m_transform.Rotate(new Vector3(
            Mathf.PerlinNoise(startRotation.x + Time.time * 0.5f, 0f),
            Mathf.PerlinNoise(0f, startRotation.y + Time.time * 0.5f + 50f),
            Mathf.PerlinNoise(startRotation.z + Time.time * 0.5f + 100f, startRotation.z + Time.time * 0.5f + 100f)).normalized * speed * Time.deltaTime);
    }
}
