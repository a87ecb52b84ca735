/*
 * Turns a left-click into a melee swing, but only while reality is visible, the player holds a
 * weapon and the cooldown has run out. Each swing resets the cooldown, plays sound and attack
 * frames, spawns an arc effect along the facing direction and notifies the weapon tutorial zone.
 * It then damages at most one enemy: the one inside the range sphere and cone whose nearest point
 * lies closest to the facing axis.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerAttack : MonoBehaviour
{
    [Header("Combat")]
    [SerializeField] private float attackRange = 1.5f;
    [SerializeField] private float attackAngle = 90f;
    [SerializeField] private int damage = 1;
    [SerializeField] private float attackCooldown = 0.5f;
    [SerializeField] private LayerMask enemyLayer;

    [Header("VFX")]
    [SerializeField] private AttackArcVFX attackVfxPrefab;

    /// <summary>
    /// Counts down every frame, even while attacks are blocked, so a swing is ready as soon as a
    /// blocking condition ends if enough time has passed.
    /// </summary>
    private float cdTimer;

    private PlayerInventory inv;
    private PlayerMove move;
    private PlayerQuadFrameDriver driver;

    private void Awake()
    {
        inv = GetComponent<PlayerInventory>();
        move = GetComponent<PlayerMove>();
        driver = GetComponent<PlayerQuadFrameDriver>();
    }

    private void Update()
    {
        cdTimer -= Time.deltaTime;

        if (!MaskOverlaySystem.Instance || !MaskOverlaySystem.Instance.IsRealityVisible)
            return;

        if (inv == null || !inv.hasWeapon)
            return;

        if (cdTimer > 0f)
            return;

        if (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
            DoAttack();
    }

    private void DoAttack()
    {
        cdTimer = attackCooldown;

        // SFX
        if (AudioManager.Instance)
            AudioManager.Instance.SfxPlayerAttack();

        // 공격 프레임 애니메이션
        if (driver)
            driver.PlayAttack();

        // 방향: WASD 마지막 이동방향 우선
        Vector3 forwardDir =
            (move != null) ? move.LastMoveDir : transform.forward;

        forwardDir.y = 0f;
        // Flattened to the ground plane. If almost nothing is left, as with a vertical vector, the
        // transform's forward is used instead.
        if (forwardDir.sqrMagnitude < 0.0001f)
            forwardDir = transform.forward;

        forwardDir.Normalize();

        // VFX 스폰: 방향까지 넘김 (회전/부채꼴)
        if (attackVfxPrefab)
        {
            var fx = Instantiate(attackVfxPrefab);
            fx.Setup(
                transform.position + Vector3.up * 0.05f,
                forwardDir,
                attackRange,
                attackAngle
            );
        }

        // 튜토리얼 체크: 튜토리얼 존에 공격 알림
        NotifyTutorialAttack();

        // 데미지 판정
        Collider[] hits = Physics.OverlapSphere(
            transform.position,
            attackRange,
            enemyLayer,
            QueryTriggerInteraction.Collide
        );

        ShadowHealth best = null;
        float bestDot = -999f;
        // Half-angle cosine threshold. With attackAngle 90, cosHalf = cos 45° ≈ 0.707, so a target
        // 60° off the facing axis (dot 0.5) is rejected.
        float cosHalf = Mathf.Cos(attackAngle * 0.5f * Mathf.Deg2Rad);

        foreach (var h in hits)
        {
            var s = h.GetComponentInParent<ShadowHealth>();
            if (!s)
                continue;

            // Measured to the collider's closest point rather than its center, so a large enemy
            // partly inside the cone still counts. A point at the player's own position gives no
            // direction and is skipped.
            Vector3 dir = (h.ClosestPoint(transform.position) - transform.position);
            dir.y = 0f;
            if (dir.sqrMagnitude < 0.0001f)
                continue;

            dir.Normalize();
            float dot = Vector3.Dot(forwardDir, dir);

            // Only the single best-aligned enemy is kept. Several colliders of one enemy just
            // compete for the same slot.
            if (dot >= cosHalf && dot > bestDot)
            {
                bestDot = dot;
                best = s;
            }
        }

        if (best != null)
            best.TakeDamage(damage);
    }

    /// <summary>
    /// 무기/아이템 단계의 튜토리얼 존에 공격을 알림
    /// </summary>
    private void NotifyTutorialAttack()
    {
        if (TutorialManager.Instance == null)
            return;

        // 씬에서 활성화된 튜토리얼 존 찾기
        TutorialZone[] zones = FindObjectsOfType<TutorialZone>();
        foreach (var zone in zones)
        {
            // Only the first WeaponAndItem zone found is notified.
            if (zone.stepType == TutorialZone.StepType.WeaponAndItem)
            {
                zone.NotifyAttack();
                break;
            }
        }
    }
}
