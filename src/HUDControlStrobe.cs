/*
 * Turns drags on a HUD reticle into an aim direction. The reticle's screen point, shifted by the
 * drag, becomes a ray from the HUD camera, and its direction is passed to PlayerInput.
 * UpdateStrobeTransform then places the reticle 1000 units along that direction from the camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HUDControlStrobe : MonoBehaviour, IDragHandler
{
    public RectTransform strobeImage;
    public Camera HUDCamera;

    public Vector3 CurrentDirection { get; private set; }

    Vector2 screenStrobePoint;

    public bool underControll;

    public void Init()
    {
        screenStrobePoint = new Vector2(Screen.width / 2f, Screen.height / 2f);
        CurrentDirection = Vector3.forward;
        PlayerInput.Instance.SetDirection(CurrentDirection);

        screenStrobePoint = HUDCamera.WorldToScreenPoint(strobeImage.position);
        Ray ray = HUDCamera.ScreenPointToRay(screenStrobePoint);
        CurrentDirection = ray.direction;
        PlayerInput.Instance.SetDirection(CurrentDirection);
    }

    #region interaction
    public void OnDrag(PointerEventData eventData)
    {
        // Each drag starts from the image's current position, so drags add up only after
        // UpdateStrobeTransform has moved it.
        screenStrobePoint = HUDCamera.WorldToScreenPoint(strobeImage.position);
        // The drag delta is scaled by Screen.height × 0.004, so on a 1080-pixel screen a 10-pixel
        // drag moves the point 43.2 pixels.
        screenStrobePoint += eventData.delta * Screen.height * 0.004f;
        Ray ray = HUDCamera.ScreenPointToRay(screenStrobePoint);
        CurrentDirection = ray.direction;
        PlayerInput.Instance.SetDirection(CurrentDirection);
    }

    public void UpdateStrobeTransform()
    {
        strobeImage.position = CurrentDirection * 1000 + HUDCamera.transform.position;
    }
    #endregion
}
