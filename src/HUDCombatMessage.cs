/*
 * Fades a two-line, upper-cased message in and out. ShowMessageOnce stamps the current time, so
 * Update keeps the message visible for fadeTime and then hides it. ShowMessage sets the timer to
 * 0, which Update leaves alone until HideMessage.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDCombatMessage : MonoBehaviour {

	public float fadeTime;

	public Text mainMessage;
	public Text seconMessage;
	public CanvasGroup messageGroup;
	
	protected float m_targetAlpha;
	protected float m_currentAlpha;

	/// <summary>
	/// Starts far in the past so nothing shows before the first call.
	/// </summary>
	protected float m_timer = -99999f;

	#region User camel case methods

	public void ShowMessageOnce(string mainMessageString, string bottomMessageString) {
		mainMessage.text = mainMessageString.ToUpper();
		seconMessage.text = bottomMessageString.ToUpper();
		m_timer = Time.time;
	}

	public void ShowMessage(string mainMessageString, string bottomMessageString) {
		mainMessage.text = mainMessageString.ToUpper();
		seconMessage.text = bottomMessageString.ToUpper();

		m_timer = 0;
		m_targetAlpha = 1;
	}

	public void HideMessage() {
		m_targetAlpha = 0;
	}

	#endregion
	public void Update() {
		if (m_timer + fadeTime > Time.time)
			m_targetAlpha = 1;
		else
			if (m_timer != 0)
				m_targetAlpha = 0;

		messageGroup.alpha = Mathf.Lerp(messageGroup.alpha, m_targetAlpha, 5 * Time.deltaTime);
	}
}
