using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Push-notification tag toggles. Each toggle's object is named after the tag it sets, and its
/// value is sent as the text of a bool ("True" or "False").
/// </summary>
public class UIToggleGroup : UIElement
{
	public Toggle[] toggles;

	// Tags without a toggle are kept, so GetConfiguration gives them back unchanged.
	private Dictionary<string, string> m_tags = new Dictionary<string, string>();

	public void Configure(Dictionary<string, object> tags)
	{
		m_tags = new Dictionary<string, string>();

		foreach (KeyValuePair<string, object> tag in tags)
		{
			m_tags[tag.Key] = tag.Value == null ? string.Empty : tag.Value.ToString();
		}

		foreach (Toggle toggle in toggles)
		{
			string value;
			if (m_tags.TryGetValue(toggle.name, out value))
			{
				// Stored values differ in case ("True", "false"), so they are compared without it.
				toggle.isOn = value.ToLower() == "true";
			}
		}
	}

	public Dictionary<string, string> GetConfiguration()
	{
		Dictionary<string, string> tags = new Dictionary<string, string>(m_tags);

		foreach (Toggle toggle in toggles)
		{
			tags[toggle.name] = toggle.isOn.ToString();
		}

		return tags;
	}
}
