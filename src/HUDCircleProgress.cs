/*
 * Drives a circular gauge. SetValue stores a target fraction, and each LateUpdate eases the shown
 * value toward it, rewrites the label and turns the transform between startAngle and endAngle. The
 * label shows either a ceiling percentage or the fraction scaled to maxValue, between prefix and
 * postfix.
 */
using UnityEngine;

public class HUDCircleProgress : HUDText
{
    public string prefix;
    public string postfix;

    float value = 0;
    float currentValue = 0;

    public float startAngle;
    public float endAngle;

    public float maxValue;

    public bool nonPercentValue;

    public void UpdateProgress()
    {
        // Work stops once target and shown value agree to three decimals, so an unchanged target
        // costs nothing per frame.
        var roundedTarget = System.Math.Round(value, 3);
        var roundedCurrent = System.Math.Round(currentValue, 3);

        if (roundedTarget != roundedCurrent)
        {
            // Each frame closes 3×deltaTime of the gap: 5% at 60 fps, while a frame longer than a
            // third of a second snaps straight to the target.
            currentValue = Mathf.Lerp(currentValue, value, 3f * Time.deltaTime);

            float angle = Mathf.Lerp(startAngle, endAngle, this.currentValue);

            if (nonPercentValue)
            {
                var hudValue = Mathf.Lerp(0, maxValue, this.currentValue);
                SetText(prefix + System.Math.Ceiling(hudValue).ToString() + postfix);
            }
            else
            {
                float percentValue = this.currentValue * 100;
                SetText(prefix + System.Math.Ceiling(percentValue).ToString() + postfix);
            }

            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    }

    public void SetValue(float inputValue)
    {
        value = inputValue;
    }

    void LateUpdate()
    {
        UpdateProgress();
    }
}
