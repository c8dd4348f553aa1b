using System;
using UnityEngine;

/// <summary>
/// Base of the old hangar windows. Open and Close show and hide the window through its
/// CanvasGroup, so a closed window keeps running and stays reachable. Nothing here relies on
/// Awake or OnDestroy, because subclasses declare their own.
/// </summary>
public class UIWindowOld2 : MonoBehaviour
{
	private CanvasGroup m_canvasGroup;

	public bool isOpen { get; private set; }

	public virtual void Open()
	{
		Debug.LogFormat("{0} {1} - {2}: open window", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

		SetOpen(true);
	}

	public void Close()
	{
		Debug.LogFormat("{0} {1} - {2}: close window", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

		SetOpen(false);
	}

	private void SetOpen(bool open)
	{
		if (m_canvasGroup == null)
		{
			m_canvasGroup = GetComponent<CanvasGroup>();

			if (m_canvasGroup == null)
				m_canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}

		isOpen = open;
		m_canvasGroup.alpha = open ? 1f : 0f;
		m_canvasGroup.interactable = open;
		m_canvasGroup.blocksRaycasts = open;
	}
}
