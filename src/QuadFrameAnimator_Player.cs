/*
 * Plays flipbook animation on a quad by writing one texture per frame into the renderer's material
 * property block. Locomotion calls choose idle or a left/right armed/unarmed move clip without
 * restarting a clip that is already playing. Attack and death force a restart, block locomotion
 * until they end, and take their side from the facing stored by the last locomotion call. A
 * non-looping attack returns to the idle texture when it ends, while death holds its last frame.
 */
using UnityEngine;

public class QuadFrameAnimator_Player : MonoBehaviour
{
    public enum Face { Left, Right }
    public Face CurrentFace { get; private set; } = Face.Right;
    [Header("Renderer")]
    [SerializeField] private Renderer targetRenderer;

    [Header("Idle (single frame)")]
    [SerializeField] private Texture2D idleFront;

    [Header("Move (29 frames)")]
    [SerializeField] private Clip unarmedMoveL;
    [SerializeField] private Clip unarmedMoveR;
    [SerializeField] private Clip armedMoveL;
    [SerializeField] private Clip armedMoveR;

    [Header("Attack (28 frames)")]
    [SerializeField] private Clip attackL;
    [SerializeField] private Clip attackR;

    [Header("Die (28 frames)")]
    [SerializeField] private Clip dieL;
    [SerializeField] private Clip dieR;

    [Header("Shader Texture Property")]
    [SerializeField] private string textureProperty = "_BaseMap"; // URP/Lit Map
                                                                  // 내장 Standard는 "_MainTex"

    private MaterialPropertyBlock mpb;

    private Clip current;
    private int frameIndex;
    private float timer;

    public float GetDieDuration()
    {
        // Uses the facing from the last locomotion call, as PlayDie does. An fps below 1 counts as
        // 1, and 0.5 s is returned when the clip has no frames.
        var clip = (CurrentFace == Face.Left) ? dieL : dieR;
        if (!ClipValid(clip)) return 0.5f;
        return clip.frames.Length / Mathf.Max(1f, clip.fps);
    }

    public bool IsDead { get; private set; }
    public bool IsAttacking { get; private set; }

    private void Awake()
    {
        if (!targetRenderer)
            targetRenderer = GetComponent<Renderer>();

        mpb = new MaterialPropertyBlock();
        ApplyIdle();
    }

    private void Update()
    {
        if (current == null) return;
        if (current.frames == null || current.frames.Length == 0) return;

        // A clip with near-zero fps just shows its first frame.
        if (current.fps <= 0.01f)
        {
            ApplyFrame(0);
            return;
        }

        timer += Time.deltaTime;
        float spf = 1f / current.fps;

        // Catches up after long frames. At 10 fps (0.1 s per frame), a 0.25 s delta advances two
        // frames and carries 0.05 s over.
        while (timer >= spf)
        {
            timer -= spf;
            frameIndex++;

            if (frameIndex >= current.frames.Length)
            {
                if (current.loop)
                {
                    frameIndex = 0;
                }
                else
                {
                    // 한번 재생이 끝나면(공격/사망)
                    if (current == attackL || current == attackR)
                    {
                        // Clearing this lets the driver resume locomotion on its next Update.
                        IsAttacking = false;
                        ApplyIdle();   // 공격이 끝나면 idle로 복귀
                        return;
                    }

                    // Any other non-looping clip, such as death, stays on its last frame.
                    frameIndex = current.frames.Length - 1;
                    ApplyFrame(frameIndex);
                    return;
                }
            }

            ApplyFrame(frameIndex);
        }
    }

    private bool ClipValid(Clip c)
    {
        return c != null && c.frames != null && c.frames.Length > 0;
    }

    private void SetClip(Clip clip, bool forceRestart)
    {
        if (!ClipValid(clip)) return;
        // Without forceRestart, asking for the clip already playing keeps its frame and timer, so
        // per-frame locomotion calls do not reset the move cycle.
        if (!forceRestart && current == clip) return;

        current = clip;
        frameIndex = 0;
        timer = 0f;
        ApplyFrame(0);
    }

    private void ApplyFrame(int idx)
    {
        if (!targetRenderer) return;
        if (current == null || current.frames == null || current.frames.Length == 0) return;

        idx = Mathf.Clamp(idx, 0, current.frames.Length - 1);
        // Reading the block first keeps other properties already set on this renderer; the shared
        // material itself is not modified.
        targetRenderer.GetPropertyBlock(mpb);
        mpb.SetTexture(textureProperty, current.frames[idx]);
        targetRenderer.SetPropertyBlock(mpb);
    }

    private void ApplyTexture(Texture2D tex)
    {
        if (!targetRenderer || !tex) return;
        targetRenderer.GetPropertyBlock(mpb);
        mpb.SetTexture(textureProperty, tex);
        targetRenderer.SetPropertyBlock(mpb);
    }

    private void ApplyIdle()
    {
        // With current null, Update stops advancing frames until a clip is set.
        current = null;
        frameIndex = 0;
        timer = 0f;
        ApplyTexture(idleFront);
    }

    //공통 메서드: 평소 idle/move
    public void PlayLocomotion(bool armed, bool moving, Face face)
    {
        if (IsDead) return;
        if (IsAttacking) return;

        // Stored before the idle early return, so a later attack or death picks this side even
        // when standing still.
        CurrentFace = face;

        if (!moving)
        {
            ApplyIdle();
            return;
        }

        // move clip 선택
        Clip clip = null;
        if (!armed)
        {
            clip = (face == Face.Left) ? unarmedMoveL : unarmedMoveR;
        }
        else
        {
            clip = (face == Face.Left) ? armedMoveL : armedMoveR;
        }

        SetClip(clip, false);
    }

    // 공격 입력 시 호출
    public void PlayAttack()
    {
        if (IsDead) return;

        Clip clip = (CurrentFace == Face.Left) ? attackL : attackR;
        // An attack clip with no frames is ignored entirely, leaving IsAttacking false.
        if (!ClipValid(clip)) return;

        IsAttacking = true;
        SetClip(clip, true);
    }

    //사망 시 호출
    public void PlayDie()
    {
        if (IsDead) return;

        Clip clip = (CurrentFace == Face.Left) ? dieL : dieR;
        if (!ClipValid(clip)) return;

        IsDead = true;
        // Death overrides an attack in progress.
        IsAttacking = false;
        SetClip(clip, true);
    }

    [System.Serializable]
    public class Clip
    {
        public string name;
        public Texture2D[] frames;
        public float fps = 10f;
        public bool loop = true; // idle/move는 보통 true, attack/die는 false
    }
}
