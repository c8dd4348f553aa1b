/*
 * Throttle button: vertical drags change the throttle in proportion to screen height. A single
 * click starts forsage after doubleClickDelay, and a second click within that delay cancels it and
 * zeroes the throttle. The displayed number smooths toward the value passed to SetThrottle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HUDThrottleButton : MonoBehaviour, IDragHandler, IPointerClickHandler, IEndDragHandler
{
    public Text throttleValue;

    public float smooth;
    public float doubleClickDelay;

    public float throttle;
    protected float m_throttle;

    Coroutine m_clickTimer;

    bool m_isDrag;

    public void OnDrag(PointerEventData eventData)
    {
        // Dragging the full screen height changes the throttle by 5.
        PlayerInput.Instance.SetThrottle(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.throttle + eventData.delta.y / Screen.height * 5.0f);
        m_isDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_isDrag = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The click that ends a drag is swallowed, so it starts no timer.
        if (m_isDrag)
        {
            m_isDrag = false;
            return;
        }

        if (m_clickTimer != null)
        {
            StopCoroutine(m_clickTimer);
            m_clickTimer = null;
            OnZeroThrottle();
        }
        else
        {
            m_clickTimer = StartCoroutine(ClickTimerProcess());
        }
    }

    IEnumerator ClickTimerProcess()
    {
        yield return new WaitForSeconds(doubleClickDelay);

        OnForsage();
        m_clickTimer = null;
    }

    public void OnForsage()
    {
        PlayerInput.Instance.ForsageStart();
    }

    public void OnZeroThrottle()
    {
        PlayerInput.Instance.SetThrottle(0);
    }

    public void SetThrottle(float inputThrottle)
    {
        throttle = inputThrottle;
    }

    public void Update()
    {
        m_throttle = Mathf.Lerp(m_throttle, throttle, smooth * Time.deltaTime);
        throttleValue.text = ((int)m_throttle).ToString();
    }
}
