using System.Collections;
using UnityEngine;

/// <summary>
/// Target finder of a bot, on a child of its ship: the nearest enabled enemy fighter within
/// targetingRange, looked up twice a second.
/// </summary>
public class AIAutoTargetExtension : MonoBehaviour
{
	public float targetingRange;

	public SpaceShipFighter target { get; private set; }

	private SpaceShipFighter m_owner;
	private float m_nextScan;

	void Start()
	{
		m_owner = transform.parent.GetComponent<SpaceShipFighter>();
	}

	void Update()
	{
		if (Time.time < m_nextScan)
			return;
		m_nextScan = Time.time + 0.5f;

		target = null;
		float nearest = targetingRange;
		foreach (DictionaryEntry entry in SpaceObject.spaceObjects)
		{
			// Training targets and other plain space objects are not fighters and are passed over.
			SpaceShipFighter candidate = entry.Value as SpaceShipFighter;
			if (candidate == null || !candidate.enabled || candidate.objectGroup == m_owner.objectGroup)
				continue;
			float distance = Vector3.Distance(candidate.transform.position, transform.position);
			if (distance < nearest)
			{
				nearest = distance;
				target = candidate;
			}
		}
	}
}
