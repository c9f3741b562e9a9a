/*
 * Lets a Rigidbody object fly freely when a key is toggled. No-clip mode turns the body kinematic
 * and disables gravity, then moves the transform directly, relative to the camera's flattened
 * facing.
 */
using UnityEngine;

public class NoClipMode : MonoBehaviour
{
    public Transform cameraTransform;
    public KeyCode toggleKey = KeyCode.N;
    public float speed = 10f;
    private Rigidbody rb;
    private bool isNoClip = false;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        if (cameraTransform == null)
        {
            cameraTransform = Camera.main.transform;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(toggleKey))
        {
            ToggleNoClip();
        }

        if (isNoClip)
        {
            NoClipMovement();
        }
    }

    void ToggleNoClip()
    {
        isNoClip = !isNoClip;
        rb.isKinematic = isNoClip;
        rb.useGravity = !isNoClip;
    }

    void NoClipMovement()
    {
        Vector3 forward = cameraTransform.forward;
        Vector3 right = cameraTransform.right;

        // Flattening the vectors keeps WASD movement level even when the camera pitches; vertical
        // motion comes only from Space and Ctrl.
        forward.y = 0;
        right.y = 0;
        forward.Normalize();
        right.Normalize();

        float horizontalInput = Input.GetAxis("Horizontal");
        float verticalInput = Input.GetAxis("Vertical");

        float verticalMove = 0f;

        if (Input.GetKey(KeyCode.Space))
        {
            verticalMove = 1f;
        }
        // Ctrl is checked after Space, so when both are held the object goes down.
        if (Input.GetKey(KeyCode.LeftControl))
        {
            verticalMove = -1f;
        }

        // Normalizing makes diagonal and vertical combinations all move at exactly speed units per
        // second, for example 10, regardless of how many inputs are held.
        Vector3 move = (forward * verticalInput + right * horizontalInput + Vector3.up * verticalMove).normalized;

        transform.position += move * speed * Time.deltaTime;
    }
}
