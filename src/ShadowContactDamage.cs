/*
 * While a Player-tagged collider stays in this trigger, this damages its PlayerHealth, plays the
 * attack sound and attack animation, then waits out a cooldown that Update counts down.
 */
using UnityEngine;

public class ShadowContactDamage : MonoBehaviour
{
    [Header("Damage")]
    [SerializeField] private int damage = 1;
    [SerializeField] private float damageInterval = 0.8f;

    private float timer;

    void Update()
    //接触伤害的计时器（在Unity中，Update()是一个每帧自动运行的方法（函数））
    {
        if (timer > 0) timer -= Time.deltaTime;
    }

    //接触伤害的计时器结束

    void OnTriggerStay(Collider other)//只有我（这个脚本/物体）的 Collider 勾了 Is Trigger，才会触发 Trigger 回调
    {
        if (timer > 0) return;

        if (!other.CompareTag("Player")) return;

        var ph = other.GetComponent<PlayerHealth>();
        // Falls back to a parent so that a hit on a child collider of the player still finds its
        // health.
        if (!ph) ph = other.GetComponentInParent<PlayerHealth>();
        if (!ph) return;

        ph.TakeDamage(damage);//玩家扣血
        if (AudioManager.Instance) AudioManager.Instance.SfxMonsterAttack();
        //怪物主动的攻击音效播放

        //怪物攻击播放动画
        var driver = GetComponent<ShadowAnimDriver_Frames>();
        if (driver) driver.PlayAttack();

        // With the default 0.8, a player standing inside takes at most one hit every 0.8 seconds.
        timer = damageInterval;//计时器复位
    }
}
