/*
 * Picks one of four exits at random in Awake and tells each assigned exit trigger whether it is
 * the true one. TrueExitTransform returns the chosen exit's aim point, or null when that exit
 * isn't assigned.
 */
using UnityEngine;

public class ExitManager : MonoBehaviour
{
    public static ExitManager Instance { get; private set; }

    [Header("Exit Triggers (WinTrigger objects)")]
    [SerializeField] ExitTrigger exitN;
    [SerializeField] ExitTrigger exitE;
    [SerializeField] ExitTrigger exitS;
    [SerializeField] ExitTrigger exitW;

    public ExitDir TrueExit { get; private set; }

    public Transform TrueExitTransform
    {
        get
        {
            switch (TrueExit)
            {
                case ExitDir.North: return exitN ? exitN.AimPoint : null;
                case ExitDir.East: return exitE ? exitE.AimPoint : null;
                case ExitDir.South: return exitS ? exitS.AimPoint : null;
                case ExitDir.West: return exitW ? exitW.AimPoint : null;
                default: return null;
            }
        }
    }

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;

        // Picking in Awake means TrueExit is already set when ClueManager reads it in its Start.
        PickTrueExit();
    }

    void PickTrueExit()
    {
        int pick = UnityEngine.Random.Range(0, 4);
        // Range's upper bound is exclusive, so pick is 0 to 3 and is cast straight to ExitDir.
        TrueExit = (ExitDir)pick;

        if (exitN) exitN.SetTrue(TrueExit == ExitDir.North);
        if (exitE) exitE.SetTrue(TrueExit == ExitDir.East);
        if (exitS) exitS.SetTrue(TrueExit == ExitDir.South);
        if (exitW) exitW.SetTrue(TrueExit == ExitDir.West);

        Debug.Log($"[Exit] True exit = {TrueExit}");
    }
}
