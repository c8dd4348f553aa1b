using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Push-notification settings panel: the tag toggles and an accept button. It serves both the
/// start screen and the settings window.
/// </summary>
public class UINotificationSettings : MonoBehaviour {

    public UIToggleGroup toggle;

    public UIElement icon;
    public UIElement bg;

    public UIActionButton button;

    /// <summary>
    /// Parts appear staggered: background first, icon at +0.2 s, toggles at +0.5 s, button at +0.6
    /// s.
    /// </summary>
    public void Show(float delay) {
        bg.Show(delay);
        icon.Show(delay + 0.2f);
        toggle.Show(delay + 0.5f);
        button.Show(delay + 0.6f);
    }

    public void Hide(float delay, System.Action callback) {
        // On hide the background goes last, at +0.9 s. The callback is tied to the button's hide
        // at +0.6 s, not the background's.
        bg.Hide(delay + 0.9f);
        icon.Hide(delay + 0.2f);
        toggle.Hide(delay + 0.5f);
        button.Hide(delay + 0.6f, callback);
    }

    public void ConfigureToggles(Dictionary<string, object> tags) {
        toggle.Configure(tags);
    }

    public void ConfigureAcceptButton(string displayName, bool playAnimation, string inputParams, System.Action<Hashtable> actionCallback) {
        button.SetText(displayName);
        button.SetPlayAnimation(playAnimation);
        button.SetParams(inputParams);
        button.SetCallback(actionCallback);
    }

    /// <summary>
    /// Shows the panel with the toggles as they are; accepting hides it, then calls back.
    /// </summary>
    public void Show(System.Action callback) {
        ConfigureAcceptButton(I2.Loc.LocalizationManager.GetTermTranslation("ok"), true, string.Empty, (buttonParams) => {
            Hide(0f, callback);
        });
        Show(0f);
    }

    public void Configure(Dictionary<string, string> tags) {
        Dictionary<string, object> toggleTags = new Dictionary<string, object>();
        foreach (KeyValuePair<string, string> tag in tags) {
            toggleTags.Add(tag.Key, tag.Value);
        }
        ConfigureToggles(toggleTags);
    }

    public Dictionary<string, string> GetConfiguration() {
        return toggle.GetConfiguration();
    }
}
