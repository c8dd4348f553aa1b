/*
 * Turns pointer drags over this element into hangar camera rotation; the drag delta is divided by
 * screen height, and vertical drag is negated into the x angle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UICameraControlField : MonoBehaviour, IDragHandler
{
    public HangarCamera hangarCamera;

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 eulerAngle = new Vector3(-1f * eventData.delta.y, eventData.delta.x, 0f) / Screen.height;
        hangarCamera.CameraRotate(eulerAngle);
    }
}
