/*
 * Holds clue texts for each exit and hands out the four clues for the true exit in order. Start
 * reads the exit that ExitManager picked in its Awake and finds the matching clue set. Each
 * successful TryGiveNextClue advances the index and raises the progress and clue events. The
 * fourth clue also raises the final-clue event with the direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ExitClueSet//1つの出口に対応する出口ごとの4スロットのヒントを持つ
{
    public ExitDir dir;
    [TextArea] public string clue1; 
    [TextArea] public string clue2;
    [TextArea] public string clue3;
    [TextArea] public string clue4;
}

public class ClueManager : MonoBehaviour
{
    public static ClueManager Instance { get; private set; }


    public System.Action<int, int> OnProgressChanged;
    public System.Action<ExitDir> OnFinalClueFound;
    public System.Action<string> OnClueGiven;

    [Header("Clue Libraries (4 lines per exit)")]
    [SerializeField] List<ExitClueSet> clueSets = new();

    public ExitDir TargetDir { get; private set; }
    public int TotalClues => 4;
    public int CurrentIndex { get; private set; }

      /// <summary>
      /// Stores the frame of the last clue, so two rings touched in the same frame can't both
      /// advance the count.
      /// </summary>
      int lastGiveFrame = -999;

    ExitClueSet targetSet;

    public int CurrentStep => Mathf.Clamp(CurrentIndex, 0, 4);
    public bool AllCluesFound => CurrentIndex >= 4;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    void Start()
    {
        Debug.Log($"[Clue] ExitManager exists={ExitManager.Instance != null} TrueExit={(ExitManager.Instance != null ? ExitManager.Instance.TrueExit.ToString() : "NULL")}");
        // Falls back to North when no exit manager exists.
        TargetDir = (ExitManager.Instance != null) ? ExitManager.Instance.TrueExit : ExitDir.North;
        Debug.Log($"[Clue] TargetDir={TargetDir}");
        targetSet = clueSets.Find(s => s.dir == TargetDir);
        if (targetSet == null)
        {
            Debug.LogError($"[ClueManager] Missing clue set for {TargetDir}");
        }

        CurrentIndex = 0;
        // Only listeners that subscribed before this Start runs see the initial 0/4.
        OnProgressChanged?.Invoke(0, TotalClues);
    }

    public bool TryGiveNextClue(out string fullText, out bool isFinal)
    {
        fullText = "";
        isFinal = false;

        // The method returns false with empty text when the set is missing, all four clues are
        // given, or a clue was already given this frame.
        if (targetSet == null) return false;
        if (AllCluesFound) return false; // (4/4)済みなら新規では出さない
        if (Time.frameCount == lastGiveFrame) return false;
        lastGiveFrame = Time.frameCount;
        // 次のスロットのヒントを取得
        int idx = CurrentIndex; // 0..3
        string baseClue = GetClueByIndex(idx);

        int step = idx + 1; // 1..4

        // For the first clue this reads "Clue 1/4:" followed by clue1.
        fullText = $"Clue {step}/{TotalClues}" + $":{baseClue}";

        // 進める（ClueRingが元オブジェクトを Destroy するので、その呼び出し元で OnProgressChanged は呼ばなくてOK）
        CurrentIndex++;

        int uiStep = Mathf.Min(CurrentIndex, TotalClues); // 1..4
        OnProgressChanged?.Invoke(uiStep, TotalClues);
        OnClueGiven?.Invoke(fullText);
        // 最終（4枚目）なら isFinal
        if (idx == 3)
        {
            isFinal = true;
            Debug.Log($"[Clue] Final clue found!");
            OnFinalClueFound?.Invoke(TargetDir);
        }

        return true;
    }

    string GetClueByIndex(int idx)
    {
        switch (idx)
        {
            case 0: return targetSet.clue1;
            case 1: return targetSet.clue2;
            case 2: return targetSet.clue3;
            case 3: return targetSet.clue4;
            default: return "";
        }
    }
}
