using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public partial class LookatTarget : AbstractTargetFollower
    {
        // A camera that tracks a target, but with control over the 
        // rotation axes that are followed.
        [SerializeField] private Vector2 m_RotationRange;             // The range of rotation for the cameraq
        [SerializeField] private float m_FollowSpeed = 1;             // The overall speed of the camera
        

        
        protected override void Start()
        {
            // set the initial rotation of the camera.
            base.Start();
            m_OriginalRotation = transform.localRotation;
        }


        /// <summary>
        /// Rotation is reset each frame before measuring, so the angles are relative to the
        /// original rotation rather than accumulated.
        /// </summary>
        protected override void FollowTarget(float deltaTime)
        {
            // we make initial calculations from the original local rotation
            transform.localRotation = m_OriginalRotation;

            if (m_Target == null)
            {
                return;
            }

            // tackle rotation around Y first
            Vector3 localTarget = transform.InverseTransformPoint(m_Target.position);
            // Yaw is measured in the local x/z plane and clamped to half the range each way. A y
            // range of 90 gives ±45°.
            float yAngle = Mathf.Atan2(localTarget.x, localTarget.z)*Mathf.Rad2Deg;
            yAngle = Mathf.Clamp(yAngle, -m_RotationRange.y*0.5f, m_RotationRange.y*0.5f);
            transform.localRotation = m_OriginalRotation*Quaternion.Euler(0, yAngle, 0);

            // then recalculate new local target position for rotation around X
            localTarget = transform.InverseTransformPoint(m_Target.position);
            float xAngle = Mathf.Atan2(localTarget.y, localTarget.z)*Mathf.Rad2Deg;
            xAngle = Mathf.Clamp(xAngle, -m_RotationRange.x*0.5f, m_RotationRange.x*0.5f);
            // DeltaAngle keeps each target within 180° of the current angle, so SmoothDamp takes
            // the short way across the ±180 wrap.
            var targetAngles = new Vector3(m_FollowAngles.x + Mathf.DeltaAngle(m_FollowAngles.x, xAngle), m_FollowAngles.y + Mathf.DeltaAngle(m_FollowAngles.y, yAngle));
            m_FollowAngles = Vector3.SmoothDamp(m_FollowAngles, targetAngles, ref m_FollowVelocity, m_FollowSpeed);
            // Pitch is negated because a positive Euler x tilts downward.
            transform.localRotation = m_OriginalRotation * Quaternion.Euler(-m_FollowAngles.x, m_FollowAngles.y, 0);
        }
    }
}
