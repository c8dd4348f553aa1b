using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    /// <summary>
    /// Base of the cameras that follow a target. FollowTarget runs in LateUpdate, after the target
    /// has moved for the frame.
    /// </summary>
    public abstract class AbstractTargetFollower : MonoBehaviour
    {
        // Public in this game: HandheldCameraController clears it directly.
        public Transform m_Target;

        protected virtual void Start()
        {
        }

        void LateUpdate()
        {
            FollowTarget(Time.deltaTime);
        }

        protected abstract void FollowTarget(float deltaTime);

        public virtual void SetTarget(Transform newTransform)
        {
            m_Target = newTransform;
        }
    }
}
