/*
 * Keeps a rage value clamped between 0 and rageMax and derives a mode from three thresholds.
 * AddRage and ReduceRage change rage, notify rage listeners, then recompute the mode, which raises
 * its event only when the mode changes.
 */
using System;
using UnityEngine;

public class ShadowDirector : MonoBehaviour
{
    [SerializeField] private int rageMax = 100;
    [SerializeField] private int rage = 0;

    [Header("Thresholds")]
    [SerializeField] private int tAgitated = 20;
    [SerializeField] private int tChase = 50; 
    [SerializeField] private int tBerserk = 80;

    public int Rage => rage;
    public int RageMax => rageMax;

    public ShadowMode Mode { get; private set; } = ShadowMode.Wander;

    public int TAgitated => tAgitated;
    public int TChase => tChase;
    public int TBerserk => tBerserk;

    //给 UI 用（可选）
    public Action<int, int> OnRageChanged; // (rage, max)
    public Action<ShadowMode> OnModeChanged;

    void Start()
    {
        RecalcMode(force: true);
        OnRageChanged?.Invoke(rage, rageMax);
    }

    public void AddRage(int amount)
    {
        // Zero or negative amounts are ignored; the direction comes only from which method is
        // called.
        if (amount <= 0) return;
        rage = Mathf.Clamp(rage + amount, 0, rageMax);
        // Fires even when clamping leaves rage unchanged, for example when adding 5 at 100 of 100.
        OnRageChanged?.Invoke(rage, rageMax);
        RecalcMode();
    }

    public void ReduceRage(int amount)
    {
        if (amount <= 0) return;
        rage = Mathf.Clamp(rage - amount, 0, rageMax);
        OnRageChanged?.Invoke(rage, rageMax);
        RecalcMode();
    }

    private void RecalcMode(bool force = false)
    {
        var newMode = ShadowMode.Wander;

        // Thresholds are checked from the highest down: with the defaults, rage 55 fails 80,
        // passes 50 and becomes Chase.
        if (rage >= tBerserk) newMode = ShadowMode.Berserk;
        else if (rage >= tChase) newMode = ShadowMode.Chase;
        else if (rage >= tAgitated) newMode = ShadowMode.Agitated;
        else newMode = ShadowMode.Wander;

        // Start forces the event so listeners learn the initial mode even when it is the default
        // Wander.
        if (!force && newMode == Mode) return;

        Mode = newMode;
        Debug.Log($"Mode={Mode} Rage={rage}");
        OnModeChanged?.Invoke(Mode);
    }
}
