using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen colour fade of the old screens. FadeTo turns the texture on; it stays on, covering
/// the scene, until EnableTexture(false) or Hide.
/// </summary>
public class SceneFadeInOut : MonoBehaviour
{
	public static SceneFadeInOut Instance { get; private set; }

	public Image fadeTexture;

	public float fadeTime = 0.5f;

	private Coroutine m_process;

	public void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void FadeTo(Color target)
	{
		FadeTo(target, null);
	}

	/// <summary>
	/// A new fade replaces a running one, whose callback is then dropped.
	/// </summary>
	public void FadeTo(Color target, Action callback)
	{
		if (m_process != null)
		{
			StopCoroutine(m_process);
		}

		EnableTexture(true);
		m_process = StartCoroutine(FadeProcess(target, callback));
	}

	public void EnableTexture(bool enable)
	{
		fadeTexture.enabled = enable;
	}

	/// <summary>
	/// Clears the screen and then turns the texture off.
	/// </summary>
	public void Hide()
	{
		FadeTo(Color.clear, () =>
		{
			EnableTexture(false);
		});
	}

	private IEnumerator FadeProcess(Color target, Action callback)
	{
		Color start = fadeTexture.color;
		float startTime = Time.time;

		while (startTime + fadeTime > Time.time)
		{
			fadeTexture.color = Color.Lerp(start, target, (Time.time - startTime) / fadeTime);
			yield return null;
		}

		fadeTexture.color = target;
		m_process = null;

		if (callback != null)
			callback();
	}
}
