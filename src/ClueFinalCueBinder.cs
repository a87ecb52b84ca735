/*
 * Plays a white flash when the clue manager reports the final clue. If none is assigned, it finds
 * a WhiteFlash in the scene, including inactive ones, and also logs the exit direction.
 */
using UnityEngine;

public class ClueFinalCueBinder : MonoBehaviour
{
    [SerializeField] WhiteFlash whiteFlash;

    void Start()
    {
        if (!whiteFlash)
            whiteFlash = FindObjectOfType<WhiteFlash>(true);

        if (ClueManager.Instance != null)
            ClueManager.Instance.OnFinalClueFound += HandleFinalClue;
    }

    void OnDestroy()
    {
        if (ClueManager.Instance != null)
            ClueManager.Instance.OnFinalClueFound -= HandleFinalClue;
    }

    void HandleFinalClue(ExitDir dir)
    {
        if (whiteFlash)
            whiteFlash.Play();

        Debug.Log($"[Cue] Final clue direction = {dir}");
    }
}
