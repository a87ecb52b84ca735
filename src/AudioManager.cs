/*
 * Keeps one persistent audio manager that crossfades background music between two looping sources
 * and plays one-shot effects on a third. PlayBGM starts the new clip on the idle source and runs a
 * coroutine that fades the active source out and the new one up to bgmVolume. StopBGM fades both
 * sources to silence instead. Only one fade runs at a time, because starting either kind stops the
 * previous coroutine stored in fadeRoutine.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    [Header("Sources")]
    [SerializeField] AudioSource bgmA;
    [SerializeField] AudioSource bgmB;
    [SerializeField] AudioSource sfx;

    [Header("BGM Clips")]
    [SerializeField] AudioClip menuBGM;
    [SerializeField] AudioClip maskBGM;
    [SerializeField] AudioClip realBGM;

    [Header("SFX Clips")]
    [SerializeField] AudioClip uiStartClick;
    [SerializeField] AudioClip worldSwitch;
    [SerializeField] AudioClip clueGet;
    [SerializeField] AudioClip playerAttack;
    [SerializeField] AudioClip playerDeath;
    [SerializeField] AudioClip monsterAttack;
    [SerializeField] AudioClip monsterDeath;
    [SerializeField] AudioClip winSfx;

    [Header("Volumes")]
    [Range(0f, 1f)][SerializeField] float bgmVolume = 0.8f;
    [Range(0f, 1f)][SerializeField] float sfxVolume = 1.0f;

    [Header("Crossfade")]
    [SerializeField] float crossfadeSeconds = 0.6f;

    /// <summary>
    /// True while bgmA is the source last faded in; PlayBGM flips it after each switch.
    /// </summary>
    bool usingA = true;
    Coroutine fadeRoutine;

    void Awake()
    {
        // A second instance destroys itself, so the first one, kept alive by DontDestroyOnLoad,
        // stays.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        DontDestroyOnLoad(gameObject);

        if (bgmA) { bgmA.loop = true; bgmA.playOnAwake = false; bgmA.volume = 0f; }
        if (bgmB) { bgmB.loop = true; bgmB.playOnAwake = false; bgmB.volume = 0f; }

        if (sfx) { sfx.loop = false; sfx.playOnAwake = false; }
    }

    public void PlayMenuBGM() => PlayBGM(menuBGM);
    public void PlayMaskBGM() => PlayBGM(maskBGM);
    public void PlayRealBGM() => PlayBGM(realBGM);

    public void StopBGM(float fadeOutSec = 0.15f)
    {
        if (!bgmA || !bgmB) return;
        if (fadeRoutine != null) StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(StopBothRoutine(fadeOutSec));
    }

    System.Collections.IEnumerator StopBothRoutine(float sec)
    {
        float t = 0f;
        // Only a playing source fades from its current volume; a stopped one counts as silent.
        float a0 = bgmA.isPlaying ? bgmA.volume : 0f;
        float b0 = bgmB.isPlaying ? bgmB.volume : 0f;

        while (t < sec)
        {
            // Unscaled time lets the fade finish even when Time.timeScale is 0.
            t += Time.unscaledDeltaTime;
            float a = Mathf.Clamp01(t / Mathf.Max(0.0001f, sec));
            bgmA.volume = Mathf.Lerp(a0, 0f, a);
            bgmB.volume = Mathf.Lerp(b0, 0f, a);
            yield return null;
        }

        bgmA.volume = 0f; bgmA.Stop();
        bgmB.volume = 0f; bgmB.Stop();
        fadeRoutine = null;
    }

    public void PlayBGM(AudioClip clip)
    {
        if (!clip || !bgmA || !bgmB) return;

        var from = usingA ? bgmA : bgmB;
        var to = usingA ? bgmB : bgmA;

        // Asking for the clip already playing on the active source does nothing, so repeated calls
        // don't restart the music.
        if (from.isPlaying && from.clip == clip) return;

        to.clip = clip;
        to.volume = 0f;
        to.Play();

        // A fade still running is replaced, so only the newest crossfade drives the volumes.
        if (fadeRoutine != null) StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(Crossfade(from, to, crossfadeSeconds));

        // Flipping after starting the fade makes the new source the active one for the next call.
        usingA = !usingA;
    }

    System.Collections.IEnumerator Crossfade(AudioSource from, AudioSource to, float sec)
    {
        float t = 0f;
        float fromStart = from != null && from.isPlaying ? from.volume : 0f;

        while (t < sec)
        {
            t += Time.unscaledDeltaTime;
            float a = Mathf.Clamp01(t / Mathf.Max(0.0001f, sec));
            if (from) from.volume = Mathf.Lerp(fromStart, 0f, a);
            if (to) to.volume = Mathf.Lerp(0f, bgmVolume, a);
            yield return null;
        }

        // The old source is stopped, not just muted, so it no longer counts as playing.
        if (from) { from.volume = 0f; from.Stop(); }
        if (to) to.volume = bgmVolume;
        fadeRoutine = null;
    }

    public void PlaySfx(AudioClip clip, float volMul = 1f)
    {
        if (!clip || !sfx) return;
        // PlayOneShot lets effects overlap on the one source; volMul scales the global volume,
        // e.g. 1.0 × 0.5 = 0.5.
        sfx.PlayOneShot(clip, sfxVolume * volMul);
    }

    // ---- helpers (コールバックでこれを呼ぶとラク) ----
    public void SfxStartClick() => PlaySfx(uiStartClick);
    public void SfxWorldSwitch() => PlaySfx(worldSwitch);
    public void SfxClueGet() => PlaySfx(clueGet);
    public void SfxPlayerAttack() => PlaySfx(playerAttack);
    public void SfxPlayerDeath() => PlaySfx(playerDeath);
    public void SfxMonsterAttack() => PlaySfx(monsterAttack);
    public void SfxMonsterDeath() => PlaySfx(monsterDeath);
    public void SfxWin() => PlaySfx(winSfx);
}
