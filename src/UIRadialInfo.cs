/*
 * Animates one stat row from a base value toward a compared value. The row has a value label, a
 * signed percentage label and a radial fill marker, all tinted by the direction of the change.
 * Init sets the base and hides the marker. Compare computes the relative change and starts the
 * Animate coroutine, which moves the shown numbers, fill and color a little each frame. Reset
 * returns the row to its base, and SetDefaultValue blanks it to zero.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UIRadialInfo : MonoBehaviour
{
    public Text mainLabel;
    public Image radialMarker;
    public Text valueLabel;
    public Text percentValueLabel;
    public AnimationCurve animationCurve;
    public float animationSpeed;
    public Color positiveColor;
    public Color normalColor;
    public Color negativeColor;

    /// <summary>
    /// Reference for the percentage: Compare measures change as compareValue / m_baseValue - 1.
    /// </summary>
    private float m_baseValue;
    private float m_targetValue;
    private float m_currentValue;
    /// <summary>
    /// Relative change as a fraction, where 0.2 means +20% and -0.5 means -50%.
    /// </summary>
    private float m_targetPercentValue;
    private float m_currentPercentValue;
    private string m_valuePostfix;
    private Color m_currentColor;
    private Color m_targetColor;
    /// <summary>
    /// When true, the positive and negative colors swap, so a rise is tinted negativeColor and a
    /// fall positiveColor.
    /// </summary>
    private bool m_invert;
    private Coroutine m_currentAnimation;

    public void Start()
    {
        m_currentColor = m_targetColor = normalColor;
    }

    /// <summary>
    /// The shorter Init overloads default to an empty label, an empty postfix and invert = false.
    /// </summary>
    public void Init(float baseValue)
    {
        Init(string.Empty, baseValue, string.Empty, false);
    }

    public void Init(string mainLabelText, float baseValue)
    {
        Init(mainLabelText, baseValue, string.Empty, false);
    }

    public void Init(string mainLabelText, float baseValue, bool invert)
    {
        Init(mainLabelText, baseValue, string.Empty, invert);
    }

    public void Init(string mainLabelText, float baseValue, string valuePostfix)
    {
        Init(mainLabelText, baseValue, valuePostfix, false);
    }

    public void Init(string mainLabelText, float baseValue, string valuePostfix, bool invert)
    {
        SetMainLabel(mainLabelText);

        // An animation from an earlier Compare would write its old target over the new base.
        if (m_currentAnimation != null)
            StopCoroutine(m_currentAnimation);

        // The shown value starts at the base, so the next Compare animates away from it.
        m_currentValue = m_baseValue = baseValue;

        m_invert = invert;

        m_valuePostfix = valuePostfix;
        // F2 gives two decimals; for example, a base of 12.5 with postfix "s" displays "12.50s".
        SetValueLabel(m_baseValue.ToString("F2") + valuePostfix);

        // Color
        m_targetColor = m_currentColor = normalColor;

        valueLabel.color = m_currentColor;
        radialMarker.color = m_currentColor;
        percentValueLabel.color = m_currentColor;

        // The marker and percentage stay hidden until a Compare produces a non-zero change.
        radialMarker.gameObject.SetActive(false);
        percentValueLabel.gameObject.SetActive(false);
    }

    public void Compare(float compareValue)
    {
        Compare(string.Empty, compareValue);
    }

    public void Compare(string mainLabelText, float compareValue)
    {
        Compare(mainLabelText, compareValue, string.Empty);
    }

    public void Compare(string mainLabelText, float compareValue, string valuePostfix)
    {
        // A null or empty label keeps the current main label instead of blanking it.
        if (!string.IsNullOrEmpty(mainLabelText))
        {
            SetMainLabel(mainLabelText);
        }

        m_valuePostfix = valuePostfix;

        m_targetValue = compareValue;
        // For example, base 50 and compare 60 give 60 / 50 - 1 = 0.2. A zero base yields 0 rather
        // than dividing by zero.
        m_targetPercentValue = m_baseValue == 0 ? 0.0f : (compareValue / m_baseValue) - 1.0f;

        // A change of exactly zero hides both indicators, so equal values show only the number.
        radialMarker.gameObject.SetActive(m_targetPercentValue != 0);
        percentValueLabel.gameObject.SetActive(m_targetPercentValue != 0);

        // Restarting replaces any running animation, which then continues from the values it had
        // already reached.
        if (m_currentAnimation != null)
            StopCoroutine(m_currentAnimation);

        m_currentAnimation = StartCoroutine(Animate(animationSpeed));
    }

    /// <summary>
    /// Blanks the row to "-" and 0.00 and zeroes the base, so a later Compare gets a zero base and
    /// shows no percentage.
    /// </summary>
    public void SetDefaultValue()
    {
        SetMainLabel("-");
        SetRadialLabel(0.0f, false);
        SetValueLabel("0.00");
        percentValueLabel.gameObject.SetActive(false);

        m_baseValue = 0.0f;
        m_targetValue = 0.0f;

        m_currentValue = 0.0f;

        m_targetPercentValue = 0.0f;
        m_currentPercentValue = 0.0f;

        m_targetColor = m_currentColor = normalColor;

        valueLabel.color = m_currentColor;
        radialMarker.color = m_currentColor;
        percentValueLabel.color = m_currentColor;
    }

    public void Reset()
    {
        SetRadialLabel(0.0f, false);
        percentValueLabel.gameObject.SetActive(false);

        // Returns to the stored base and keeps the postfix from the last Init or Compare.
        m_targetValue = m_currentValue = m_baseValue;

        m_targetPercentValue = 0.0f;
        m_currentPercentValue = 0.0f;

        m_targetColor = m_currentColor = normalColor;

        valueLabel.color = m_currentColor;
        radialMarker.color = m_currentColor;
        percentValueLabel.color = m_currentColor;

        SetValueLabel(m_baseValue.ToString("F2") + m_valuePostfix);

        // Color
        m_targetColor = m_currentColor = normalColor;

        valueLabel.color = m_currentColor;
        radialMarker.color = m_currentColor;
        percentValueLabel.color = m_currentColor;
        
    }

    /// <summary>
    /// Progress rises linearly from 0 to 1 over time seconds and is passed through animationCurve
    /// each frame. A final step at curve(1) runs after the loop, so the last frame is applied even
    /// when time is 0.
    /// </summary>
    private IEnumerator Animate(float time)
    {
        var startTime = Time.time;

        while (Time.time < startTime + time)
        {
            float progress = 1f - (((startTime + time) - Time.time) / time);

            UpdateAnimation(animationCurve.Evaluate(progress));

            yield return new WaitForEndOfFrame();
        }

        UpdateAnimation(animationCurve.Evaluate(1f));
    }

    /// <summary>
    /// Each call lerps from the current values rather than from fixed start values, so the numbers
    /// close in on the target faster than the curve alone suggests. They land exactly on it when
    /// the curve reaches 1.
    /// </summary>
    private void UpdateAnimation(float progress)
    {
        // The tint direction comes from the current percentage before this frame's lerp; a zero
        // target always means the normal color.
        if (m_targetPercentValue == 0.0f)
        {
            m_targetColor = normalColor;
        }
        else if (m_currentPercentValue > 0)
        {
            m_targetColor = m_invert ? negativeColor : positiveColor;
        }
        else
        {
            m_targetColor = m_invert ? positiveColor : negativeColor;
        }

        m_currentValue = Mathf.Lerp(m_currentValue, m_targetValue, progress);
        // For example, with a current percentage of 0, a target of 0.2 and a curve value of 0.5,
        // the percentage becomes 0.1, and the label reads "+10%".
        m_currentPercentValue = Mathf.Lerp(m_currentPercentValue, m_targetPercentValue, progress);

        SetValueLabel(m_currentValue.ToString("F2") + m_valuePostfix);
        SetRadialLabel(m_currentPercentValue, m_invert);

        var value = m_currentPercentValue * 100f;
        // N0 rounds to a whole number. Positive values get an explicit "+", while negative ones
        // already carry their minus sign.
        SetPercentValueLabel((value > 0 ? "+" : string.Empty) + value.ToString("N0") + "%");

        // Color
        m_currentColor = Color.Lerp(m_currentColor, m_targetColor, 10 * Time.deltaTime);

        valueLabel.color = m_currentColor;
        radialMarker.color = m_currentColor;
        percentValueLabel.color = m_currentColor;
    }

    public void SetMainLabel(string text)
    {
        mainLabel.text = text;
    }

    /// <summary>
    /// Fill is the size of the change, so 0.2 fills a fifth of the circle; Unity clamps fill to 1,
    /// so changes of 100% or more show a full circle. Positive changes fill clockwise and negative
    /// ones counter-clockwise.
    /// </summary>
    public void SetRadialLabel(float percent, bool invert)
    {
        radialMarker.fillAmount = Mathf.Abs(percent);
        radialMarker.fillClockwise = percent > 0;
    }

    public void SetValueLabel(string text)
    {
        valueLabel.text = text;
    }

    public void SetPercentValueLabel(string text)
    {
        percentValueLabel.text = text;
    }
}
