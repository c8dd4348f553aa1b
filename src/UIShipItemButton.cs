/*
 * Item button with an extra text label; the subtext color is stored first and applied to the label
 * only when ApplySubtextColor runs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIShipItemButton : UIItemButton
{
	public Text subtextLabel;

	public Color subtextColor;

	public void SetSubtext(string subtext)
	{
		subtextLabel.text = subtext;
	}

	public void SetSubtextColor(Color color)
	{
		subtextColor = color;
	}

	public void ApplySubtextColor()
	{
		subtextLabel.color = subtextColor;
	}
}
