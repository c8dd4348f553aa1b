/*
 * At startup, applies the stored graphics quality level and vertical-sync preference to Unity's
 * QualitySettings, writing each value only if it differs.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour {
    private void Start() {

        if (QualitySettings.GetQualityLevel() != GraphicsUtilities.CurrentGraphicsLevel) {
            QualitySettings.SetQualityLevel(GraphicsUtilities.CurrentGraphicsLevel);
        }

        // vSyncCount 1 waits for every vertical blank; 0 turns vertical sync off.
        int vSyncCount = GraphicsUtilities.CurrentVerticalSync ? 1 : 0;
        if (QualitySettings.vSyncCount != vSyncCount) {
            QualitySettings.vSyncCount = vSyncCount;
        }
    }
}
