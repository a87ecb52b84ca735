/*
 * Counts hit points down from maxHP, mirrors them in a fill image and flashes on each hit. The
 * first time hit points reach zero, it plays a death sound and starts a coroutine. That coroutine
 * disables colliders, stops the agent and AI, marks the animator dead, fades the cached renderers
 * to transparent over fadeTime and then destroys the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShadowHealth : MonoBehaviour
{
    [SerializeField] private int maxHP = 3;
    [SerializeField] private Image hpFill;

    [SerializeField] private FlashQuadMaterial hitFlash;

    [Header("Death Fade")]
    [SerializeField] private float fadeTime = 0.8f;

    private int hp;
    /// <summary>
    /// Set once hp reaches zero, so later damage is ignored and the death sequence starts only
    /// once.
    /// </summary>
    private bool deadOnce;
    private Renderer[] rends;
    private Collider[] cols;

    void Awake()
    {
        hp = maxHP;

        if (!hitFlash) hitFlash = GetComponentInChildren<FlashQuadMaterial>();

        // Cached with inactive children included, so the fade and the collider shutdown also cover
        // objects that are hidden now.
        rends = GetComponentsInChildren<Renderer>(true);
        cols = GetComponentsInChildren<Collider>(true);

        UpdateUI();
    }

    public void TakeDamage(int dmg)
    {
        if (deadOnce) return;
        if (dmg <= 0) return;

        hp = Mathf.Max(0, hp - dmg);
        UpdateUI();

        //怪物被打：闪白
        if (hitFlash) hitFlash.Flash();

        if (hp <= 0)
        {
            deadOnce = true;

            //audio
            if (AudioManager.Instance) AudioManager.Instance.SfxMonsterDeath();//怪物死亡的音效播放
            StartCoroutine(DieFadeOut());
        }
    }

    IEnumerator DieFadeOut()
    {
        // 1) 先禁用碰撞体，防止死亡过程继续撞/触发
        for (int i = 0; i < cols.Length; i++)
            if (cols[i]) cols[i].enabled = false;

        // 2) 让怪不动
        var agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        if (agent) agent.isStopped = true;

        // 如果有 AI 脚本，也关掉它
        var ai = GetComponent<ShadowAI>();
        if (ai) ai.enabled = false;

        // 3) 告诉动画器：开始死亡
        var anim = GetComponentInChildren<QuadFrameAnimator_Shadow>(true);
        if (anim) anim.MarkDead();

        // 4) 淡出
        float t = 0f;
        while (t < fadeTime)
        {
            t += Time.deltaTime;
            // Linear fade: with fadeTime 0.8, alpha is 0.75 after 0.2 seconds and 0 after 0.8
            // seconds.
            float a = 1f - Mathf.Clamp01(t / fadeTime);

            SetAlpha(a);

            yield return null;
        }

        // 5) 最后销毁
        SetAlpha(0f);
        Destroy(gameObject);
    }

    void SetAlpha(float a)//淡出要用
    {
        for (int i = 0; i < rends.Length; i++)
        {
            var r = rends[i];
            if (!r) continue;

            var mpb = new MaterialPropertyBlock();
            // Reads the renderer's current overrides first, so setting the colour keeps any other
            // values already in the block.
            r.GetPropertyBlock(mpb);

            //URP/Lit 一般是 _BaseColor
            if (r.sharedMaterial && r.sharedMaterial.HasProperty("_BaseColor"))
            {
                // The colour comes from the shared material with only alpha replaced, and the
                // property block leaves the material asset itself unchanged.
                Color c = r.sharedMaterial.GetColor("_BaseColor");
                c.a = a;
                mpb.SetColor("_BaseColor", c);
            }
            //老 Standard 可能是 _Color
            else if (r.sharedMaterial && r.sharedMaterial.HasProperty("_Color"))
            {
                Color c = r.sharedMaterial.GetColor("_Color");
                c.a = a;
                mpb.SetColor("_Color", c);
            }

            r.SetPropertyBlock(mpb);
        }
    }

    void UpdateUI()
    {
        // For example, hp 2 of 3 gives 0.667; a maxHP of zero or less shows an empty bar.
        if (hpFill) hpFill.fillAmount = maxHP > 0 ? (float)hp / maxHP : 0f;
    }
}
