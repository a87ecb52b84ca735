/*
 * Shows a full-opacity image flash on Play, then Update fades it linearly to transparent over
 * flashTime using unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class WhiteFlash : MonoBehaviour
{
    //白屏闪光持续时长
    [SerializeField] private float flashTime = 0.12f;

    [SerializeField] private Image img;
    float t;
    bool playing;

    void Awake()
    {
        if (!img) img = GetComponent<Image>();
        SetAlpha(0f);
    }

    public void Play()
    {
        playing = true;
        t = flashTime;
        SetAlpha(1f);
    }

    void Update()
    {
        if (!playing) return;

        t -= Time.unscaledDeltaTime; // 不受 Time.timeScale 影响
        // With flashTime 0.12, alpha is 0.5 after 0.06 seconds.
        float k = Mathf.Clamp01(t / flashTime);
        SetAlpha(k);

        if (t <= 0f)
        {
            playing = false;
            SetAlpha(0f);
        }
    }

    void SetAlpha(float a)
    {
        if (!img) return;
        var c = img.color;
        c.a = a;
        img.color = c;
    }
}
