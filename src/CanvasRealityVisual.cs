/*
 * Shows the attached Canvas only while the overlay system reports reality as visible. It refreshes
 * on enable and on every visibility-change event; with no overlay system present, the canvas stays
 * hidden.
 */
using UnityEngine;

public class CanvasRealityVisual : MonoBehaviour
{
    Canvas canvas;

    void Awake()
    {
        canvas = GetComponent<Canvas>();
        Refresh();
    }

    void OnEnable()
    {
        if (MaskOverlaySystem.Instance != null)
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged += OnChanged;
        Refresh();
    }

    void OnDisable()
    {
        if (MaskOverlaySystem.Instance != null)
            MaskOverlaySystem.Instance.OnRealityVisibilityChanged -= OnChanged;
    }

    void OnChanged(bool a) => Refresh();

    void Refresh()
    {
        bool vis = MaskOverlaySystem.Instance != null && MaskOverlaySystem.Instance.IsRealityVisible;
        if (canvas) canvas.enabled = vis;
    }
}
