/*
 * Radial fill marker: inputValue, clamped to 0..1, is smoothed into m_currentValue, which sets the
 * image fill and blends the colour from startColor to endColor. Show fades the optional canvas
 * group, and the object deactivates once it is hidden and its alpha drops below 0.1.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDRadialMarker : MonoBehaviour
{
    public float inputValue;

    public float smoothFactor;
    public float fadeSmoothFactor;

    public Color startColor;
    public Color endColor;

    public Image image;
    public CanvasGroup canvasGroup;

    protected float m_currentValue;
    public bool m_isShow = false;

    public void Show(bool show)
    {
        // Show(true) activates the object itself, because Update does not run on an inactive
        // object.
        if(gameObject != null && show)
        {
            gameObject.SetActive(true);
        }

        m_isShow = show;
    }

    public void Update()
    {
        inputValue = Mathf.Clamp(inputValue, 0, 1);
        m_currentValue = Mathf.Lerp(m_currentValue, inputValue, smoothFactor * Time.deltaTime);

        image.fillAmount = m_currentValue;
        image.color = Color.Lerp(startColor, endColor, m_currentValue);

        if (canvasGroup != null)
        {
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, m_isShow ? 1 : 0, fadeSmoothFactor * Time.deltaTime);
            // Without a canvas group, Show(false) never deactivates the object.
            if(canvasGroup.alpha < 0.1f && !m_isShow)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
