/*
 * Creates the danger labels tied to world objects and tracks the live ones. Each label removes
 * itself through OnDestroyHUDMarkerEvent when it is destroyed, so the cap counts only existing
 * labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDDangerMarkersController : MonoBehaviour {

    /// <summary>
    /// Set on Awake; the newest controller replaces any earlier one.
    /// </summary>
    public static HUDDangerMarkersController Instance;

    public const int MARKERS_MAXIMUM = 5;
    [SerializeField]
    private List<HUDDangerMarkerElement> markersElements;
    [SerializeField]
    private HUDDangerMarkerElement markerReference;
    [SerializeField]
    private RectTransform markerPanel;

    private void Awake() {
        Instance = this;

        if (markersElements == null) {
            markersElements = new List<HUDDangerMarkerElement>();
        }
    }

    /// <summary>
    /// Returns null when damage indicators are off or the cap is reached, so callers must handle a
    /// null result.
    /// </summary>
    public HUDDangerMarkerElement CreateMarker(Transform attachObject, string text, Color color) {
        if (!GraphicsUtilities.DamageIndicator)
        {
            return null;
        }
        // Creation stops only once the list holds more than 5 entries.
        if (markersElements.Count > MARKERS_MAXIMUM) {
            return null;
        }

        // Cloned under this object, then reparented to the marker panel.
        GameObject newMarker = Instantiate(markerReference.gameObject, transform);
        RectTransform newMarkerRectTransform = newMarker.GetComponent<RectTransform>();
        newMarkerRectTransform.SetParent(markerPanel);

        HUDDangerMarkerElement newElement = newMarker.GetComponent<HUDDangerMarkerElement>();
        newElement.Setup(attachObject, text, color);
        // Positioned at once so the label starts at the object's screen point.
        newElement.UpdatePosition();


        markersElements.Add(newElement);

        return newElement;
    }

    public void OnDestroyHUDMarkerEvent(HUDDangerMarkerElement element) {
        if (markersElements == null) {
            return;
        }
        if (markersElements.Contains(element)) {
            markersElements.Remove(element);
        }
    }
}
