/*
 * A minimal HUD label that writes a string into its assigned Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDText : MonoBehaviour
{
    public Text text;

    public void SetText(string inputText)
    {
        text.text = inputText;
    }
}
