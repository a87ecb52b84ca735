/*
 * Drives a NavMeshAgent from the shadow director's mode. Wander and Agitated pick random nearby
 * NavMesh points every wanderInterval, while Chase and Berserk repath toward the player every
 * chaseRepathInterval. The mode is read once in Start, then updated through the director's change
 * event, which also sets the agent speed. Nothing moves when no player was found.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class ShadowAI : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private Transform player;
    [SerializeField] private ShadowDirector director;

    [Header("Wander")]
    [SerializeField] private float wanderRadius = 6f;
    [SerializeField] private float wanderInterval = 1.2f;

    [Header("Speeds")]
    [SerializeField] private float speedWander = 1.6f;
    [SerializeField] private float speedAgitated = 2.6f;
    [SerializeField] private float speedChase = 3.6f;
    [SerializeField] private float speedBerserk = 4.6f;

    [Header("Chase")]
    [SerializeField] private float chaseRepathInterval = 0.12f;
    [SerializeField] private float chaseSampleRadius = 2f;

    private NavMeshAgent agent;
    private float wanderTimer;
    private float chaseTimer;

    private ShadowMode currentMode;

    private void Awake()
    {
        agent = GetComponent<NavMeshAgent>();

        if (!player)
        {
            var p = GameObject.FindGameObjectWithTag("Player");
            if (p) player = p.transform;
        }

        if (!director)
            director = FindObjectOfType<ShadowDirector>();
    }

    private void OnEnable()
    {
        // The director is looked up in Awake, which runs before OnEnable, so this subscription can
        // use it.
        if (director) director.OnModeChanged += OnModeChanged;
    }

    private void OnDisable()
    {
        if (director) director.OnModeChanged -= OnModeChanged;
    }

    private void Start()
    {
        currentMode = director ? director.Mode : ShadowMode.Wander;
        ApplyMode(currentMode);

        // Zeroed so the first Update picks a destination at once.
        wanderTimer = 0f;
        chaseTimer = 0f;
    }

    private void Update()
    {
        if (!player) return;

        switch (currentMode)
        {
            case ShadowMode.Wander:
                Wander(speedWander);
                break;

            case ShadowMode.Agitated:
                Wander(speedAgitated);
                break;

            case ShadowMode.Chase:
                ChasePlayer(speedChase);
                break;

            case ShadowMode.Berserk:
                ChasePlayer(speedBerserk);
                break;
        }
    }

    private void OnModeChanged(ShadowMode mode)
    {
        currentMode = mode;
        ApplyMode(mode);
    }

    private void ApplyMode(ShadowMode mode)
    {
        switch (mode)
        {
            case ShadowMode.Wander: agent.speed = speedWander; break;
            case ShadowMode.Agitated: agent.speed = speedAgitated; break;
            case ShadowMode.Chase: agent.speed = speedChase; break;
            case ShadowMode.Berserk: agent.speed = speedBerserk; break;
        }
    }

    private void Wander(float speed)
    {
        wanderTimer -= Time.deltaTime;
        // Throttles path requests. With wanderInterval 1.2, a new point is chosen about every 1.2
        // s, even if the agent has not arrived.
        if (wanderTimer > 0f) return;

        Vector3 dest = RandomNavPoint(transform.position, wanderRadius);
        agent.SetDestination(dest);
        wanderTimer = wanderInterval;
    }

    private void ChasePlayer(float speed)
    {
        chaseTimer -= Time.deltaTime;
        if (chaseTimer > 0f) return;

        Vector3 target = player.position;

        // Snaps the target to the nearest NavMesh point within chaseSampleRadius; if there is
        // none, the raw player position is passed to the agent.
        if (NavMesh.SamplePosition(target, out var hit, chaseSampleRadius, NavMesh.AllAreas))
            agent.SetDestination(hit.position);
        else
            agent.SetDestination(target);

        // At 0.12 s this is roughly eight repaths per second.
        chaseTimer = chaseRepathInterval;
    }

    private Vector3 RandomNavPoint(Vector3 origin, float dist)
    {
        // Up to eight random tries. Each sphere offset is flattened to the origin's height and
        // snapped to the NavMesh within 2 units.
        for (int i = 0; i < 8; i++)
        {
            Vector3 rnd = origin + Random.insideUnitSphere * dist;
            rnd.y = origin.y;

            if (NavMesh.SamplePosition(rnd, out var hit, 2f, NavMesh.AllAreas))
                return hit.position;
        }
        // If every try fails, the agent is sent to where it already stands.
        return origin;
    }
}
