/*
 * Fades a CanvasGroup's alpha and scales the object between startScale and full size with an
 * ease-out coroutine, keeping at most one fade running. The object starts hidden and inactive, and
 * a fade-out can deactivate it at the end.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class TutorialFade : MonoBehaviour   
{
    [SerializeField] private float fadeInTime = 0.35f;
    [SerializeField] private float fadeOutTime = 0.25f;

    [Header("Scale Pop")]
    [SerializeField] private float startScale = 0.95f;

    private CanvasGroup cg;
    private Coroutine routine;

    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        HideInstant(true);
    }

    public void FadeIn()
    {
        //确保对象在场景里是 Active 的，才能跑协程与显示
        gameObject.SetActive(true);

        StartFade(1f, fadeInTime, disableAfter: false);
    }

    public void FadeOut(bool disableAfter = true)
    {
        //如果当前就是 Inactive，直接瞬间隐藏
        if (!gameObject.activeInHierarchy)
        {
            HideInstant(disableAfter);
            return;
        }

        StartFade(0f, fadeOutTime, disableAfter);
    }

    public void HideInstant(bool disableAfter = true)
    {
        if (routine != null) StopCoroutine(routine);

        // Covers calls that arrive before Awake has cached the CanvasGroup.
        if (cg == null) cg = GetComponent<CanvasGroup>(); // 兜底
        cg.alpha = 0f;

        transform.localScale = Vector3.one * startScale;

        if (disableAfter)
            gameObject.SetActive(false);
    }

    private void StartFade(float targetAlpha, float duration, bool disableAfter)
    {
        if (routine != null) StopCoroutine(routine);
        routine = StartCoroutine(FadeRoutine(targetAlpha, duration, disableAfter));
    }

    private IEnumerator FadeRoutine(float targetAlpha, float duration, bool disableAfter)
    {
        float startAlpha = cg.alpha;

        Vector3 startS = transform.localScale;
        // Fading in grows to full scale; any other target shrinks back to startScale.
        Vector3 endS = (targetAlpha >= 0.99f) ? Vector3.one : Vector3.one * startScale;

        float t = 0f;
        // Guards the division below, so a zero duration finishes on the first frame.
        duration = Mathf.Max(0.0001f, duration);

        while (t < duration)
        {
            t += Time.deltaTime;
            float k = Mathf.Clamp01(t / duration);
            // Ease-out: halfway through, k of 0.5 gives e of 0.75.
            float e = 1f - Mathf.Pow(1f - k, 2f); // ease

            cg.alpha = Mathf.Lerp(startAlpha, targetAlpha, e);
            transform.localScale = Vector3.Lerp(startS, endS, e);

            yield return null;
        }

        cg.alpha = targetAlpha;
        transform.localScale = endS;

        // Deactivates only after fading to near zero, so a fade-in never disables the object.
        if (disableAfter && targetAlpha <= 0.01f)
            gameObject.SetActive(false);
    }
}
