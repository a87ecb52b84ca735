using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a camera FOV pulse and a fading screen flash when the game-start event fires.
/// </summary>
public class StartVisualCue : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private CameraFovPulse fovPulse;
    [SerializeField] private Image flashImage;

    [Header("Flash Settings")]
    [SerializeField] private float flashOutDuration = 0.5f; // 闪退时间
    [SerializeField] private float maxAlpha = 0.8f;         //最大不透明度（避免变成全白）

    void Awake()
    {
        if (!fovPulse && Camera.main) fovPulse = Camera.main.GetComponent<CameraFovPulse>();
        // Hides the flash image from the first frame so it never shows before the game starts.
        if (flashImage) SetAlpha(0f);
    }
    private void Start()
    {
        if (GameFlowManager.Instance != null)
        {
            // Subscribed in Start rather than Awake so the manager's Instance has been set by its
            // own Awake.
            // Removing first keeps one subscription when OnEnable already made it.
            GameFlowManager.Instance.OnGameStart -= Play;
            GameFlowManager.Instance.OnGameStart += Play; // 监听
            Debug.Log("【2】事件订阅成功！(监听中...)");
        }
        else
        {
            Debug.LogError("【致命错误】找不到 GameFlowManager！请检查场景里有没有挂这个脚本！");
        }
        if (flashImage) SetAlpha(0f);
    }

    private void OnDestroy()
    {
        if (GameFlowManager.Instance != null)
            GameFlowManager.Instance.OnGameStart -= Play;
    }
    private void OnEnable()
    {
        // Subscribes again after OnDisable removed it; the first time, Start does it.
        if (GameFlowManager.Instance != null)
        {
            GameFlowManager.Instance.OnGameStart -= Play;
            GameFlowManager.Instance.OnGameStart += Play;
        }
    }
    private void OnDisable()
    {
        if (GameFlowManager.Instance != null)
            GameFlowManager.Instance.OnGameStart -= Play;
    }

    private void Play()
    {
        // 1. 相机脉冲
        if (fovPulse) fovPulse.StrongPulse();

        // 2. 启动白屏闪退协程
        if (flashImage)
        {
            // Stops any flash still running, so two fades never write alpha to the same image at
            // once.
            StopAllCoroutines(); // 防止连环触发导致卡死
            StartCoroutine(FlashRoutine());
        }

        Debug.Log("[VisualCue] Effect Played");
    }

    /// <summary>
    /// Jumps to maxAlpha, holds it for one frame, then fades out with a squared falloff.
    /// </summary>
    private IEnumerator FlashRoutine()
    {
        {
            Debug.Log(">>> 闪光协程开始执行！ <<<");

            // 1. 无论之前是不是 0，强行把亮度拉满到设定值
            SetAlpha(maxAlpha);

            // 2. 等一帧，让渲染先显示这个 Alpha 变化
            yield return null;

            // 3. 用 unscaledDeltaTime，因为游戏刚开始时 Time.timeScale 可能是 0
            float timer = 0f;

            while (timer < flashOutDuration)
            {
                timer += Time.unscaledDeltaTime; // 不受 Time.timeScale 影响

                // 计算剩余比例 1 -> 0
                float remaining = 1f - timer / flashOutDuration;

                // Squared falloff fades quickly at first. With maxAlpha 0.8, at half the duration
                // alpha is 0.8 × 0.25 = 0.2.
                SetAlpha(maxAlpha * remaining * remaining); // 平方衰减

                yield return null;
            }

            // 4. 最后强制归零
            SetAlpha(0f);
        }
    }

    private void SetAlpha(float a)
    {
        if (flashImage == null) return;
        Color c = flashImage.color;
        c.a = a;
        flashImage.color = c;
    }
}
