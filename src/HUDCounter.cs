/*
 * Spawns floating damage numbers over world objects, with at most one number per object. A new hit
 * on an object that already has a number adds to that number and restarts its lifetime. A new hit
 * on any other object clones a prefab onto the counter panel. Each element removes itself from the
 * list when it is destroyed, so the cap counts only live numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDCounter : MonoBehaviour {

    /// <summary>
    /// Set on Awake; the newest counter replaces any earlier one.
    /// </summary>
    public static HUDCounter Instance;

    public const int COUNTER_MAXIMUM_TEXTS = 25;
    [SerializeField]
    private List<HUDCounterElement> counterElements;
    [SerializeField]
    private HUDCounterElement counterTextReference;
    [SerializeField]
    private RectTransform counterPanel;

    private void Awake()
    {
        Instance = this;

        if (counterElements == null)
        {
            counterElements = new List<HUDCounterElement>();
        }
    }

    /// <summary>
    /// Does nothing when the damage-indicator setting is off. Otherwise it adds to the object's
    /// existing number or creates a new one.
    /// </summary>
    public void CreateText(Transform attachObject, int damage, Color color)
    {
        if (!GraphicsUtilities.DamageIndicator)
        {
            return;
        }
        // New numbers are refused only once the list already holds more than 25 entries.
        if (counterElements.Count > COUNTER_MAXIMUM_TEXTS)
        {
            return;
        }

        HUDCounterElement hudCounterElement = GetAttachedHudCounter(attachObject);
        if (hudCounterElement != null)
        {
            // Repeated hits on one object add up: 30 then 45 shows "75", and the two-second
            // lifetime restarts.
            hudCounterElement.ResetLiveParams();
            hudCounterElement.AddValue(damage);
            float currentValue = hudCounterElement.GetValue();
            hudCounterElement.SetText(((int)currentValue).ToString());
            hudCounterElement.SetColor(color);
            hudCounterElement.PlayAnimation();
        }
        else
        {
            // Cloned under this object, then reparented to the counter panel.
            GameObject newCounter = Instantiate(counterTextReference.gameObject, transform);
            RectTransform newCounterRectTransform = newCounter.GetComponent<RectTransform>();
            newCounterRectTransform.SetParent(counterPanel);


            HUDCounterElement newElement = newCounter.GetComponent<HUDCounterElement>();
            newElement.Setup(attachObject, damage, color);
            // Positioned at once so the first frame does not show it at the prefab's place.
            newElement.UpdatePosition();
            newElement.PlayAnimation();

            counterElements.Add(newElement);
        }
    }

    /// <summary>
    /// Linear search by attached transform; returns the first match or null.
    /// </summary>
    private HUDCounterElement GetAttachedHudCounter(Transform attachedObject)
    {
        if (counterElements == null)
        {
            return null;
        }

        foreach (var item in counterElements)
        {
            if (item.GetTextAttachObject() == attachedObject)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Called from an element's OnDestroy to keep the list limited to live elements.
    /// </summary>
    public void OnDestroyHUDCounterEvent(HUDCounterElement element)
    {
        if (counterElements == null)
        {
            return;
        }
        if (counterElements.Contains(element))
        {
            counterElements.Remove(element);
        }
    }

}
