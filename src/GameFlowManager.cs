using UnityEngine;

/// <summary>
/// Singleton game flow: the game opens in the menu with time stopped, StartGame enters Playing, and
/// Win or Lose end a running game.
/// </summary>
public class GameFlowManager : MonoBehaviour
{
    public enum State { Menu, Playing, Win, Lose }

    public static GameFlowManager Instance { get; private set; }

    public State CurrentState { get; private set; } = State.Menu;

    public System.Action OnGameStart;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;

        // Time stands still in the menu; the start flash and the music fades run on unscaled time.
        Time.timeScale = 0f;
    }

    void Start()
    {
        if (AudioManager.Instance) AudioManager.Instance.PlayMenuBGM();
    }

    /// <summary>
    /// The menu's Start button; it does nothing once the game has started.
    /// </summary>
    public void StartGame()
    {
        if (CurrentState != State.Menu) return;

        if (AudioManager.Instance) AudioManager.Instance.SfxStartClick();
        CurrentState = State.Playing;
        Time.timeScale = 1f;

        // Resets the mask, which starts the mask music without the switch sound.
        if (MaskOverlaySystem.Instance) MaskOverlaySystem.Instance.ForceMask();

        OnGameStart?.Invoke();
    }

    public void Win() => End(State.Win);
    public void Lose() => End(State.Lose);

    /// <summary>
    /// Only a game that is being played can end.
    /// </summary>
    void End(State result)
    {
        if (CurrentState != State.Playing) return;

        CurrentState = result;
        if (AudioManager.Instance) AudioManager.Instance.StopBGM();
        Time.timeScale = 0f;
        Debug.Log($"[GameFlow] {result}");
    }
}
