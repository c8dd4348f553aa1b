/*
 * Toggles the animator's "Warp" bool to start or stop the warp effect.
 */
using UnityEngine;

public class HUDWarpEffect : MonoBehaviour
{
    [SerializeField] Animator animator;

    public void WarpState(bool enable)
    {
        animator.SetBool("Warp", enable);
    }
}
