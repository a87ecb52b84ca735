/*
 * Marks one exit volume as the winning exit. ExitManager chooses it through SetTrue, and a
 * Player-tagged collider entering the true one during Playing plays the win sound and calls
 * GameFlowManager.Win.
 */
using UnityEngine;

public class ExitTrigger : MonoBehaviour
{
    [SerializeField] ExitDir dir;

    [Header("Arrow aim point (drag a child empty here)")]
    [SerializeField] Transform aimPoint; // ★出口子物体：按门口（收集物）朝向摆

    bool isTrue = false;

    public ExitDir Dir => dir;

    /// <summary>
    /// 箭头看向点：优先用子物体 aimPoint（推荐），没有就退回用自己 transform
    /// </summary>
    public Transform AimPoint => aimPoint != null ? aimPoint : transform;

    /// <summary>
    /// 由 ExitManager 调用：true=真出口（可胜利 + 箭头指向）
    /// </summary>
    public void SetTrue(bool value)
    {
        isTrue = value;
        // Toggles the component as well, but the win path is gated by the isTrue check in
        // OnTriggerEnter.
        enabled = value;
        Debug.Log($"[ExitTrigger] {dir} isTrue={isTrue} aim={(AimPoint ? AimPoint.name : "NULL")}");
    }

    void OnTriggerEnter(Collider other)
    {
        if (!isTrue) return;
        if (!other.CompareTag("Player")) return;

        if (GameFlowManager.Instance &&
            GameFlowManager.Instance.CurrentState == GameFlowManager.State.Playing)
        {
            if (AudioManager.Instance) AudioManager.Instance.SfxWin();

            Debug.Log($"[ExitTrigger] WIN at {dir}");
            GameFlowManager.Instance.Win();
        }
    }
}
