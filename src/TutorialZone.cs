/*
 * Runs one tutorial step inside a trigger area, staying locked until the manager unlocks it. When
 * the player enters the active zone, it records the entry point, resets its counters and shows its
 * wall panel. While the game is in the Playing state, Update checks the step's condition.
 * Completing the step hides the panel, locks the zone and tells TutorialManager, which unlocks the
 * next step.
 */
using UnityEngine;
using TMPro;

public class TutorialZone : MonoBehaviour
{
    public enum StepType { MoveWASD, UseMaskSpace, WeaponAndItem }

    [Header("Step")]
    public StepType stepType;

    [Header("Wall Panel UI")]
    [SerializeField] private GameObject panelRoot;
    [SerializeField] private TMP_Text panelText;
    [SerializeField] private TutorialFade fade;

    [Header("Requirements")]
    [SerializeField] private float moveDistanceNeeded = 2f;
    [SerializeField] private int attacksNeeded = 1;
    [SerializeField] private int itemUseNeeded = 1;

    /// <summary>
    /// Starts locked so no zone reacts until TutorialManager unlocks it.
    /// </summary>
    private bool locked = true;
    private bool playerInside;
    private Vector3 enterPos;

    private int attackCount;
    private int itemUseCount;



    // ====== PlayerAttack 调用：记录攻击 ======
    public void NotifyAttack()
    {
        // Counts only while the player is in an unlocked zone; OnTriggerEnter resets both counters
        // on every entry.
        if (!playerInside || locked) return;
        attackCount++;

    }

    public void NotifyItemUse()
    {
        if (!playerInside || locked) return;
        itemUseCount++;
    }

    public void SetLocked(bool value)
    {
        locked = value;
        // Clears the inside flag, so a player already standing in a newly unlocked zone must leave
        // and re-enter to start it.
        playerInside = false;

        if (!fade && panelRoot)
            fade = panelRoot.GetComponentInChildren<TutorialFade>(true);

        // HideInstant also deactivates the fade object, which keeps the panel hidden until the
        // player enters.
        if (fade) fade.HideInstant();
        else if (panelRoot) panelRoot.SetActive(false);
    }

    private void Awake()
    {
        if (!fade && panelRoot)
            fade = panelRoot.GetComponentInChildren<TutorialFade>(true);

        if (fade) fade.HideInstant();
        else if (panelRoot) panelRoot.SetActive(false);
    }

    // 进入区域：开始计数
    private void OnTriggerEnter(Collider other)
    {
        if (locked) return;
        if (!other.CompareTag("Player")) return;
        // When a manager is present, only the current step reacts to entry.
        if (TutorialManager.Instance && !TutorialManager.Instance.IsActiveZone(this)) return;

        playerInside = true;
        // Distance for the move step is measured from the point where the player entered.
        enterPos = other.transform.position;

        attackCount = 0;
        itemUseCount = 0;

        RefreshText();
        ShowPanel(true);
    }

    // 离开区域：隐藏面板
    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player")) return;
        if (!playerInside) return;

        playerInside = false;
        ShowPanel(false);
    }

    private void Update()
    {
        if (locked) return;
        if (!playerInside) return;
        if (TutorialManager.Instance && !TutorialManager.Instance.IsActiveZone(this)) return;
        // No progress is checked outside the Playing state or when no GameFlowManager exists.
        if (GameFlowManager.Instance == null || GameFlowManager.Instance.CurrentState != GameFlowManager.State.Playing) return;

        switch (stepType)
        {
            case StepType.MoveWASD:
                CheckMove();
                break;

            case StepType.UseMaskSpace:
                CheckMask();
                break;

            case StepType.WeaponAndItem:
                CheckWeaponAndItem();
                break;
        }
    }

    // ================= 检查逻辑 =================

    private void CheckMove()
    {
        var p = GameObject.FindGameObjectWithTag("Player");
        if (!p) return;

        // Straight-line distance: entering at (0,0,0) and reaching (1.5,0,1.5) gives about 2.12,
        // which meets the default of 2.
        float d = Vector3.Distance(enterPos, p.transform.position);
        if (d >= moveDistanceNeeded)
        {
            Complete();
        }
    }

    private void CheckMask()
    {
        if (MaskOverlaySystem.Instance != null && MaskOverlaySystem.Instance.IsRealityVisible)
        {
            Complete();
        }
    }

    private void CheckWeaponAndItem()
    {
        // Rewritten every frame so the attack and item counts on the panel stay current.
        RefreshText();
        if (attackCount >= attacksNeeded && itemUseCount >= itemUseNeeded)
        {
            Complete();
        }
    }

    private void Complete()
    {
        ShowPanel(false);

        // Locked before the manager is notified, so Update and the Notify methods stop acting on
        // this zone.
        locked = true;
        playerInside = false;

        if (TutorialManager.Instance)
            TutorialManager.Instance.CompleteZone(this);

        Debug.Log($"[Tutorial] Completed {stepType}");
    }

    private void ShowPanel(bool show)
    {
        if (show)
        {
            // 只在需要显示时才强制激活
            if (panelRoot && !panelRoot.activeInHierarchy)
                panelRoot.SetActive(true);

            if (fade && !fade.gameObject.activeInHierarchy)
                fade.gameObject.SetActive(true);
        }

        if (fade)
        {
            if (show) { fade.FadeIn(); }
            else
            {
                // Skips the fade when the panel is already inactive, so hiding never reactivates
                // it.
                if (fade.gameObject.activeInHierarchy) fade.FadeOut();
                //不强行 SetActive(true)
            }
        }
        else if (panelRoot)
        {
            panelRoot.SetActive(show);
        }
    }




    private void RefreshText()
    {
        if (!panelText) return;

        // Only the third step's text includes live progress, built from the current counters.
        switch (stepType)
        {
            case StepType.MoveWASD:
                panelText.text =
                    "Tutorial 1/3\n\n" +
                    "WASD Move\n\n" +
                    "Move in the area to complete";
                break;

            case StepType.UseMaskSpace:
                panelText.text =
                    "Tutorial 2/3\n\n" +
                    "Space Persona (Into Reality 3s)\n\n" +
                    "Press Space to complete";
                break;

            case StepType.WeaponAndItem:
                panelText.text =
                    "Tutorial 3/3\n\n" +
                    "Attack in Reality: Left Mouse\n\n" +
                    "Use item: Q\n\n" +
                    $"Attack: {attackCount}/{attacksNeeded}\n" +
                    $"Item: {itemUseCount}/{itemUseNeeded}";
                break;
        }
    }
}
