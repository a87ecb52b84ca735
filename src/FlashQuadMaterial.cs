/*
 * Briefly tints a renderer with flashColor and then restores its color. It works on a per-object
 * material copy and uses whichever of the two color properties the shader exposes.
 */
using UnityEngine;

public class FlashQuadMaterial : MonoBehaviour
{
    [SerializeField] private Renderer targetRenderer;
    [SerializeField] private float flashTime = 0.1f;
    [SerializeField] private Color flashColor = Color.red;

    private Material matInstance;
    private string colorProp;
    private Color originalColor;
    private Coroutine routine;

    void Awake()
    {
        if (!targetRenderer) targetRenderer = GetComponent<Renderer>();
        if (!targetRenderer) return;

        // 拿实例材质（避免改到 shared）
        matInstance = targetRenderer.material;

        // 兼容 URP Lit / Standard / Unlit
        if (matInstance.HasProperty("_BaseColor")) colorProp = "_BaseColor"; // URP Lit
        else if (matInstance.HasProperty("_Color")) colorProp = "_Color";     // Standard/Unlit
        else colorProp = null;

        // The color is captured once here, so a flash restarted mid-way still restores this
        // original rather than flashColor.
        if (colorProp != null) originalColor = matInstance.GetColor(colorProp);
    }

    public void Flash()
    {
        // Does nothing when no renderer was found or its shader has neither _BaseColor nor _Color.
        if (!matInstance || colorProp == null) return;

        if (routine != null) StopCoroutine(routine);
        routine = StartCoroutine(FlashRoutine());
    }

    System.Collections.IEnumerator FlashRoutine()
    {
        matInstance.SetColor(colorProp, flashColor);
        yield return new WaitForSeconds(flashTime);
        matInstance.SetColor(colorProp, originalColor);
        routine = null;
    }
}
