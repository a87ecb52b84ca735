/*
 * Works as a pickup when the Player enters its trigger while reality is hidden. It asks the clue
 * manager for the next clue and plays the pickup sound on success. It shows the clue or a fallback
 * message in a popup, then destroys itself.
 */
using UnityEngine;

public class ClueRing : MonoBehaviour
{
    [SerializeField] CluePopupUI popupPrefab;

    public void SetupClue() { }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;
        // Rings can't be collected while reality is visible.
        if (MaskOverlaySystem.Instance != null && MaskOverlaySystem.Instance.IsRealityVisible) return;
        if (ClueManager.Instance == null) return;

        // 次のヒントを取りに行く（4/4連続もここで制御）
        string msg;
        bool isFinal;
        bool ok = ClueManager.Instance.TryGiveNextClue(out msg, out isFinal);

        if (ok && AudioManager.Instance) AudioManager.Instance.SfxClueGet();
        if (!ok)
        {
            // ここに来るのは基本「完了済みで新規では出せない」状態のはず
            msg = ClueManager.Instance.AllCluesFound ? "Clue (4/4). Get Free" : "……No more clues.";
        }

        // ポップアップ表示
        if (popupPrefab)
        {
            var popup = Instantiate(popupPrefab);
            popup.Show(msg);
        }

        // 取得したのでリングは消す
        Destroy(gameObject);
    }
}
