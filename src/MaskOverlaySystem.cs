/*
 * Switches between the masked world and the reality view. Space starts a timed reveal that adds
 * rage to ShadowDirector, and a cooldown begins when the reveal ends. Both timers tick only while
 * GameFlowManager is in Playing, and they are broadcast through OnRevealTimer and OnCooldownTimer
 * as remaining and total seconds. SetRealityState is the single place that flips the two visual
 * roots, the audio and IsRealityVisible.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MaskOverlaySystem : MonoBehaviour
{
    [Header("核心设置")]
    [SerializeField] private GameObject maskRoot;
    [SerializeField] private GameObject realityVisuals;

    [Header("时间与惩罚")]
    [SerializeField] private float revealDuration = 3.0f; // ✅ 3秒
    [SerializeField] private float cooldown = 5.0f;       // ✅ 5秒
    [SerializeField] private int ragePerReveal = 10;

    private float _timer;
    private float _currentCooldown;

    public System.Action<bool> OnRealityVisibilityChanged;

    public System.Action<float, float> OnRevealTimer;
    public System.Action<float, float> OnCooldownTimer;

    private ShadowDirector directorCached;

    public static MaskOverlaySystem Instance { get; private set; }
    public bool IsRealityVisible { get; private set; } = false;
    /// <summary>
    /// A reveal needs both an expired cooldown and no reveal already running.
    /// </summary>
    public bool CanReveal => (_currentCooldown <= 0f) && !IsRealityVisible;

    void Awake()
    {
        // A second instance destroys its own GameObject and leaves Instance unchanged.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;

        directorCached = FindObjectOfType<ShadowDirector>();
        ForceMask();
    }

    void Update()
    {
        if (GameFlowManager.Instance == null || GameFlowManager.Instance.CurrentState != GameFlowManager.State.Playing)
            return;

        var kb = Keyboard.current;
        if (kb != null && kb.spaceKey.wasPressedThisFrame)
            TryActivate();

        float dt = Time.deltaTime;

        if (IsRealityVisible)
        {
            _timer -= dt;
            OnRevealTimer?.Invoke(Mathf.Max(0f, _timer), revealDuration); // ✅ 用 revealDuration

            if (_timer <= 0f)
            {
                SetRealityState(false);
                // The cooldown starts only after the reveal ends, so with the defaults of 3 and 5
                // the next reveal is possible about 8 seconds after activation.
                _currentCooldown = cooldown;
            }
        }
        else
        {
            if (_currentCooldown > 0f)
            {
                _currentCooldown -= dt;
                OnCooldownTimer?.Invoke(Mathf.Max(0f, _currentCooldown), cooldown); // ✅ 用 cooldown
            }
            else
            {
                // Sends zero on every idle frame so listeners can hide their cooldown displays.
                OnCooldownTimer?.Invoke(0f, cooldown);
            }
        }
    }

    public void TryActivate()
    {
        if (!CanReveal) return;

        if (!directorCached) directorCached = FindObjectOfType<ShadowDirector>();
        if (directorCached) directorCached.AddRage(ragePerReveal);

        SetRealityState(true);
        _timer = revealDuration; // ✅ 3秒
    }

    public void ForceMask()
    {
        _timer = 0f;
        _currentCooldown = 0f;
        // Passing false skips the world-switch sound; the mask music is started just below
        // instead.
        SetRealityState(false, false);

        if (AudioManager.Instance) AudioManager.Instance.PlayMaskBGM();

        // Pushes zeroed timers so any listeners already subscribed reset their displays.
        OnRevealTimer?.Invoke(0f, revealDuration);
        OnCooldownTimer?.Invoke(0f, cooldown);
    }

    private void SetRealityState(bool isReal, bool playAudio = true)
    {
        IsRealityVisible = isReal;

        if (maskRoot) maskRoot.SetActive(!isReal);
        if (realityVisuals) realityVisuals.SetActive(isReal);

        if (playAudio && AudioManager.Instance)
        {
            AudioManager.Instance.SfxWorldSwitch();
            if (isReal) AudioManager.Instance.PlayRealBGM();
            else AudioManager.Instance.PlayMaskBGM();
        }

        OnRealityVisibilityChanged?.Invoke(isReal);
    }
}
