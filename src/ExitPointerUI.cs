/*
 * Keeps a direction arrow parked beside the player and turned toward the true exit, which it reads
 * each frame from ExitManager.TrueExitTransform. The arrow starts hidden. With
 * showOnlyAfterFinalClue set, it unlocks when ClueManager raises OnFinalClueFound, optionally for
 * a limited time. Update hides it again whenever GameFlowManager is missing or not in Playing.
 * Placement uses the flattened player-to-exit direction, so the arrow sits on a circle of the
 * given radius around the player, lifted by heightOffset.
 */
using UnityEngine;

/// <summary>
/// 顶极出口箭头：只跟随真出口方向（ExitManager.TrueExitTransform）
/// 最终形态：箭头锁在玩家上方，朝向出口
/// </summary>
public class ExitPointerUI : MonoBehaviour
{
    [Header("Refs (drag in Inspector)")]
    [SerializeField] private Transform player;          // Player 根（推荐）
    [SerializeField] private Transform arrowPivot;      // ArrowPivot（UI 容器/空物体）
    [SerializeField] private Transform arrowVisual;     // A箭头（Arrow）—— 这个现在仅用于标记/可选

    [Header("Follow Settings")]
    [SerializeField] private float radius = 2.0f;       // 离玩家多远
    [SerializeField] private float heightOffset = 0.15f;// 离地面多高（3D 世界抬一点更清楚）
    [SerializeField] private bool snapToPlayerY = true; // 是否强制贴玩家脚部高度

    [Header("Visual Fix (if arrow points wrong)")]
    [SerializeField] private float extraYawDegrees = 0f; // 0 / 180 / -90... 修朝向

    [Header("Show Logic")]
    [SerializeField] private bool showOnlyAfterFinalClue = true; // 仅在收集完 Final 后显示
    [SerializeField] private float showSecondsAfterFinalClue = 0f; // 收集后显示多久（0=一直显示直到离开Playing）
    [SerializeField] private bool hideWhenNotPlaying = true;      // GameFlow 非 Playing 时隐藏

    /// <summary>
    /// Negative means no time limit. A positive value counts down in Update, and when it reaches
    /// zero the arrow is locked again.
    /// </summary>
    private float showTimer = -1f;
    private bool unlocked;

    void Awake()
    {
        if (!arrowPivot) arrowPivot = transform;

        if (!player)
        {
            GameObject p = GameObject.FindGameObjectWithTag("Player");
            if (p) player = p.transform;
        }
    }

    void Start()
    {
        // 默认先隐藏，等 final clue 再显示
        SetVisible(false);

        if (ClueManager.Instance != null)
        {
            ClueManager.Instance.OnFinalClueFound += OnFinalClue;
        }
        else
        {
            // 没 ClueManager 时：若不要求 final 后才显示，就直接显示
            if (!showOnlyAfterFinalClue)
            {
                unlocked = true;
                SetVisible(true);
            }
        }
    }

    void OnDestroy()
    {
        if (ClueManager.Instance != null)
            ClueManager.Instance.OnFinalClueFound -= OnFinalClue;
    }

    void OnFinalClue(ExitDir dir)
    {
        unlocked = true;

        // A zero or negative duration keeps the arrow up with no countdown; for example, 5 starts
        // a five-second countdown that Update consumes.
        if (showSecondsAfterFinalClue <= 0f)
        {
            showTimer = -1f;
            SetVisible(true);
        }
        else
        {
            showTimer = showSecondsAfterFinalClue;
            SetVisible(true);
        }
    }

    void Update()
    {
        if (!player || !arrowPivot) return;

        // 不在 Playing 就隐藏（提示栏/过场时不该出现）
        if (hideWhenNotPlaying)
        {
            // A missing GameFlowManager is treated the same as not Playing, so the arrow stays
            // hidden.
            if (GameFlowManager.Instance == null || GameFlowManager.Instance.CurrentState != GameFlowManager.State.Playing)
            {
                SetVisible(false);
                return;
            }
        }

        // 仅 final 后显示
        if (showOnlyAfterFinalClue && !unlocked)
        {
            SetVisible(false);
            return;
        }

        // 可选：收集后显示一段时间
        if (showTimer > 0f)
        {
            showTimer -= Time.deltaTime;
            if (showTimer <= 0f)
            {
                // Clearing unlocked makes the expiry stick: later frames are hidden by the
                // showOnlyAfterFinalClue check, or by SetVisible(unlocked) below.
                unlocked = false;
                SetVisible(false);
                return;
            }
        }

        // Shows the arrow again when the game returns to Playing after hiding it.
        SetVisible(unlocked);

        ExitManager em = ExitManager.Instance;
        if (em == null) return;

        Transform target = em.TrueExitTransform;
        if (!target) return;

        // 方向：玩家 -> 真出口
        Vector3 dir = (target.position - player.position);
        // Zeroing the height difference keeps the arrow level even when the exit sits above or
        // below the player.
        dir.y = 0f;

        // Skips the frame when the player is practically on the exit, where the flattened vector
        // gives no meaningful direction to face.
        if (dir.sqrMagnitude < 0.001f) return;
        dir.Normalize();

        // 1) 箭头位置：玩家身上（锁）
        float y = snapToPlayerY ? player.position.y : arrowPivot.position.y;
        // Example: player at (0,0,0), exit at (10,0,0), radius 2 and heightOffset 0.15 give dir
        // (1,0,0) and a pivot at (2,0.15,0).
        Vector3 pos = new Vector3(player.position.x, y, player.position.z) + dir * radius;
        pos += Vector3.up * heightOffset;
        arrowPivot.position = pos;

        // 2) 箭头朝向：指向 dir（再可选修正 extraYaw）
        Quaternion look = Quaternion.LookRotation(dir, Vector3.up);
        if (Mathf.Abs(extraYawDegrees) > 0.001f)
            look = look * Quaternion.Euler(0f, extraYawDegrees, 0f);

        arrowPivot.rotation = look;
    }

    void SetVisible(bool v)
    {
        // Visibility works by activating or deactivating the pivot's whole GameObject.
        if (arrowPivot) arrowPivot.gameObject.SetActive(v);
    }
}
