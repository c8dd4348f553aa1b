/*
 * Swaps an Image's sprite to match a HUD colour preset. Each element holds a list of
 * preset-to-sprite variants. ApplyFactionTweaks changes the sprite only when a variant with a
 * sprite exists for the chosen preset. Otherwise the current sprite is kept.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class HUDCustomizeFactionReference
{
    [SerializeField] 
    private Sprite sprite;

    [SerializeField] 
    private HudColorPreset preset;

    public Sprite GetSprite()
    {
        return sprite;
    }

    public HudColorPreset GetPreset()
    {
        return preset;
    }
}

public class HUDCustomizeFactionElement : MonoBehaviour
{
    [SerializeField]
    private Image graphic;

    [SerializeField]
    private List<HUDCustomizeFactionReference> variants; 
    
    /// <summary>
    /// Returns the first variant for the preset, or null.
    /// </summary>
    private HUDCustomizeFactionReference GetReference(HudColorPreset preset)
    {
        foreach (var item in variants)
        {
            if (item.GetPreset() == preset)
            {
                return item;
            }
        }
        
        return null;
    }

    public void ApplyFactionTweaks(HudColorPreset preset)
    {
        HUDCustomizeFactionReference reference = GetReference(preset);
        if (reference == null)
        {
            return;
        }

        Sprite newVariant = reference.GetSprite();
        if (newVariant == null)
        {
            return;
        }
        
        graphic.sprite = newVariant;
    }
}
