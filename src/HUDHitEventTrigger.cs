/*
 * Sends the named message to PlayerInput once per pointer press, with no repeat while held.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HUDHitEventTrigger : MonoBehaviour, IEventSystemHandler, IPointerDownHandler
{
    public string methodName;

    public void OnPointerDown(PointerEventData eventData)
    {
        PlayerInput.Instance.SendMessage(methodName);
    }
}
