using System;
using UnityEngine;

/// <summary>
/// A tutorial path point: reached when the player's ship comes within radius of it, which hides
/// it and calls back once.
/// </summary>
public class PathPointTrigger : MonoBehaviour
{
	public float radius = 50f;
	// Marker that shows this is the point to fly to now.
	public GameObject selection;

	private Action m_onReached;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Select()
	{
		selection.SetActive(true);
	}

	public void Init(Action onReached)
	{
		m_onReached = onReached;
	}

	void Update()
	{
		if (m_onReached == null || PlayerInput.Instance == null
			|| Vector3.Distance(PlayerInput.Instance.spaceShip.transform.position, transform.position) > radius)
			return;
		Action onReached = m_onReached;
		m_onReached = null;
		selection.SetActive(false);
		gameObject.SetActive(false);
		onReached();
	}
}
