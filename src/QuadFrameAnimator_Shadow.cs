/*
 * Plays the shadow's quad flipbook through a material property block. It starts on the move clip
 * and switches to a one-shot attack clip that returns to move after its last frame, and it can
 * rescale the quad to each frame's aspect ratio. Death is only a flag that blocks new move and
 * attack requests while the current clip keeps running.
 */
using UnityEngine;

public class QuadFrameAnimator_Shadow : MonoBehaviour
{
    [Header("Renderer")]
    [SerializeField] private Renderer targetRenderer; // Quad renderer (this quad only)
    [SerializeField] private string textureProperty = "_BaseMap"; // URP/Lit Map property

    [Header("Clips")]
    [SerializeField] private Clip move;
    [SerializeField] private Clip attack;

    private MaterialPropertyBlock mpb;
    private Clip current;
    private int frameIndex;
    private float timer;

    // 상태 플래그(원하면 외부에서 참조 가능)
    public bool IsAttacking { get; private set; }
    public bool IsDead { get; private set; }

    private void Awake()
    {
        if (!targetRenderer)
            targetRenderer = GetComponent<Renderer>();

        mpb = new MaterialPropertyBlock();

        // 기본은 move로 시작
        ForceClip(move);
    }

    private void Update()
    {
        if (current == null || current.frames == null || current.frames.Length == 0) return;

        // fps is floored at 0.01 to keep the frame time finite. The while loop catches up several
        // frames after a long delta.
        float spf = 1f / Mathf.Max(0.01f, current.fps);
        timer += Time.deltaTime;

        while (timer >= spf)
        {
            timer -= spf;
            frameIndex++;

            if (frameIndex >= current.frames.Length)
            {
                if (current.loop) frameIndex = 0;
                else
                {
                    frameIndex = current.frames.Length - 1;
                    ApplyFrame(frameIndex);

                    // 공격 끝나면 move로 복귀
                    if (current == attack)
                    {
                        // Cleared first so PlayMove calls are accepted again.
                        IsAttacking = false;
                        ForceClip(move);
                    }
                    return;
                }
            }

            ApplyFrame(frameIndex);
        }
    }

    private void ForceClip(Clip c)
    {
        if (!ClipValid(c)) return;
        // While attacking, the same clip is restarted, so a repeated PlayAttack replays the attack
        // from frame 0.
        if (current == c && !IsAttacking) return;

        current = c;
        frameIndex = 0;
        timer = 0f;
        ApplyFrame(0);
    }

    private bool ClipValid(Clip c)
    {
        return c != null && c.frames != null && c.frames.Length > 0;
    }

    private void ApplyFrame(int idx)
    {
        if (!targetRenderer) return;
        if (current == null || current.frames == null || current.frames.Length == 0) return;

        idx = Mathf.Clamp(idx, 0, current.frames.Length - 1);

        var tex = current.frames[idx];
        // A missing texture in the frame list leaves the previous frame shown.
        if (!tex) return;

        targetRenderer.GetPropertyBlock(mpb);
        mpb.SetTexture(textureProperty, tex);
        targetRenderer.SetPropertyBlock(mpb);

        // (옵션) 프레임마다 비율을 바꾸고 싶을 때
        // quad 자체 스케일로 비율 유지하려면 전체 이미지가 동일 비율인 걸 권장
        // 만약 프레임 비율이 다르면 이 옵션을 켜면, 프레임에 맞춰 y(또는 x) 스케일을 자동 보정
        if (autoFitAspect)
        {
            // E.g. a 200×100 frame with baseHeight 1 gives scale x 2, y 1. A zero-height texture
            // counts as aspect 1.
            float aspect = (tex.height > 0) ? (float)tex.width / tex.height : 1f;
            var t = targetRenderer.transform;
            var s = t.localScale;

            // 기준: y는 baseHeight 유지, x는 aspect 반영
            s.y = baseHeight;
            s.x = baseHeight * aspect;

            t.localScale = s;
        }
    }

    // ===== public API =====
    public void PlayMove()
    {
        if (IsDead) return;
        if (IsAttacking) return; // 공격 중에는 move로 끊지 않게 옵션
        ForceClip(move);
    }

    public void PlayAttack()
    {
        if (IsDead) return;
        if (!ClipValid(attack)) return;

        IsAttacking = true;
        // Writes to the serialized clip, so the attack plays once regardless of its inspector loop
        // setting.
        attack.loop = false; // 한번 재생 후 move로 복귀
        ForceClip(attack);
    }

    public float GetAttackDuration()
    {
        if (!ClipValid(attack)) return 0.2f;
        // An fps below 1 counts as 1, and 0.2 s is returned when the attack has no frames.
        return attack.frames.Length / Mathf.Max(1f, attack.fps);
    }

    public void MarkDead()
    {
        IsDead = true;
        IsAttacking = false;
    }

    [System.Serializable]
    public class Clip
    {
        public Texture2D[] frames;
        public float fps = 12f;
        public bool loop = true;
    }

    [Header("Aspect Fix (optional)")]
    [SerializeField] private bool autoFitAspect = true;
    [SerializeField] private float baseHeight = 1f;
}
