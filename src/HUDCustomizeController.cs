/*
 * Applies a colour preset to the HUD. A preset pairs a preset type with a base colour. Setting one
 * by type tints every registered element with that colour, swaps sprites on the faction elements
 * and records it as the current preset. The element lists are filled in the inspector or by the
 * Find methods, which scan the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class HUDCustomizePreset {

    [SerializeField]
    private HudColorPreset presetType;
    [SerializeField]
    private Color hudBaseColor = Color.white;

    public Color GetColor()
    {
        return hudBaseColor;
    }

    public HudColorPreset GetPresetType()
    {
        return presetType;
    }

}

public class HUDCustomizeController : MonoBehaviour {

    public static HUDCustomizeController Instance;
    
    [SerializeField]
    private List<HUDCustomizePreset> presetList;
    [SerializeField]
    private List<HUDCustomizeElement> elementList;

    [SerializeField] private List<HUDCustomizeFactionElement> factionsElementList;

    [SerializeField]
    private Color debugColor;

    /// <summary>
    /// Set only by SetPreset with a preset type; the overload that takes a preset object leaves it
    /// unchanged.
    /// </summary>
    private HUDCustomizePreset currentPreset;
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns the first preset with the given type, or null when the list has none.
    /// </summary>
    public HUDCustomizePreset GetPreset(HudColorPreset preset)
    {
        foreach (var item in presetList)
        {
            if (item.GetPresetType() == preset)
            {
                return item;
            }
        }
        return null;
    }

    public void SetPreset(HudColorPreset presetType)
    {
        HUDCustomizePreset colorPreset = GetPreset(presetType);

        UpdateColor(colorPreset.GetColor());
        UpdateSprites(presetType);
        currentPreset = colorPreset;
    }

    public HUDCustomizePreset GetCurrentPreset()
    {
        return currentPreset;
    }

    /// <summary>
    /// Only recolours the elements; sprites and the current preset stay as they were.
    /// </summary>
    public void SetPreset(HUDCustomizePreset preset)
    {
        UpdateColor(preset.GetColor());
    }

    /// <summary>
    /// Inspector menu action that tints every element with the debug colour.
    /// </summary>
    [ContextMenu("Update Color")]
    private void UpdateColor()
    {
        foreach (var item in elementList)
        {
            item.SetColor(debugColor);
        }
    }

    private void UpdateColor(Color clr)
    {
        foreach (var item in elementList)
        {
            item.SetColor(clr);
        }
    }

    private void UpdateSprites(HudColorPreset preset)
    {
        foreach (var item in factionsElementList)
        {
            item.ApplyFactionTweaks(preset);
        }
    }

    public void FindAllElements()
    {
        if (elementList == null)
        {
            elementList = new List<HUDCustomizeElement>();
        }

        // Replaces the list with every HUDCustomizeElement found among active scene objects.
        elementList = FindObjectsOfType<HUDCustomizeElement>().ToList();
    }
    
    public void FindAllFactionsElements()
    {
        if (factionsElementList == null)
        {
            factionsElementList = new List<HUDCustomizeFactionElement>();
        }
        factionsElementList= FindObjectsOfType<HUDCustomizeFactionElement>().ToList();



        
    }

    public Color GetDebugColor()
    {
        return debugColor;
    }

    /// <summary>
    /// Reads the debug colour from the registered instance, so an instance must have run Awake.
    /// </summary>
    public static Color GetHUDColor()
    {
        return Instance.GetDebugColor();
    }

}
