/*
 * When the client disconnects, hides the object tagged loadingLabel by zeroing its CanvasGroup
 * alpha and turning off raycasts and interaction. The handler is subscribed in Start and removed
 * in OnDestroy.
 */
using UnityEngine;

public class LoadingLabelSwitcher : MonoBehaviour
{
    public void Start()
    {
        GameNetworking.DisconnectClientEvent += OnDisconnect;
    }

    public void OnDestroy()
    {
        GameNetworking.DisconnectClientEvent -= OnDisconnect;
    }

    public void OnDisconnect()
    {
        // hide loading label
        CanvasGroup group = GameObject.FindWithTag("loadingLabel").GetComponent<CanvasGroup>();
        group.alpha = 0;
        group.blocksRaycasts = false;
        group.interactable = false;

    }

}
