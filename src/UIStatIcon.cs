using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stat of the old module widget: an icon with a value text.
/// </summary>
public class UIStatIcon : MonoBehaviour
{
	public Text valueText;

	public void SetValueText(string text)
	{
		valueText.text = text;
	}
}
