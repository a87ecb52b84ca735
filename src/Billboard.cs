/*
 * Turns the object after movement each frame to face the same way as the main camera found at
 * Start, so flat sprites stay aligned with the camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    Transform mainCam;

    void Start()
    {
        if (Camera.main != null)
            mainCam = Camera.main.transform;
    }

    void LateUpdate()
    {
        if (mainCam == null)
            return;

        transform.LookAt(transform.position + mainCam.forward);
    }
}
