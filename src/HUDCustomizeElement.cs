/*
 * Tints one UI graphic, unless it is marked to keep its own colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDCustomizeElement : MonoBehaviour {

    [SerializeField]
    private Graphic element;
    [SerializeField]
    private bool dontChangeColor;

    public void SetColor(Color color)
    {
        if (dontChangeColor)
        {
            return;
        }
        element.color = color;
    }
}
