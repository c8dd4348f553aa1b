/*
 * Repeats a PlayerInput message every frame while the pointer is held down.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HUDDownEventTrigger : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
{
    public string methodName;

    bool buttonDown;

    public void OnPointerDown(PointerEventData eventData)
    {
        buttonDown = true;
        // Calling Update here sends the message on the press itself. On release the flag is
        // already false, so nothing is sent.
        Update();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        buttonDown = false;
        Update();
    }

    public void Update()
    {
        if (buttonDown)
        {
            PlayerInput.Instance.SendMessage(methodName);
        }
    }
}
