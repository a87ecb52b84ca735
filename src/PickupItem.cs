/*
 * Gives the player hypno charges or a weapon on contact and then destroys itself, but only while
 * MaskOverlaySystem is showing reality; in the mask view the item cannot be collected.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour
{
    public PickupType type;
    public int amount = 1;

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;

        if (MaskOverlaySystem.Instance == null || !MaskOverlaySystem.Instance.IsRealityVisible)
            return;

        var inv = other.GetComponent<PlayerInventory>();
        if (!inv) return;

        if (type == PickupType.Hypno) inv.AddHypno(amount);
        if (type == PickupType.Weapon) inv.GiveWeapon();

        Destroy(gameObject);
    }
}
