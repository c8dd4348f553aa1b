using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public partial class LookatTarget
    {
        // Local rotation at Start; each frame measures the target from it.
        private Quaternion m_OriginalRotation;
        // Smoothed pitch (x) and yaw (y) towards the target, and their rate for SmoothDamp.
        private Vector3 m_FollowAngles;
        private Vector3 m_FollowVelocity;
    }
}
