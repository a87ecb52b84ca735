/*
 * Enables or disables every renderer under this object, including inactive ones, to follow the
 * overlay system's reality visibility.
 */
using UnityEngine;

public class RealityVisual : MonoBehaviour
{
    Renderer[] rends;

    void Awake()
    {
        // 자식까지 포함해서 Renderer 모두 찾기
        rends = GetComponentsInChildren<Renderer>(true);
    }

    void Start()
    {
        if (MaskOverlaySystem.Instance != null)
        {
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged += OnChanged;
            // Applied once right away so the initial state matches without waiting for a change
            // event.
            OnChanged(MaskOverlaySystem.Instance.IsRealityVisible);
        }
    }

    void OnDestroy()
    {
        if (MaskOverlaySystem.Instance != null)
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged -= OnChanged;
    }

    void OnChanged(bool visible)
    {
        for (int i = 0; i < rends.Length; i++)
        {
            // Skips renderers destroyed since Awake.
            if (rends[i] != null)
                rends[i].enabled = visible;
        }
    }
}
