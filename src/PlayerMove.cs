/*
 * Moves the CharacterController from WASD along the camera's ground-plane axes. It publishes
 * whether the player is moving, the last move direction and a left/right facing, which attack and
 * animation code read each frame. The facing keeps its last value while the player stands still or
 * moves straight toward or away from the camera.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(CharacterController))]
public class PlayerMove : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private Transform cameraTransform;

    [Header("Optional (if you still want scale flip)")]
    [SerializeField] private Transform visualTransform;
    [SerializeField] private bool useScaleFlip = false;

    [Header("Settings")]
    [SerializeField] private float moveSpeed = 5f;

    public bool IsMoving { get; private set; }
    /// <summary>
    /// Starts as world forward so an attack made before any movement still has a direction.
    /// </summary>
    public Vector3 LastMoveDir { get; private set; } = Vector3.forward;

    public float FaceX => lastFaceX; // -1 left, 1 right

    private CharacterController cc;

    private float lastFaceX = 1f;

    private void Awake()
    {
        cc = GetComponent<CharacterController>();

        if (!cameraTransform && Camera.main)
            cameraTransform = Camera.main.transform;
    }

    private void Update()
    {
        Vector2 input = ReadWASD();
        Vector3 localInput = new Vector3(input.x, 0f, input.y);

        // Diagonal input has length √2 ≈ 1.41; normalizing keeps diagonal speed equal to straight
        // speed.
        if (localInput.sqrMagnitude > 1f)
            localInput.Normalize();

        Vector3 move = localInput;

        if (cameraTransform)
        {
            Vector3 camForward = cameraTransform.forward;
            Vector3 camRight = cameraTransform.right;

            camForward.y = 0f;
            camRight.y = 0f;

            // Flattened and normalized so a tilted camera neither slows movement nor pushes the
            // player up or down.
            camForward.Normalize();
            camRight.Normalize();

            move = (camForward * localInput.z + camRight * localInput.x);
        }

        cc.Move(move * (moveSpeed * Time.deltaTime));

        bool moving = move.sqrMagnitude > 0.0001f;
        IsMoving = moving;

        if (moving)
        {
            Vector3 d = move;
            d.y = 0f;
            if (d.sqrMagnitude > 0.0001f)
                LastMoveDir = d.normalized;
        }

        // ---- 좌우 판정 (카메라 기준) ----
        float faceX = lastFaceX;
        if (cameraTransform && moving)
        {
            // The move expressed in camera space. The sign of its x gives screen left or right,
            // with a dead zone of 0.01.
            Vector3 cameraLocalMove = cameraTransform.InverseTransformDirection(move);

            if (cameraLocalMove.x > 0.01f) faceX = 1f;
            else if (cameraLocalMove.x < -0.01f) faceX = -1f;
        }

        lastFaceX = faceX;

        // ---- 선택: 기존 스프라이트 스케일 플립 ----
        if (useScaleFlip && visualTransform)
        {
            Vector3 s = visualTransform.localScale;
            // Keeps the visual's scale magnitude and sets only its sign.
            s.x = lastFaceX > 0 ? Mathf.Abs(s.x) : -Mathf.Abs(s.x);
            visualTransform.localScale = s;
        }
    }

    private Vector2 ReadWASD()
    {
        var kb = Keyboard.current;
        if (kb == null)
            return Vector2.zero;

        float x = 0f;
        float y = 0f;

        if (kb.aKey.isPressed) x -= 1f;
        if (kb.dKey.isPressed) x += 1f;
        if (kb.sKey.isPressed) y -= 1f;
        if (kb.wKey.isPressed) y += 1f;

        return new Vector2(x, y);
    }
}
