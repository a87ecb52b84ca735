/*
 * Each frame, keeps a NavMeshAgent-driven monster on its move frame loop unless an attack clip is
 * playing. It also exposes attack playback and attack duration for other scripts such as
 * ShadowContactDamage.
 */
using UnityEngine;
using UnityEngine.AI;

public class ShadowAnimDriver_Frames : MonoBehaviour
{
    [SerializeField] private NavMeshAgent agent;
    [SerializeField] private QuadFrameAnimator_Shadow anim;//仅适用于阴影怪

    void Awake()
    {
        //自动查找组件（挂在怪物根节点最方便）
        if (!agent) agent = GetComponent<NavMeshAgent>();
        // Searches inactive children too, so a disabled visual child is still found.
        if (!anim) anim = GetComponentInChildren<QuadFrameAnimator_Shadow>(true);
    }

    void Update()
    {
        if (!agent || !anim) return;

        //只要有速度就走路动画，停下就 idle
        bool moving = agent.velocity.sqrMagnitude > 0.02f;

        //攻击动画优先：攻击播放时不强行覆盖
        if (anim.IsAttacking) return;

        if (moving) anim.PlayMove();
        else anim.PlayMove(); //静止也用 move 的帧循环，避免“断片感”
    }

    //供攻击系统调用：
    public void PlayAttack()
    {
        if (!anim) return;
        anim.PlayAttack();//播放攻击动画
    }
    /// <summary>
    /// Falls back to 0.20 seconds when no animator was found.
    /// </summary>
    public float AttackDuration => anim != null ? anim.GetAttackDuration() : 0.20f;//攻击时长
}
