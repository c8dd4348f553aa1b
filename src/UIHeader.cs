/*
 * A header panel that, every frame, shows the back button only while the current panel is not the
 * main panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeader : UIPanelBase {
    [SerializeField]
    private GameObject backButton;
    [SerializeField]
    private UIPanelsBehaviour panelsBehaviour = null;

    //----------------------------------------------
    
    protected override void Update() {
        base.Update();

        UIPanel current = panelsBehaviour.GetCurrentPanel();

        // With no current panel, the button keeps whatever state it last had.
        if (current == null) {
            return;
        }

        Utilities.SetActiveFast(backButton.gameObject, !current.IsMainPanel());
    }

}
