/*
 * Keeps a text label pinned to a world object on screen. Each frame it follows the object's screen
 * point and is hidden while the object is behind the camera. It destroys itself once the object is
 * gone or inactive. On destroy it tells HUDDangerMarkersController to drop it from its list.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class HUDDangerMarkerElement : MonoBehaviour {

    private static readonly Vector3 DEFAULT_POSITION = new Vector3(0f, 0f, 0f);

    [SerializeField]
    private Text textField;
    [SerializeField]
    private RectTransform textRectTranform;
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Animator animator;

    private Transform attachObject;
    private HUDDangerMarkersController hudMarkerController;

    private Camera cachedCamera;

    private float currentAlpha = 1.0f;

    private Camera Camera {
        get {
            if (cachedCamera == null) {
                cachedCamera = Camera.main;
            }

            return cachedCamera;
        }
    }


    /// <summary>
    /// The owner is saved here so OnDestroy unregisters from the same controller.
    /// </summary>
    public void Setup(Transform objectToAttach, string text, Color color) {
        hudMarkerController = HUDDangerMarkersController.Instance;
        attachObject = objectToAttach;
        SetText(text);
        SetColor(color);
    }

    public void SetText(string text) {
        textField.text = text;
    }

    public void SetColor(Color color) {
        textField.color = color;
    }

    void Update() {

        // Inactive only refers to the object itself; a disabled parent does not remove the marker.
        bool active = attachObject != null && attachObject.gameObject.activeSelf;
        if (active) {
            // Uses the screen point stored by the previous UpdatePosition call, which CreateMarker
            // makes once right after setup.
            float alpha = screenPosition.z >= 0.0 ? 1.0f : 0.0f;
            canvasGroup.alpha = alpha;
            UpdatePosition();
        }
        else {
            Destroy(gameObject);
        }
    }

    public void UpdatePosition() {
        if (attachObject == null) {
            return;
        }
        screenPosition = Camera.WorldToScreenPoint(attachObject.position);
        // The label's z is forced to 0, so depth only affects visibility, not placement.
        currentPosition.Set(screenPosition.x, screenPosition.y + DEFAULT_POSITION.y, 0.0f);
        textRectTranform.position = currentPosition;
    }

    public Transform GetTextAttachObject() {
        return attachObject;
    }

    private void OnDestroy() {
        if (hudMarkerController != null) {
            hudMarkerController.OnDestroyHUDMarkerEvent(this);
        }
    }
}
