/*
 * Draws a short-lived fan-shaped outline with a LineRenderer. Setup writes the points of a flat
 * wedge from the origin out to the radius. Update destroys the object once the lifetime countdown
 * set in Awake runs out.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class AttackArcVFX : MonoBehaviour
{
    [SerializeField] float lifetime = 0.12f;
    [SerializeField] int segments = 24;

    LineRenderer lr;
    float timer;

    void Awake()
    {
        lr = GetComponent<LineRenderer>();
        timer = lifetime;
    }

    public void Setup(Vector3 origin, Vector3 forward, float radius, float angleDeg)
    {
        transform.position = origin;

        forward.y = 0f;
        if (forward.sqrMagnitude < 0.0001f) forward = Vector3.forward;
        forward.Normalize();

        float half = angleDeg * 0.5f;

        Vector3 leftDir = Quaternion.Euler(0f, -half, 0f) * forward;
        Vector3 rightDir = Quaternion.Euler(0f, half, 0f) * forward;

        int arcCount = segments + 1;
        // The point order is origin, left edge, segments+1 arc points, right edge, then back to
        // origin; with 24 segments that is 2+25+1+1 = 29 points.
        int count = 2 + arcCount + 1 + 1;
        lr.positionCount = count;

        int p = 0;

        lr.SetPosition(p++, origin);

        lr.SetPosition(p++, origin + leftDir * radius);

        for (int i = 0; i < arcCount; i++)
        {
            // t runs from 0 to 1 inclusive, so the first and last arc points land exactly on the
            // left and right edges.
            float t = (float)i / segments;
            float a = Mathf.Lerp(-half, half, t);

            Vector3 d = Quaternion.Euler(0f, a, 0f) * forward;
            lr.SetPosition(p++, origin + d * radius);
        }

        lr.SetPosition(p++, origin + rightDir * radius);

        lr.SetPosition(p++, origin);
    }

    void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0f)
            Destroy(gameObject);
    }
}
