/*
 * A list item button view. Its setters write straight to the label, icon, rank and selector. Lock
 * dims the icon and shows the lock badge. SetAsyncIcon shows a default sprite until the ship
 * sprite loads. The additional-info colour is stored first and written to its label only by
 * ApplyColor. A press calls the stored callback with the stored parameter object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIItemButton : MonoBehaviour {

    public GameObject     selector = null;
    public Text           selectorLabel = null;
    public Text           mainLabel = null;
    public Image          icon = null;
    public GameObject     lockIcon = null;
    public Text           additionalInfoLabel = null;
    public Color          additionalColor;
    public Text           rankLabel = null;

    private object m_params;
    private Action<object> m_callback = null;

    /// <summary>
    /// This reports whether the button's own GameObject is active in the hierarchy; Select toggles
    /// only the selector child and does not change it.
    /// </summary>
    public bool isSelected {
        get {
            return gameObject.activeInHierarchy;
        }
    }

    public void SetLabel(string label) {
        mainLabel.text = label;
    }

    public void SetIcon(Sprite sprite) {
        icon.sprite = sprite;
    }

    public void SetAsyncIcon(string resourceName) {
        var collection = UISpriteIconCollection.Instance;
        // The default sprite shows at once; the async result replaces it only when non-null, so a
        // failed load keeps the default.
        SetIcon(collection.GetDefaultSprite());

        collection.GetShipSpriteAsync(resourceName, (sprite) => {
            if (sprite != null) {
                SetIcon(sprite);
            }
        });
    }

    public void Lock(bool isLock) {
        lockIcon.SetActive(isLock);
        // Locked icons are drawn white at 25% alpha; unlocking restores opaque white.
        icon.color = isLock ? new Color(1, 1, 1, 0.25f) : Color.white;
    }

    public void SetAdditionalInfoLabel(string label) {
        additionalInfoLabel.text = label;
    }

    public void SetAdditionalInfoColor(Color color) {
        // Only the field changes; ApplyColor must be called to recolour the label. SetColor does
        // the same.
        additionalColor = color;
    }

    public void SetRankLabel(string label) {
        rankLabel.text = label;
    }

    public void Select(bool select) {
        selector.SetActive(select);
    }

    public void SetSelectorLabel(string label) {
        selectorLabel.text = label;
    }

    public void SetCallback(object inputParams, Action<object> callback) {
        // The parameter object is handed back unchanged on each press.
        m_params = inputParams;
        m_callback = callback;
    }

    public void SetColor(Color color) {
        additionalColor = color;
    }

    public void ApplyColor() {
        additionalInfoLabel.color = additionalColor;
    }

    public void OnButtonPressed() {
        // Without a callback a press does nothing.
        if (m_callback != null) {
            m_callback(m_params);
        }
    }
}
