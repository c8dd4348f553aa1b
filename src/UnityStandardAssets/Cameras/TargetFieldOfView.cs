using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    /// <summary>
    /// Zooms the camera so the target fills the view: the field of view eases towards the angle the
    /// target's size, times m_ZoomAmountMultiplier, takes up at its distance.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class TargetFieldOfView : AbstractTargetFollower
    {
        // Public in this game, so the callers set how much room is left around the target.
        public float m_ZoomAmountMultiplier = 2f;
        // Added in this game: the field of view while there is no target (SetTarget(null)).
        public float requiredFOV = 60f;
        [SerializeField] private float m_FovAdjustTime = 1f;
        // Size of the framed object, in world units.
        [SerializeField] private float m_TargetSize = 10f;

        private Camera m_Cam;
        private float m_FovAdjustVelocity;

        protected override void Start()
        {
            base.Start();
            m_Cam = GetComponent<Camera>();
        }

        protected override void FollowTarget(float deltaTime)
        {
            float fov = requiredFOV;
            if (m_Target != null)
            {
                // Kept off zero for a target at the camera itself.
                float distance = Mathf.Max((m_Target.position - transform.position).magnitude, 0.01f);
                fov = 2f * Mathf.Atan(m_TargetSize * m_ZoomAmountMultiplier * 0.5f / distance) * Mathf.Rad2Deg;
            }
            m_Cam.fieldOfView = Mathf.SmoothDamp(m_Cam.fieldOfView, fov, ref m_FovAdjustVelocity, m_FovAdjustTime);
        }
    }
}
