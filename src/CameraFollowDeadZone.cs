/*
 * Follows the target at a fixed offset, but moves only once the target leaves a rectangular dead
 * zone on the ground plane. The camera eases toward its goal with SmoothDamp and can be clamped
 * inside bounds. Start snaps the camera straight to the target, so the first frame needs no
 * catch-up.
 */
using UnityEngine;

public class CameraFollowDeadZone : MonoBehaviour
{
    [Header("Target")]
    [SerializeField] Transform target;

    [Header("View (Perspective 45° feel)")]
    [SerializeField] Vector3 offset = new Vector3(0, 12f, -12f);

    [SerializeField] bool lookAtTarget = true;
    [SerializeField] Vector3 lookAtOffset = new Vector3(0, 1.2f, 0);

    [Header("Inertia")]
    [SerializeField] float smoothTime = 0.18f;
    [SerializeField] float maxSpeed = 999f;

    [Header("Dead Zone (World units)")]
    [SerializeField] float deadZoneX = 1.2f;
    [SerializeField] float deadZoneZ = 1.2f;

    [Header("Bounds (optional)")]
    [SerializeField] bool useBounds = false;
    [SerializeField] Vector2 boundX = new Vector2(-50, 50);
    [SerializeField] Vector2 boundZ = new Vector2(-50, 50);

    Vector3 velocity;

    void Start()
    {
        if (!target) return;

        var center = target.position;
        transform.position = center + offset;

        if (lookAtTarget)
            transform.LookAt(target.position + lookAtOffset);
    }

    void Reset()
    {
        if (Camera.main) { if (Camera.main.transform != transform) { } }
    }

    void LateUpdate()
    {
        if (!target) return;

        // Removing the offset gives the ground point the camera is centred on, which is compared
        // with the target.
        var camPlanePos = transform.position - offset;

        var delta = target.position - camPlanePos;

        float moveX = 0f;
        float moveZ = 0f;

        if (Mathf.Abs(delta.x) > deadZoneX)
            moveX = delta.x - Mathf.Sign(delta.x) * deadZoneX;

        if (Mathf.Abs(delta.z) > deadZoneZ)
            moveZ = delta.z - Mathf.Sign(delta.z) * deadZoneZ;

        var desiredPlanePos = camPlanePos + new Vector3(moveX, 0, moveZ);

        if (useBounds)
        {
            desiredPlanePos.x = Mathf.Clamp(desiredPlanePos.x, boundX.x, boundX.y);
            desiredPlanePos.z = Mathf.Clamp(desiredPlanePos.z, boundZ.x, boundZ.y);
        }

        var desiredCamPos = desiredPlanePos + offset;

        // velocity carries over between frames, which gives the follow its inertia.
        transform.position = Vector3.SmoothDamp(
            transform.position, desiredCamPos,
            ref velocity, smoothTime, maxSpeed
        );

        if (lookAtTarget)
            transform.LookAt(target.position + lookAtOffset);
    }
}
