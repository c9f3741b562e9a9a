/*
 * Reads WASD and left-stick input in Update and pushes a Rigidbody with camera-relative force in
 * FixedUpdate. The force scale eases between grounded and airborne values whenever the ground
 * state changes. That state comes from the grappling hook and first-person controller on the same
 * GameManager.
 */
using UnityEngine;

public class TransformWASD : MonoBehaviour
{
    public float speed = 10.0f;
    public float forceMultiplier = 50.0f;
    public Transform cameraTransform;

    private Rigidbody rb;
    private Vector3 moveDirection = Vector3.zero;
    private GameManager manager;

    public float airborneSpeed = 25.0f;
    public float airborneForceMultiplier = 20.0f;
    public float groundedSpeed = 5.0f;
    public float groundedForceMultiplier = 5.0f;

    public float transitionTime = 2.0f;
    private float transitionProgress = 0f;

    public float transitionSpeedIncrease = 0.5f;
    public float transitionSpeedDecrease = 1.0f;

    private bool wasGrounded = false;
    public bool isGrounded;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        manager = GetComponent<GameManager>();
        // The starting ground state is seeded from the controller, so the first frame does not
        // count as a transition.
        wasGrounded = manager.fpc.isGrounded;
    }

    void Update()
    {
        moveDirection = Vector3.zero;

        if (Input.GetKey(KeyCode.W))
        {
            moveDirection += Vector3.forward;
        }
        if (Input.GetKey(KeyCode.S))
        {
            moveDirection += Vector3.back;
        }
        if (Input.GetKey(KeyCode.A))
        {
            moveDirection += Vector3.left;
        }
        if (Input.GetKey(KeyCode.D))
        {
            moveDirection += Vector3.right;
        }

        float horizontalInput = Input.GetAxis("LeftStickX");
        float verticalInput = Input.GetAxis("LeftStickY");
        moveDirection += new Vector3(horizontalInput, 0f, verticalInput);

        // After normalizing, only the direction is kept, so a partly tilted stick pushes as hard
        // as a fully tilted one.
        moveDirection = moveDirection.normalized;

       

        var grap = manager.grapplingHook.isGrap;
        var grappling = manager.grapplingHook.isGrappling;
        var fpcGrounded = manager.fpc.isGrounded;
        // Checked case by case, the object counts as airborne only when it is neither grappling
        // nor grounded; every hook state counts as grounded.
        if (grap == false && grappling == false && fpcGrounded == false)
        {
            isGrounded = false;
        }
        else if (grap == false && grappling == false && fpcGrounded == true)
        {
            isGrounded = true;
        }
        else if (grap == false && grappling == true)
        {
            isGrounded = true;
        }
        else if (grap == true && grappling == false)
        {
            isGrounded = true;
        }
        else if(grap == true)
        {
            if (grappling == true)
            {
                isGrounded = true;
            }
        }

        if (isGrounded != wasGrounded)
        {
            wasGrounded = isGrounded;
            // A change of state restarts the blend from zero. Because wasGrounded now equals
            // isGrounded, the targets below follow the new state.
            transitionProgress = 0f;
        }

        float targetSpeed = wasGrounded ? groundedSpeed : airborneSpeed;
        float targetForceMultiplier = wasGrounded ? groundedForceMultiplier : airborneForceMultiplier;
        // Grounded blends over transitionTime × 1.0 = 2 s and airborne over 2 × 0.5 = 1 s with the
        // defaults.
        float speedTransition = isGrounded ? transitionSpeedDecrease : transitionSpeedIncrease;

        transitionProgress += Time.deltaTime / (transitionTime * speedTransition);
        transitionProgress = Mathf.Clamp01(transitionProgress);

        // Speed lerps from its current value, not a fixed start. The blend therefore compounds and
        // reaches the target exactly once the progress hits 1.
        speed = Mathf.Lerp(speed, targetSpeed, transitionProgress);
        forceMultiplier = Mathf.Lerp(forceMultiplier, targetForceMultiplier, transitionProgress);
    }

    void FixedUpdate()
    {
        if (moveDirection != Vector3.zero)
        {
            ApplyForce(moveDirection);
        }
    }

    void ApplyForce(Vector3 direction)
    {
        Vector3 forward = cameraTransform.forward;
        forward.y = 0;
        forward.Normalize();

        Vector3 right= cameraTransform.right;
        right.y = 0;
        right.Normalize();

        // Input z maps to the camera's level forward and input x to its level right. With a 0.02 s
        // step the force is 5 × 5 × 0.02 = 0.5 grounded and 25 × 20 × 0.02 = 10 airborne.
        Vector3 move = (forward * direction.z + right * direction.x).normalized * speed * forceMultiplier * Time.fixedDeltaTime;

        rb.AddForce(move, ForceMode.Force);
    }
}
