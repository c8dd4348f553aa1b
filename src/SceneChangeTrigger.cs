/*
 * On Awake, initializes the assigned level manager and handheld camera controller, skipping either
 * one if it is left unassigned.
 */
using UnityEngine;

public class SceneChangeTrigger : MonoBehaviour
{
    public LevelManager levelManager;
    public HandheldCameraController handheld;


    public void Awake()
    {
        if (levelManager != null)
        {
            levelManager.Init();
        }

        if (handheld != null)
        {
            handheld.Init();
        }

    }

}
