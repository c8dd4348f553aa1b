/*
 * Animates a RectTransform's height to a target over a given time, shaped by animationCurve.
 * Callbacks from every Resize call made before the height is reached are collected into one
 * delegate. They all run once, either immediately if the height already matches or when the
 * running coroutine finishes. Subclasses can override OnAnimation to follow the progress.
 */
using System;
using System.Collections;
using UnityEngine;

// size change animation controller with custom animation curve
public class UIRectSizeAnimation : MonoBehaviour
{
    public AnimationCurve animationCurve;

    private Coroutine resizeProcess;
    private Action completeEvent = null;

    public RectTransform rectTransform { get; private set; }

    public float currentHeight
    {
        get { return rectTransform.sizeDelta.y; }
    }

    public virtual void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        if (rectTransform == null)
        {
            Debug.LogErrorFormat("{0} {1} - {2}: can't get RectTransform component",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
        }
    }

    public virtual void Resize(float height, float time, Action callback)
    {
        // Callbacks accumulate across calls and run only when a target height is reached.
        completeEvent += callback;

        if (rectTransform.sizeDelta.y == height)
        {
            if (completeEvent != null)
            {
                // The delegate is cleared before it is invoked, so a callback that calls Resize
                // again queues a fresh callback instead of being re-run or discarded.
                var copy = completeEvent;
                completeEvent = null;
                copy();
            }

            return;
        }

        // already moving: the new height replaces the old one, and every queued callback runs when
        // it is reached
        if (resizeProcess != null)
        {
            StopCoroutine(resizeProcess);
        }

        resizeProcess = StartCoroutine(ResizeProcess(height, time, () =>
        {
            resizeProcess = null;

            if (completeEvent != null)
            {
                var copy = completeEvent;
                completeEvent = null;
                copy();
            }
        }));
    }

    protected virtual void OnAnimation(float progress) { }

    /// <summary>
    /// Each frame lerps from the height reached so far, not from the starting height. The loop ends
    /// by snapping to the exact target, so a zero time applies the height at once.
    /// </summary>
    private IEnumerator ResizeProcess(float height, float time, Action callback)
    {
        var startTime = Time.time;
        var sizeDelta = rectTransform.sizeDelta;

        while (startTime + time > Time.time)
        {
            float progress = (Time.time - startTime) / time;
            sizeDelta.y = Mathf.Lerp(sizeDelta.y, height, animationCurve.Evaluate(progress));

            // Subclasses receive the raw linear progress, not the curve value.
            OnAnimation(progress);

            rectTransform.sizeDelta = sizeDelta;

            yield return null;
        }

        sizeDelta.y = height;
        rectTransform.sizeDelta = sizeDelta;

        if (callback != null)
            callback();
    }
}
