/*
 * Holds the player's weapon flag and hypno item count. Each Q press while reality is visible
 * spends one item, lowers the shadow director's rage and notifies the weapon tutorial zone.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInventory : MonoBehaviour
{
    public int hypnoCount { get; private set; }
    public bool hasWeapon { get; private set; }

    [SerializeField] private int hypnoReduceAmount = 35;

    private ShadowDirector director;

    private void Awake()
    {
        director = FindObjectOfType<ShadowDirector>();
    }

    private void Update()
    {
        var kb = Keyboard.current;
        if (kb != null && kb.qKey.wasPressedThisFrame)
            UseHypno();
    }

    public void AddHypno(int amount)
    {
        // Any amount below 1, including zero or negative, still adds one item.
        hypnoCount += Mathf.Max(1, amount);
    }

    public void GiveWeapon()
    {
        hasWeapon = true;
    }

    private void UseHypno()
    {
        if (MaskOverlaySystem.Instance == null || !MaskOverlaySystem.Instance.IsRealityVisible)
            return;

        if (hypnoCount <= 0)
            return;

        hypnoCount--;

        // Looked up again here in case no director existed at Awake.
        if (!director)
            director = FindObjectOfType<ShadowDirector>();

        if (director)
            director.ReduceRage(hypnoReduceAmount);

        // 튜토리얼 체크: 아이템 사용 명령 전달
        NotifyTutorialItemUse();
    }

    /// <summary>
    /// 무기/아이템 단계의 튜토리얼 존에 아이템 사용을 알림
    /// </summary>
    private void NotifyTutorialItemUse()
    {
        if (TutorialManager.Instance == null)
            return;

        // 씬에서 활성화된 튜토리얼 존 찾기
        TutorialZone[] zones = FindObjectsOfType<TutorialZone>();
        foreach (var zone in zones)
        {
            // Only the first matching zone is notified.
            if (zone.stepType == TutorialZone.StepType.WeaponAndItem)
            {
                zone.NotifyItemUse();
                break;
            }
        }
    }
}
