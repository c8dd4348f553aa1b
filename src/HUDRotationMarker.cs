/*
 * Spins rotationMarker around z at rotationSpeed degrees per second, fades the optional canvas
 * group toward shown or hidden, and deactivates the object once it is hidden and faded below 0.1.
 */
using UnityEngine;

public class HUDRotationMarker : MonoBehaviour
{
    public float rotationSpeed;

    public float fadeSmoothFactor;

    public CanvasGroup canvasGroup;
    public Transform rotationMarker;

    public bool m_isShow = false;

    public void Show(bool play)
    {
        if(play)
        {
            // Activation happens here because an inactive object's Update cannot bring it back.
            gameObject.SetActive(true);
        }

        m_isShow = play;
    }

    public void Update()
    {
        rotationMarker.Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);

        if (canvasGroup != null)
        {
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, m_isShow ? 1 : 0, fadeSmoothFactor * Time.deltaTime);
            if (canvasGroup.alpha < 0.1f && !m_isShow)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
