/*
 * Shows one floating number pinned above a world object on screen. It lives for two seconds.
 * During the last second it fades out and drifts upward, and then it destroys itself. On destroy
 * it tells HUDCounter to drop it from its list. Setup must run before the first Update so the
 * owner and attached object are known.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public partial class HUDCounterElement : MonoBehaviour {

    public const float DEFAULT_TIME_TO_LIVE = 2.0f;

    /// <summary>
    /// Only the y part is used: the text sits 25 units above the object's screen point.
    /// </summary>
    private static readonly Vector3 DEFAULT_POSITION = new Vector3(0f, 25f, 0f);

    [SerializeField]
    private Text textField;
    [SerializeField]
    private RectTransform textRectTranform;
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Animator animator;

    private Transform attachObject;
    private HUDCounter hudCounter;

    private float timeToLive;

    private Camera cachedCamera;
    /// <summary>
    /// Upward drift rate, scaled by the remaining lifetime while fading.
    /// </summary>
    private float gravitySpeed = 100.0f;
    private float currentGravity;
    
    private float currentAlpha = 1.0f;
    private float currentValue = 0;

    private Camera Camera
    {
        get
        {
            if (cachedCamera == null)
            {
                cachedCamera = Camera.main;
            }

            return cachedCamera;
        }
    }


    /// <summary>
    /// Stores the numeric value so later AddValue calls add to it, then shows it as an integer.
    /// </summary>
    public void Setup(Transform objectToAttach, int value, Color color)
    {
        currentValue = value;
        Setup(objectToAttach, ((int)currentValue).ToString(), color);
    }

    public void Setup(Transform objectToAttach, string text, Color color)
    {
        // The owner is saved so OnDestroy can unregister from the same counter.
        hudCounter = HUDCounter.Instance;
        this.attachObject = objectToAttach;
        SetText(text);	
        SetColor(color);
        ResetLiveParams();
    }

    public void AddValue(float value)
    {
        currentValue += value;
    }

    public float GetValue()
    {
        return currentValue;
    }

    public void SetText(string text)
    {
        textField.text = text;
    }

    public void SetColor(Color color)
    {
        textField.color = color;
    }

    public void PlayAnimation()
    {
        animator.SetTrigger("Trigger");
    }

    /// <summary>
    /// Lifetime counts down from 2; below 1 the alpha equals the remaining time, so at 0.4 left the
    /// text is 40% opaque. At zero or below the element destroys itself.
    /// </summary>
    void Update() {
        if (timeToLive > 0.0f)
        {
            timeToLive -= Time.deltaTime;
            if (timeToLive < 1.0f)
            {
                currentAlpha = timeToLive;
            }
        } else {
            Destroy(this.gameObject);
            return;
        }

        // A negative screen z means the object is behind the camera, so the text is hidden.
        float alpha = textRectTranform.position.z >= 0.0f ? currentAlpha : 0.0f;
        canvasGroup.alpha = alpha;
        UpdatePosition();
    }
    
    public void ResetLiveParams()
    {
        currentAlpha = 1.0f;
        currentGravity = 0.0f;
        timeToLive = DEFAULT_TIME_TO_LIVE;
    }

    public void UpdatePosition() {
        if (attachObject == null)
        {
            return;
        }
        // Drift builds up only while fading; for example, with 0.5 s left and a 0.02 s frame it
        // rises by 1 more unit.
        if (currentAlpha < 1.0f)
        {
            currentGravity += gravitySpeed * Time.deltaTime * timeToLive;
        }
        
        
        Vector3 screenPosition = Camera.WorldToScreenPoint(attachObject.position);
        currentPosition.Set(screenPosition.x, screenPosition.y + DEFAULT_POSITION.y + currentGravity, screenPosition.z);
        textRectTranform.position = currentPosition;
    }

    public Transform GetTextAttachObject()
    {
        return attachObject;
    }

    private void OnDestroy()
    {
        if (hudCounter != null) {
            hudCounter.OnDestroyHUDCounterEvent(this);
        }
    }


}
