/*
 * Shows a UI image only while reality is visible and flickers its alpha between minAlpha and
 * maxAlpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class RealityNoiseOverlay : MonoBehaviour
{
    [SerializeField] private Image img;
    [SerializeField] private float flickerSpeed = 8f;
    [SerializeField] private float minAlpha = 0.05f;
    [SerializeField] private float maxAlpha = 0.2f;

    private void Awake()
    {
        if (!img) img = GetComponent<Image>();
        Apply(false);
    }

    private void OnEnable()
    {
        // Subscribes only if the overlay system exists when this is enabled; otherwise the image
        // stays hidden as Awake left it.
        if (MaskOverlaySystem.Instance)
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged += Apply;
    }

    private void OnDisable()
    {
        if (MaskOverlaySystem.Instance)
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged -= Apply;
    }

    private void Update()
    {
        if (!img.enabled) return;

        var c = img.color;
        // PingPong makes a triangle wave; at flickerSpeed 8, one rise and fall takes 0.25 s.
        c.a = Mathf.Lerp(minAlpha, maxAlpha, Mathf.PingPong(Time.time * flickerSpeed, 1f));
        img.color = c;
    }

    private void Apply(bool isReal)
    {
        // 현실에서 보이게(원하면 반대로 바꾸세요)
        img.enabled = isReal;
    }
}
