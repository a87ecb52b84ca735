/*
 * Regularly replaces the clue rings, at Start and then every refreshInterval seconds of play while
 * reality is hidden. Each round destroys the previous rings and places up to ringsPerRefresh new
 * ones at random child points of cluePointsRoot. A candidate point is skipped if geometry blocks
 * it or it is too close to a ring already placed in that round.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClueSpawner : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] Transform cluePointsRoot;  // 配置候補の親（CluePoints）
    [SerializeField] ClueRing cluePrefab;       // 親ClueRing Prefab

    [Header("Spawn")]
    [SerializeField] float refreshInterval = 8f;
    [SerializeField] int ringsPerRefresh = 2;

    [Header("Spawn Check")]
    [SerializeField] float minDistanceBetweenRings = 3f;
    [SerializeField] float clearRadius = 0.6f;
    [SerializeField] LayerMask blockLayers;

    float timer;

    readonly List<Transform> points = new();
    readonly List<ClueRing> alive = new();

    void Start()
    {
        points.Clear();
        if (cluePointsRoot)
        {
            for (int i = 0; i < cluePointsRoot.childCount; i++)
                points.Add(cluePointsRoot.GetChild(i));
        }

        timer = 0f;
        SpawnRings();
    }

    void Update()
    {
        if (GameFlowManager.Instance == null || GameFlowManager.Instance.CurrentState != GameFlowManager.State.Playing) return;
        // The timer pauses rather than resets while reality is visible or the game isn't in the
        // Playing state.
        if (MaskOverlaySystem.Instance != null && MaskOverlaySystem.Instance.IsRealityVisible) return;

        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            timer = refreshInterval;
            SpawnRings();
        }
    }

    void SpawnRings()
    {
        // 既存を消す（毎回入れ替える）
        for (int i = 0; i < alive.Count; i++)
            if (alive[i]) Destroy(alive[i].gameObject);
        alive.Clear();

        if (points.Count == 0 || cluePrefab == null) return;

        int tries = 0;
        // The 60-try cap ends the loop when too few points pass the checks; fewer rings than asked
        // for are then placed.
        while (alive.Count < ringsPerRefresh && tries < 60)
        {
            tries++;

            // Points are drawn with replacement, so the same point can come up again; the distance
            // check rejects it whenever minDistanceBetweenRings is above zero.
            Vector3 pos = points[Random.Range(0, points.Count)].position;

            // 障害物に近いならやめる
            if (Physics.CheckSphere(pos, clearRadius, blockLayers, QueryTriggerInteraction.Ignore))
                continue;

            // リング同士が近すぎるならやめる
            bool tooClose = false;
            for (int i = 0; i < alive.Count; i++)
            {
                if (Vector3.Distance(alive[i].transform.position, pos) < minDistanceBetweenRings)
                {
                    tooClose = true;
                    break;
                }
            }
            if (tooClose) continue;

            // OK → 召喚
            var ring = Instantiate(cluePrefab, pos, Quaternion.identity);
            ring.SetupClue();
            alive.Add(ring);
        }
    }
}
