using System;
using UnityEngine;

/// <summary>
/// Leads the player through pathPoints in order: only the current point is shown. Each point
/// reached before the last reports the count reached; the last one completes the path.
/// </summary>
public class PathPointController : MonoBehaviour
{
	public PathPointTrigger[] pathPoints;

	private Action<int> m_onPointReached;
	private Action m_onComplete;
	private int m_reachedCount;

	public void Init(Action<int> onPointReached, Action onComplete)
	{
		m_onPointReached = onPointReached;
		m_onComplete = onComplete;
		m_reachedCount = 0;
		foreach (PathPointTrigger point in pathPoints)
		{
			point.gameObject.SetActive(false);
		}
		NextPoint();
	}

	void NextPoint()
	{
		PathPointTrigger point = pathPoints[m_reachedCount];
		point.Show();
		point.Select();
		point.Init(OnPointReached);
	}

	void OnPointReached()
	{
		m_reachedCount++;
		if (m_reachedCount < pathPoints.Length)
		{
			m_onPointReached(m_reachedCount);
			NextPoint();
		}
		else
		{
			m_onComplete();
		}
	}
}
