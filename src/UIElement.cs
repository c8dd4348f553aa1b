using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Element of the older screens that appears and disappears after a delay, by a short fade of its
/// CanvasGroup. A new Show or Hide replaces the one still waiting or running, so the latest call
/// decides the final state.
/// </summary>
public class UIElement : MonoBehaviour
{
	[SerializeField]
	private float fadeTime = 0.3f;

	private CanvasGroup m_canvasGroup;

	private Coroutine m_process;

	public void Show(float delay)
	{
		Show(delay, null);
	}

	public void Show(float delay, Action callback)
	{
		FadeTo(1f, delay, callback);
	}

	public void Hide(float delay)
	{
		Hide(delay, null);
	}

	public void Hide(float delay, Action callback)
	{
		FadeTo(0f, delay, callback);
	}

	protected void FadeTo(float alpha, float delay, Action callback)
	{
		if (m_process != null)
		{
			StopCoroutine(m_process);
			m_process = null;
		}

		// An inactive object runs no coroutine, so it takes the final state at once.
		if (!gameObject.activeInHierarchy)
		{
			GetCanvasGroup().alpha = alpha;

			if (callback != null)
				callback();

			return;
		}

		m_process = StartCoroutine(FadeProcess(alpha, delay, callback));
	}

	private IEnumerator FadeProcess(float alpha, float delay, Action callback)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		CanvasGroup group = GetCanvasGroup();
		float startAlpha = group.alpha;
		float startTime = Time.time;

		while (startTime + fadeTime > Time.time)
		{
			group.alpha = Mathf.Lerp(startAlpha, alpha, (Time.time - startTime) / fadeTime);
			yield return null;
		}

		group.alpha = alpha;
		m_process = null;

		if (callback != null)
			callback();
	}

	private CanvasGroup GetCanvasGroup()
	{
		if (m_canvasGroup == null)
		{
			m_canvasGroup = GetComponent<CanvasGroup>();

			if (m_canvasGroup == null)
				m_canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}

		return m_canvasGroup;
	}
}
