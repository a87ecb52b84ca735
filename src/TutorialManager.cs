/*
 * A single shared instance holds an ordered list of tutorial zones. Start unlocks only the first
 * zone. Each completion of the current zone locks it, advances past empty slots and unlocks the
 * next.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance { get; private set; }

    [SerializeField] private TutorialZone[] zones;

    public int CurrentIndex { get; private set; }

    private void Awake()
    {
        // A second manager destroys its own object, so Instance keeps pointing at the first.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        //锁定所有，只解锁第一个
        for (int i = 0; i < zones.Length; i++)
        {
            if (zones[i] == null) continue;
            zones[i].SetLocked(i != 0);
        }
    }

    public bool IsActiveZone(TutorialZone zone)
    {
        if (zones == null || zones.Length == 0) return false;
        // After the last step CurrentIndex equals zones.Length, so no zone counts as active.
        if (CurrentIndex < 0 || CurrentIndex >= zones.Length) return false;
        return zones[CurrentIndex] == zone;
    }

    public void CompleteZone(TutorialZone zone)
    {
        // Completion reports from any zone other than the current one are ignored.
        if (!IsActiveZone(zone)) return;

        zone.SetLocked(true);
        CurrentIndex++;
        // Empty slots are skipped here as in Start, so the next real zone unlocks.
        while (CurrentIndex < zones.Length && zones[CurrentIndex] == null) CurrentIndex++;

        if (CurrentIndex < zones.Length)
        {
            zones[CurrentIndex].SetLocked(false);
        }
        else
        {
            Debug.Log("[Tutorial] All steps completed!");
        }
    }
}
