using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text element that can swap its text out of sight: it hides, changes the text and shows again.
/// </summary>
public class UIText : UIElement
{
	public Text text;

	public void SetText(string inputText)
	{
		text.text = inputText;
	}

	/// <summary>
	/// The callback runs once the new text is fully shown.
	/// </summary>
	public void ChangeText(float delay, string inputText, Action callback)
	{
		Hide(delay, () =>
		{
			SetText(inputText);
			Show(0f, callback);
		});
	}
}
