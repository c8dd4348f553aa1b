using UnityEngine;
using I2.Loc;

/// <summary>
/// Окно выхода из приложения.
/// </summary>
public class UIExit : MonoBehaviour {
    /// <summary>
    /// Проверяет, открыто ли окно.
    /// </summary>
    public bool isOpen {
        get;
        private set;
    }

    /// <summary>
    /// Вызывается при выходе.
    /// </summary>
    public void OnExit() {
        // Marked open before the dialog shows so Escape in Update closes it instead of reopening
        // it.
        isOpen = true;

        UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("exit").ToUpper(), LocalizationManager.GetTermTranslation("do-you-really-want-to-exit"), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("exit").ToUpper(), (() => {
            isOpen = false;
        }), () => {
            ApplicationManager.Instance.Quit();
        });
    }

    /// <summary>
    /// При обновлении объекта.
    /// </summary>
    public void Update() {
        if (isOpen) {
            if (Input.GetKeyDown(KeyCode.Escape))
                UIGlobalDialogWindow.Hide();
        }
        else {
            // Escape asks to exit only when no other window is open.
            if (UIWindow.openedWindows == 0 && Input.GetKeyDown(KeyCode.Escape))
                OnExit();
        }
    }
}
