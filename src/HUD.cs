/*
 * Drives the on-screen readouts by polling ShadowDirector, MaskOverlaySystem, PlayerInventory and
 * PlayerHealth, all located once in Start. Reveal and cooldown timings arrive through
 * MaskOverlaySystem events and are cached in fields that Update reads. Clue progress is written at
 * Start and then whenever ClueManager reports it. Rage uses four fill images with one active per
 * threshold stage. The active fill is filled by the rage fraction, briefly scaled up on each rage
 * change and pulsed in alpha at Berserk.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
    [Header("Texts")]
    [SerializeField] TMP_Text rageText;
    [SerializeField] TMP_Text revealText;
    [SerializeField] TMP_Text cdText;
    [SerializeField] TMP_Text hypnoText;
    [SerializeField] TMP_Text hpText;

    [Header("Cooldown / HP")]
    [SerializeField] Image cdRing;
    [SerializeField] Image hpFill;

    [Header("Reveal UI")]
    [SerializeField] Image revealBg;

    [Header("Rage Fills (0 / 20 / 50 / 80)")]
    [SerializeField] Image rageFill_0;
    [SerializeField] Image rageFill_20;
    [SerializeField] Image rageFill_50;
    [SerializeField] Image rageFill_80;

    Image currentRageFill;

    [Header("Rage Bar Root")]
    [SerializeField] RectTransform rageBarRect; // 通常就是 rageFill_0 这个根部件

    [Header("Rage Effects")]
    [SerializeField] float punchScale = 1.08f;
    [SerializeField] float punchTime = 0.10f;

    [SerializeField] float berserkFlashSpeed = 8f; // Berserk 呼吸脉冲速度

    [SerializeField] RectTransform tick20;
    [SerializeField] RectTransform tick50;
    [SerializeField] RectTransform tick80;

    /// <summary>
    /// These start values make the first UpdateRage both switch on a stage fill and count as a rage
    /// change.
    /// </summary>
    int lastRage = -999;
    int lastStage = -1;

    Coroutine punchRoutine;

    ShadowDirector director;
    MaskOverlaySystem maskSystem;
    PlayerInventory inv;
    PlayerHealth playerHP;

    float lastRevealRemain = 0f;
    float lastCdRemain = 0f;
    /// <summary>
    /// Caches the latest cooldown event values; lastCdRemain feeds the CD text.
    /// </summary>
    float lastCdTotal = 5f;

    [SerializeField] TMP_Text clueProgressText;
    void Start()
    {
        director = FindObjectOfType<ShadowDirector>();
        maskSystem = FindObjectOfType<MaskOverlaySystem>();
        inv = FindObjectOfType<PlayerInventory>();
        playerHP = FindObjectOfType<PlayerHealth>();
        var cm = FindObjectOfType<ClueManager>();
        if (cm && clueProgressText)
        {
            cm.OnProgressChanged += (got, total) =>
            {
                clueProgressText.text = $"Clue: {got}/{total}";
            };
            // 开局直接显示当前进度
            clueProgressText.text = $"Clue: {cm.CurrentStep}/{cm.TotalClues}";
        }


        if (maskSystem)
        {
            maskSystem.OnRevealTimer += (r, t) => { lastRevealRemain = r; };
            maskSystem.OnCooldownTimer += (r, t) =>
            {
                lastCdRemain = r;
                lastCdTotal = t;

                if (cdRing)
                {
                    // The ring shows the remaining share of the cooldown; for example, 2.5s left
                    // of 5s gives fillAmount 0.5. The Max guard avoids dividing by a zero total.
                    if (r > 0f)
                    {
                        cdRing.enabled = true;
                        cdRing.fillAmount = Mathf.Clamp01(r / Mathf.Max(0.0001f, t));
                    }
                    else
                    {
                        cdRing.fillAmount = 0f;
                        cdRing.enabled = false;
                    }
                }
            };
        }

        if (hpFill && playerHP)
            hpFill.fillAmount = (float)playerHP.HP / playerHP.MaxHP;

        SetupRageTicks();
        // All four fills start inactive, and lastStage -1 makes the first UpdateRage switch one
        // on.
        InitRageFills();

        if (revealBg) revealBg.enabled = false;
    }
    void InitRageFills()
    {
        rageFill_0.gameObject.SetActive(false);
        rageFill_20.gameObject.SetActive(false);
        rageFill_50.gameObject.SetActive(false);
        rageFill_80.gameObject.SetActive(false);
    }

    void Update()
    {
        UpdateRevealFlash();

        UpdateRage();
        UpdateOtherUI();
    }

    void UpdateRage()
    {
        if (!director) return;

        int rage = director.Rage;
        int stage = GetRageStage(rage);

        // 阶段切换
        if (stage != lastStage)
        {
            SwitchRageFill(stage);
            lastStage = stage;
        }

        // 填充量
        float v = Mathf.Clamp01(rage / Mathf.Max(1f, director.RageMax));
        if (currentRageFill)
            currentRageFill.fillAmount = v;

        // 涨值抖动
        if (rage != lastRage)
        {
            lastRage = rage;
            PunchRageFill();
        }
        // Runs every frame after the punch check, so alpha pulsing continues whether or not rage
        // changed.
        monFlash();

        void monFlash()
        {
            if (rage >= director.TBerserk && currentRageFill)
            {
                // Alpha swings between 0.55 and 1.0 at a rate set by berserkFlashSpeed.
                float pulse = 0.55f + 0.45f * Mathf.PingPong(Time.time * berserkFlashSpeed, 1f);
                Color c = currentRageFill.color;
                c.a = pulse;
                currentRageFill.color = c;
            }
            else if (currentRageFill)
            {
                Color c = currentRageFill.color;
                c.a = 1f;
                currentRageFill.color = c;
            }
        }
        // 文本
        if (rageText)
            rageText.text = $"Rage: {rage}  Mode: {director.Mode}";
    }

    /// <summary>
    /// Thresholds are checked from the highest down. With thresholds of 20, 50 and 80, a rage of 60
    /// is stage 2, and anything below TAgitated is stage 0.
    /// </summary>
    int GetRageStage(int rage)
    {
        if (rage >= director.TBerserk) return 3;
        if (rage >= director.TChase) return 2;
        if (rage >= director.TAgitated) return 1;
        return 0;
    }

    void SwitchRageFill(int stage)
    {
        // 全关
        rageFill_0.gameObject.SetActive(false);
        rageFill_20.gameObject.SetActive(false);
        rageFill_50.gameObject.SetActive(false);
        rageFill_80.gameObject.SetActive(false);

        // 开当前
        switch (stage)
        {
            case 0: currentRageFill = rageFill_0; break;
            case 1: currentRageFill = rageFill_20; break;
            case 2: currentRageFill = rageFill_50; break;
            case 3: currentRageFill = rageFill_80; break;
        }

        if (currentRageFill)
            currentRageFill.gameObject.SetActive(true);
    }

    void PunchRageFill()
    {
        if (!currentRageFill) return;
        // Restarting means a quick series of rage changes restarts the punch from scale 1 rather
        // than stacking punches.
        if (punchRoutine != null) StopCoroutine(punchRoutine);
        punchRoutine = StartCoroutine(PunchRoutine(currentRageFill.rectTransform));
    }

    System.Collections.IEnumerator PunchRoutine(RectTransform rt)
    {
        Vector3 baseScale = Vector3.one;
        Vector3 peak = Vector3.one * punchScale;

        float t = 0f;
        // Grows to punchScale over punchTime, then shrinks back over another punchTime, so 0.10s
        // each gives a 0.2s bump; Lerp clamps the last step, where t passes punchTime.
        while (t < punchTime)
        {
            t += Time.deltaTime;
            rt.localScale = Vector3.Lerp(baseScale, peak, t / punchTime);
            yield return null;
        }

        t = 0f;
        while (t < punchTime)
        {
            t += Time.deltaTime;
            rt.localScale = Vector3.Lerp(peak, baseScale, t / punchTime);
            yield return null;
        }

        // Guarantees an exact scale of 1 after the last frame.
        rt.localScale = baseScale;
    }


    void UpdateRevealFlash()
    {
        if (!maskSystem) return;

        bool isReal = maskSystem.IsRealityVisible;

        if (revealBg) revealBg.enabled = isReal;
        if (revealText) revealText.enabled = isReal;

        if (!revealText) return;

        if (isReal)
        {
            // During the last half second of a reveal, the text pulses between dim and full red as
            // a warning.
            if (lastRevealRemain <= 0.5f)
            {
                float t = Mathf.PingPong(Time.time * 8f, 1f);
                revealText.color = Color.Lerp(Color.red * 0.6f, Color.red, t);
            }
            else revealText.color = Color.white;

            revealText.text = $"Reality: {lastRevealRemain:0.0}s";
        }
        else
        {
            revealText.color = Color.white;
            revealText.text = "";
        }
    }

    void UpdateOtherUI()
    {
        if (maskSystem && cdText)
        {
            // Shows nothing during a reveal, "Mask Ready" once the cooldown is over, and otherwise
            // the cached remaining cooldown.
            cdText.text = (maskSystem.IsRealityVisible)
                ? ""
                : (maskSystem.CanReveal ? "Mask Ready" : $"CD: {lastCdRemain:0.0}s");
        }

        if (inv && hypnoText)
            hypnoText.text = $"Hypno: {inv.hypnoCount} (Q)";

        if (playerHP && hpFill)
            hpFill.fillAmount = (float)playerHP.HP / playerHP.MaxHP;
        if (playerHP && hpText)
            hpText.text = $"HP: {playerHP.HP}/{playerHP.MaxHP}";

    }
    void SetupRageTicks()
    {
        if (!director || !rageBarRect) return;

        PlaceTick(tick20, director.TAgitated); // 20
        PlaceTick(tick50, director.TChase);    // 50
        PlaceTick(tick80, director.TBerserk);  // 80
    }

    void PlaceTick(RectTransform tick, int threshold)
    {
        if (!tick || !rageBarRect || !director) return;

        // Places the tick at the threshold's share of the bar width; for example, threshold 50,
        // RageMax 100 and width 400 give x 200 from the tick's anchor.
        float t = Mathf.Clamp01((float)threshold / director.RageMax);
        tick.anchoredPosition = new Vector2(t * rageBarRect.rect.width, 0f);
    }
}
