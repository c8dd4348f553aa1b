/*
 * Adds missile icons to the weapon marker. Icons are built from a template up to ELEMENT_MAX,
 * dimmed as charges are spent, emptied during reload and refilled when it ends. defaultColor, set
 * through SetColor, is the full-strength color that every icon returns to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUDWeaponMissilesMarker : HUDWeaponMarker
{
    [SerializeField]
    RectTransform container;

    [SerializeField]
    Image missileReference;

    [SerializeField]
    List<Image> missilesList;

    public const int ELEMENT_MAX = 6;
    public const float MINIMUM_ALPHA = 0.5f;//50% if alpha

    Color defaultColor;
    
    int chargeCountValue = 0;

    public override void SetChargeCount(int count, int maxCount)
    {
        base.SetChargeCount(count, maxCount);

        // Kept for Shoot, which uses it to decide how many icons stay at full alpha.
        chargeCountValue = count;

        // Rebuilds the images only when the list is missing or shorter than maxCount (at most
        // ELEMENT_MAX). A shorter maxCount keeps the old, longer list.
        if (missilesList == null || missilesList.Count < Mathf.Min(maxCount, ELEMENT_MAX))
        {
            if(missilesList == null)
            {
                missilesList = new List<Image>();
            }

            else
            {
                foreach (Image item in missilesList)
                {
                    Destroy(item.gameObject);
                }

                missilesList.Clear();
            }

            // The check comes after Add, so at most ELEMENT_MAX images are made; maxCount 10
            // gives 6.
            for (int i = 0; i < maxCount; i++)
            {
                Image newItem = Instantiate(missileReference.gameObject, container).GetComponent<Image>();
                RectTransform rect = newItem.GetComponent<RectTransform>();
                rect.SetParent(container);

                newItem.gameObject.SetActive(true);
                missilesList.Add(newItem);

                //HUD balance temporaly:
                if (i + 1 >= ELEMENT_MAX)
                {
                    break;
                }
            }

            GridLayoutGroup group = container.GetComponent<GridLayoutGroup>();
            // The grid layout follows maxCount, not the number of icons made. One missile gets a
            // 100-unit cell and more get 50; an odd maxCount gives a constraint count of 3 and an
            // even one 2, so 10 gives 2 though only 6 icons exist.
            float cell = maxCount > 1 ? 50 : 100;
            group.cellSize = new Vector2(cell, cell);
            group.constraintCount = maxCount % 2 > 0 ? 3 : 2;

            // New icons take the color set by the most recent SetColor call.
            SetMissileColor(defaultColor);
        }
    }

    public override void Shoot(int moduleId)
    {
        base.Shoot(moduleId);
        for (int i = 0; i < missilesList.Count; i++)
        {
            // Icons with an index below chargeCountValue - 1 stay full and the rest use
            // MINIMUM_ALPHA. With a stored count of 4 and six icons, icons 0–2 stay bright and 3–5
            // are dimmed.
            Color clr = i < (chargeCountValue - 1) ? defaultColor : new Color(defaultColor.r, defaultColor.g, defaultColor.b, MINIMUM_ALPHA);
            missilesList[i].color = clr;
        }
    }

    public override void ReloaingStart(int charges)
    {
        base.ReloaingStart(charges);
        foreach (Image item in missilesList)
        {
            item.color = new Color(defaultColor.r, defaultColor.g, defaultColor.b, MINIMUM_ALPHA);
            item.fillAmount = 0f;
        }
    }

    public override void ReloadingProgress(int moduleId, float progress)
    {
        base.ReloadingProgress(moduleId, progress);

        foreach (Image item in missilesList)
        {
            // The fill runs inverse to progress clamped to 0–1, so 0.25 gives 0.75.
            item.fillAmount = 1 - Mathf.Clamp(progress, 0, 1);
        }
    }

    public override void ReloaingStop(int charges)
    {
        base.ReloaingStop(charges);
        foreach (Image item in missilesList)
        {
            item.color = defaultColor;
            item.fillAmount = 1f;
        }
    }

    void SetMissileColor(Color clr)
    {
        foreach (Image item in missilesList)
        { 
            // The color goes through each icon's HUDCustomizeElement rather than being set on the
            // Image directly.
            HUDCustomizeElement customize = item.GetComponent<HUDCustomizeElement>();
            customize.SetColor(clr);
        }
    }

    public override void SetColor(Color clr)
    {
        base.SetColor(clr);
        // Stored so that Shoot and the reload methods can rebuild dimmed and full colors from it.
        defaultColor = clr;
        SetMissileColor(clr);
    }
}
