/*
 * Shows a value as a rotating needle, a number, an optional fill image and a fade. Update clamps
 * inputValue, eases a 0..1 fraction toward it, and derives the rotation, text and fill from that
 * fraction. Show and the canvas fade turn the object on and off. CriticalState recolours the text
 * and image.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDAngleMarker : MonoBehaviour {

	#region Properties

	public float maxValue = 100;

	public float inputValue;

	public float startAngle;
	public float endAngle;
	public float smoothFactor;

	public Transform valueMarkerPivot;
	public Text valueText;

    public Image valueImage;

	public CanvasGroup canvasGroup;
	public float fadeSmoothFactor;

	public bool percentValue;
	#endregion
	#region Properties
	protected float m_currentValue;

	public bool m_isShow;
	private Color mainColor;
	private Image mainImage;
	#endregion

	public bool CriticalState {
		get {
			return criticalState;
		}
		set {
			criticalState = value;
			OnCriticalStateChanged();
		}
	}

	bool criticalState;

	#region Unity methods

	private void Start () {
		mainImage = GetComponent<Image>();
		if (mainImage != null)
			mainColor = mainImage.color;
		else
			Debug.LogError("This angle whtout image!");
	}

	#endregion
    
    
  	public void Show(bool play) {

		if (play) {
			gameObject.SetActive(true);
		}

		m_isShow = play;
	}

	#region Update methods

	public void Update() {

		inputValue = Mathf.Clamp(inputValue, 0, maxValue);

		// m_currentValue is a fraction of maxValue: with maxValue 100, an input of 150 clamps to
		// 100, so the fraction approaches 1, the needle reaches endAngle and the text reads 100.
		m_currentValue = Mathf.Lerp(m_currentValue, inputValue / maxValue, smoothFactor * Time.deltaTime);

		valueMarkerPivot.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(startAngle, endAngle, m_currentValue)));

		string formatString = "{0}";
		if (percentValue)
			formatString = "{0}%";

		valueText.text = string.Format(formatString, (int) Mathf.Lerp(0, maxValue, m_currentValue));

        if (valueImage != null) {
            valueImage.fillAmount = m_currentValue;
        }

		
		if (canvasGroup != null)
		{
			canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, m_isShow ? 1 : 0, fadeSmoothFactor * Time.deltaTime);
			// Deactivating here stops Update, so only Show(true) brings the marker back.
			if (canvasGroup.alpha < 0.1f && !m_isShow) {
				gameObject.SetActive(false);
			}
		}
	}

	private void OnCriticalStateChanged() {
		// switch on text color
		if (valueText == null)
			return;

		Color currentColor;

		// mainColor is captured in Start, so clearing the critical state restores the original
		// image colour.
		if (CriticalState)
			currentColor = Color.red;
		else
			currentColor = mainColor;

		if (valueText.color != currentColor)
			valueText.color = currentColor;

		// stop if image null
		if (mainImage == null)
			return;

		if (mainImage.color != currentColor)
			mainImage.color = currentColor;
	}

	#endregion
}
