/*
 * Jitters the object's local position around the rest position captured in Awake for a set time.
 * Each reality toggle restarts the shake, which is stronger and longer when reality turns on.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    Vector3 originalPos;
    float shakeTime;
    float shakeStrength;

    void Awake()
    {
        originalPos = transform.localPosition;
    }

    void OnEnable()
    {
        if (MaskOverlaySystem.Instance)
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged += OnWorldChange;
    }

    void OnDisable()
    {
        if (MaskOverlaySystem.Instance)
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged -= OnWorldChange;
    }

    void OnWorldChange(bool isReal)
    {
        StartShake(isReal ? 0.18f : 0.12f, isReal ? 0.25f : 0.15f);
    }

    public void StartShake(float time, float strength)
    {
        shakeTime = time;
        shakeStrength = strength;
    }

    void LateUpdate()
    {
        if (shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            // Each frame picks a fresh random offset of up to shakeStrength; once the time runs
            // out, the exact rest position comes back.
            transform.localPosition = originalPos + Random.insideUnitSphere * shakeStrength;
        }
        else
        {
            transform.localPosition = originalPos;
        }
    }
}
