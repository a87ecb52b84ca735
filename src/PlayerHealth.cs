/*
 * Tracks player hit points from maxHP down to zero and flashes the hit effect on each damaging
 * hit. Reaching zero starts a one-time death coroutine that plays the death sound and frames,
 * waits for the death clip length, then calls Lose on the game flow manager.
 */
using System.Collections;
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    [SerializeField] private int maxHP = 5;
    [SerializeField] private FlashQuadMaterial hitFlash;

    public int MaxHP => maxHP;
    public int HP { get; private set; }

    PlayerQuadFrameDriver driver;
    bool deadOnce = false;

    private void Awake()
    {
        HP = maxHP;

        if (!hitFlash)
            hitFlash = GetComponentInChildren<FlashQuadMaterial>();

        driver = GetComponent<PlayerQuadFrameDriver>();
    }

    public void TakeDamage(int dmg)
    {
        if (deadOnce)
            return;

        if (dmg <= 0)
            return;

        // Clamped at zero. Zero or negative damage, and any hit after death, are ignored above.
        HP = Mathf.Max(0, HP - dmg);

        if (hitFlash)
            hitFlash.Flash();

        if (HP <= 0)
        {
            deadOnce = true;
            StartCoroutine(DieSequence());
        }
    }

    private IEnumerator DieSequence()
    {
        // SFX
        if (AudioManager.Instance)
            AudioManager.Instance.SfxPlayerDeath();

        // 사망 프레임
        if (driver)
            driver.PlayDie();

        // 사망 애니메이션 시간만큼 대기
        float wait = 0.6f;

        // Waits for the die clip length, e.g. 28 frames at 10 fps is 2.8 s. The 0.6 s default is
        // kept when no animator is found.
        var anim = driver ? driver.GetComponentInChildren<QuadFrameAnimator_Player>() : null;
        if (anim != null)
            wait = anim.GetDieDuration();

        yield return new WaitForSeconds(wait);

        if (GameFlowManager.Instance)
            GameFlowManager.Instance.Lose();
    }
}
