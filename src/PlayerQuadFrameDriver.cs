/*
 * Each frame, feeds the player animator a locomotion state built from the move component's moving
 * flag and facing and the inventory's weapon flag, unless an attack or death clip is running.
 * Attack and death requests from other components pass straight through to the animator.
 */
using UnityEngine;

public class PlayerQuadFrameDriver : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private QuadFrameAnimator_Player anim;
    [SerializeField] private PlayerMove move;
    [SerializeField] private PlayerInventory inv; // 무기 보유 여부

    private bool lastMoving;
    private bool lastArmed;
    private QuadFrameAnimator_Player.Face lastFace = QuadFrameAnimator_Player.Face.Right;

    private void Awake()
    {
        if (!anim) anim = GetComponentInChildren<QuadFrameAnimator_Player>(true);
        if (!move) move = GetComponent<PlayerMove>();
        if (!inv) inv = GetComponent<PlayerInventory>();
    }

    private void Update()
    {
        if (!anim || !move) return;

        // 공격/사망 중이면 locomotion으로 덮지 않기
        if (anim.IsAttacking || anim.IsDead) return;

        bool moving = move.IsMoving;
        bool armed = (inv != null && inv.hasWeapon);

        // A FaceX of exactly zero counts as right.
        var face = (move.FaceX >= 0f) ? QuadFrameAnimator_Player.Face.Right : QuadFrameAnimator_Player.Face.Left;

        anim.PlayLocomotion(armed, moving, face);

        lastMoving = moving;
        lastArmed = armed;
        lastFace = face;
    }

    public void PlayAttack()
    {
        if (anim) anim.PlayAttack();
    }

    public void PlayDie()
    {
        if (anim) anim.PlayDie();
    }
}
