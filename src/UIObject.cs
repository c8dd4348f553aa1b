using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the UI layer: shows and hides itself by fading the alpha of its own CanvasGroup. Every
/// Show overload ends in the virtual three-argument one, so a subclass overrides only that.
/// </summary>
public class UIObject : MonoBehaviour
{
	private CanvasGroup m_canvasGroup;

	private Coroutine m_fadeProcess;

	private Action m_pendingCallback;

	public virtual void Awake()
	{
		GetCanvasGroup();
	}

	/// <summary>
	/// Opens at full alpha with the usual 0.2 s fade.
	/// </summary>
	public virtual void Show()
	{
		Show(1f, 0.2f, null);
	}

	/// <summary>
	/// A time of 0 sets the alpha at once.
	/// </summary>
	public void Show(float alpha)
	{
		Show(alpha, 0f, null);
	}

	public void Show(float alpha, float time)
	{
		Show(alpha, time, null);
	}

	public virtual void Show(float alpha, float time, Action callback)
	{
		// A fade still running is replaced by this one. Its callback is kept and runs when the new
		// fade ends, so every caller is answered exactly once.
		if (m_fadeProcess != null)
		{
			StopCoroutine(m_fadeProcess);
			m_fadeProcess = null;
		}

		m_pendingCallback += callback;

		CanvasGroup group = GetCanvasGroup();

		// Nothing to animate: already at the target, no time given, or an inactive object that
		// would run no coroutine. The callback still runs, at once.
		if (group.alpha == alpha || time <= 0f || !gameObject.activeInHierarchy)
		{
			group.alpha = alpha;
			OnAnimation(1f);
			Complete();
			return;
		}

		m_fadeProcess = StartCoroutine(FadeProcess(alpha, time));
	}

	/// <summary>
	/// Called on every frame of a fade with its progress from 0 to 1.
	/// </summary>
	protected virtual void OnAnimation(float progress) { }

	private IEnumerator FadeProcess(float alpha, float time)
	{
		CanvasGroup group = GetCanvasGroup();
		float startAlpha = group.alpha;
		float startTime = Time.time;

		while (startTime + time > Time.time)
		{
			float progress = (Time.time - startTime) / time;
			group.alpha = Mathf.Lerp(startAlpha, alpha, progress);

			OnAnimation(progress);

			yield return null;
		}

		// Snaps to the exact target, since the loop can stop short of it.
		group.alpha = alpha;
		OnAnimation(1f);

		m_fadeProcess = null;
		Complete();
	}

	private void Complete()
	{
		// Cleared before the calls, so a callback may start the next Show.
		Action callback = m_pendingCallback;
		m_pendingCallback = null;

		if (callback != null)
			callback();
	}

	private CanvasGroup GetCanvasGroup()
	{
		// Also looked up on first use, because some subclasses skip base.Awake on a duplicate.
		if (m_canvasGroup == null)
		{
			m_canvasGroup = GetComponent<CanvasGroup>();

			if (m_canvasGroup == null)
				m_canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}

		return m_canvasGroup;
	}
}
