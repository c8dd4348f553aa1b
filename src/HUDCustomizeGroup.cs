/*
 * Passes one colour to a fixed list of elements, each of which may still refuse it.
 */
using System.Collections.Generic;
using UnityEngine;

public class HUDCustomizeGroup : MonoBehaviour {

    [SerializeField]
    private List<HUDCustomizeElement> customizeElemets;

    public void SetColor(Color color)
    {
        foreach (var element in customizeElemets)
        {
            element.SetColor(color);
        }
    }

}
