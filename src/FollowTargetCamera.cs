using UnityEngine;

/// <summary>
/// Camera rig that follows its target's position and heading, smoothed; the main camera is its
/// child. In RotateOnPlace it stays where it is and only turns to look at the target.
/// </summary>
public sealed class FollowTargetCamera : MonoBehaviour
{
    [SerializeField] private float m_PositionSmoothing = 5f;
    [SerializeField] private float m_RotationSmoothing = 3f;

    public Transform Target;
    public FollowMode FollowMode;

    private void LateUpdate()
    {
        if (Target == null)
            return;

        float deltaTime = Time.deltaTime;
        if (FollowMode == FollowMode.RotateOnPlace)
        {
            var lookAt = Quaternion.LookRotation(Target.position - transform.position);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookAt, m_RotationSmoothing * deltaTime);
            return;
        }

        transform.position = Vector3.Lerp(transform.position, Target.position, m_PositionSmoothing * deltaTime);
        // Only the heading is followed, so the camera stays level while the helicopter tilts.
        var heading = Quaternion.Euler(0f, Target.rotation.eulerAngles.y, 0f);
        transform.rotation = Quaternion.Slerp(transform.rotation, heading, m_RotationSmoothing * deltaTime);
    }
}
