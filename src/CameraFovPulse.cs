/*
 * Briefly narrows the camera's field of view and eases it back whenever the reality view toggles
 * or StrongPulse is called. Each pulse stops any running pulse and starts a two-phase coroutine.
 * The first phase eases in to a scaled pulse FOV over pulseInTime, and the second eases out to
 * normalFov over pulseOutTime.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFovPulse : MonoBehaviour
{
    [SerializeField] float normalFov = 60f;
    [SerializeField] float pulseFov = 52f;
    [SerializeField] float pulseInTime = 0.08f;
    [SerializeField] float pulseOutTime = 0.18f;

    Camera cam;
    float targetFov;
    float vel;

    public void StrongPulse()
    {
        StopAllCoroutines();
        StartCoroutine(PulseRoutine(1.2f));
    }

    void Awake()
    {
        cam = GetComponent<Camera>();
        cam.fieldOfView = normalFov;
        targetFov = normalFov;
    }

    void OnEnable()
    {
        if (MaskOverlaySystem.Instance)
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged += OnWorldChanged;
    }

    void OnDisable()
    {
        if (MaskOverlaySystem.Instance)
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged -= OnWorldChanged;
    }

    void OnWorldChanged(bool isReal)
    {
        // Turning reality on pulses at full strength; turning it off pulses at 60 percent.
        if (isReal) { StopAllCoroutines(); StartCoroutine(PulseRoutine(1.0f)); }
        else { StopAllCoroutines(); StartCoroutine(PulseRoutine(0.6f)); }
    }

    System.Collections.IEnumerator PulseRoutine(float strengthMul = 1f)
    {
        // strengthMul scales the dip: with 60 and 52, a value of 0.6 gives 55.2, and 1.2
        // overshoots to 50.4.
        float fovIn = Mathf.LerpUnclamped(normalFov, pulseFov, strengthMul);
        float t = 0f;
        // Starting from the current FOV lets an interrupted pulse carry on smoothly instead of
        // jumping.
        float start = cam.fieldOfView;

        while (t < pulseInTime)
        {
            t += Time.deltaTime;
            cam.fieldOfView = Mathf.Lerp(start, fovIn, t / pulseInTime);
            yield return null;
        }

        t = 0f;
        start = cam.fieldOfView;

        while (t < pulseOutTime)
        {
            t += Time.deltaTime;
            cam.fieldOfView = Mathf.Lerp(start, normalFov, t / pulseOutTime);
            yield return null;
        }

        cam.fieldOfView = normalFov;
    }
}
