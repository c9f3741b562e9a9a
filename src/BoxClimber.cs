/*
 * Lets the player grab a nearby object tagged "ClimbableBox" with attachKey and then slide along a
 * segment through its centre on its forward axis using vertical input, until Space or F releases
 * them. The segment ends and the fraction currentDistanceOnBox are set once at attach time and
 * then drive movement, smoothing and rotation. While attached, the Rigidbody is kinematic and
 * manager.smoothLook and manager.vaulting are disabled. DetachFromBox restores all three and
 * clears the climb animator bools.
 */
using UnityEngine;

public class BoxClimber : MonoBehaviour
{
    public Transform cameraTransform;
    public Rigidbody playerRb;

    private Transform attachedBox;
    private bool isAttached = false;
    private bool aligningToBox = false;
    private Vector3 boxStartPoint;
    private Vector3 boxEndPoint;
    private float currentDistanceOnBox;
    public float attachDistance = 2f;
    public float climbSpeed = 3f;
    public float alignSpeed = 5f;
    public KeyCode attachKey = KeyCode.E;
    /// <summary>
    /// This is a fraction of the segment, not a world distance: 0.1 keeps the player between 10%
    /// and 90% of its length.
    /// </summary>
    public float edgeOffset = 0.1f;
    public Vector3 climbOffset = new Vector3(0, 1, 0);
    public Vector3 rotationOffset = Vector3.zero;
    public float detachJumpForce = 5f;
    public GameManager manager;
    void Start()
    {
        manager.GetComponent<GameManager>();
    }
    void Update()
    {
        if (!isAttached)
        {
            if (Input.GetKeyDown(attachKey))
            {
                TryAttachToBox();
            }
        }
        else
        {
            MoveOnBox();
            AlignToBoxContinuously();

            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.F))
            {
                DetachFromBox();
            }
        }
        if (aligningToBox)
        {
            SmoothAlignToBox();
        }
    }
    void TryAttachToBox()
    {

        // No layer mask is used. The first tagged collider in the returned array wins, and the
        // break below stops the search.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, attachDistance);
        foreach (Collider hitCollider in hitColliders)
        {
            if (hitCollider.CompareTag("ClimbableBox"))
            {
                attachedBox = hitCollider.transform;
                // A box at the origin facing +z with localScale.z 4 gives start (0,0,-2) and end
                // (0,0,2).
                boxStartPoint = attachedBox.position - attachedBox.forward * (attachedBox.localScale.z * 0.5f);
                boxEndPoint = attachedBox.position + attachedBox.forward * (attachedBox.localScale.z * 0.5f);

                manager.smoothLook.enabled = false;
                manager.vaulting.enabled = false;

                Vector3 closestPoint = ProjectPointOnLine(boxStartPoint, boxEndPoint, transform.position);
                float totalDistance = Vector3.Distance(boxStartPoint, boxEndPoint);
                float closestDistance = Vector3.Distance(boxStartPoint, closestPoint);
                float normalizedDistance = Mathf.Clamp01(closestDistance / totalDistance);
                // With that box and edgeOffset 0.1, a player at z=1 projects to 3 of 4 units, so
                // normalized is 0.75, remapped to 0.1 + 0.8 × 0.75 = 0.7. SmoothAlignToBox then
                // eases the player to that point.
                currentDistanceOnBox = Mathf.Lerp(edgeOffset, 1f - edgeOffset, normalizedDistance);

                // The Rigidbody is made kinematic so physics does not fight the direct transform
                // writes made every frame while attached.
                playerRb.isKinematic = true;
                isAttached = true;
                aligningToBox = true;
                ApplyRotationToBox();
                break;
            }
        }
    }
    void MoveOnBox()
    {
        float input = Input.GetAxis("Vertical");

        if (input == 0)
        {
            OnClimbIdle();
            return;
        }

        Vector3 boxForward = (boxEndPoint - boxStartPoint).normalized;
        // Forward input moves toward whichever end the camera faces. Mathf.Sign returns 1 for
        // zero, so with the camera perpendicular to the box, positive input moves toward
        // boxEndPoint.
        float directionMultiplier = Mathf.Sign(Vector3.Dot(cameraTransform.forward, boxForward)) * input;

        // Dividing by the segment length turns world speed into a fraction: climbSpeed 3, length
        // 4, input 1 and 0.02 s adds 0.015, which is 3 units per second.
        currentDistanceOnBox += directionMultiplier * climbSpeed * Time.deltaTime / Vector3.Distance(boxStartPoint, boxEndPoint);
        currentDistanceOnBox = Mathf.Clamp(currentDistanceOnBox, edgeOffset, 1f - edgeOffset);

        Vector3 newPos = Vector3.Lerp(boxStartPoint, boxEndPoint, currentDistanceOnBox) + climbOffset;
        transform.position = newPos;

        if (directionMultiplier > 0)
        {
            OnClimbForward();
        }
        else if (directionMultiplier < 0)
        {
            OnClimbBackward();
        }


    }
    void SmoothAlignToBox()
    {
        Vector3 targetPosition = Vector3.Lerp(boxStartPoint, boxEndPoint, currentDistanceOnBox) + climbOffset;
        // Each frame this moves a fixed share of the remaining gap, about 8% at alignSpeed 5 and
        // 60 fps. Because it never lands exactly, the 0.05 threshold below ends the phase.
        transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * alignSpeed);
        ApplyRotationToBox();
        if (Vector3.Distance(transform.position, targetPosition) < 0.05f)
        {
            aligningToBox = false;
        }
    }
    /// <summary>
    /// Rotation comes from the points stored at attach time, so a box that moves or turns
    /// afterwards is not followed.
    /// </summary>
    void AlignToBoxContinuously()
    {
        if (attachedBox != null)
        {
            ApplyRotationToBox();
        }
    }

    void ApplyRotationToBox()
    {
        Vector3 boxForward = (boxEndPoint - boxStartPoint).normalized;
        Quaternion boxRotation = Quaternion.LookRotation(boxForward);
        transform.rotation = boxRotation * Quaternion.Euler(rotationOffset);
    }

    public void DetachFromBox()
    {
        manager.smoothLook.enabled = true;
        manager.vaulting.enabled = true;
        attachedBox = null;
        aligningToBox = false;
        playerRb.isKinematic = false;
        // isAttached is read here before it is cleared below, so calling this while not attached
        // gives no upward push.
        if (!manager.fpc.isGrounded && isAttached == true)
        {
            playerRb.AddForce(Vector3.up * detachJumpForce, ForceMode.VelocityChange);
        }
        isAttached = false;
        manager.animationManager.anim.SetBool("climbStop", false);
        manager.animationManager.anim.SetBool("climbBack", false);
        manager.animationManager.anim.SetBool("climbForward", false);
    }

    /// <summary>
    /// The projection is clamped to the segment: from (0,0,-2) to (0,0,2), a point at (1,0,5)
    /// returns (0,0,2).
    /// </summary>
    Vector3 ProjectPointOnLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 lineDirection = (lineEnd - lineStart).normalized;
        float lineLength = Vector3.Distance(lineStart, lineEnd);
        float projectedDistance = Vector3.Dot(point - lineStart, lineDirection);
        projectedDistance = Mathf.Clamp(projectedDistance, 0f, lineLength);
        return lineStart + lineDirection * projectedDistance;
    }

    void OnClimbForward()
    {
        manager.animationManager.anim.SetBool("climbStop", false);
        manager.animationManager.anim.SetBool("climbBack", false);
        manager.animationManager.anim.SetBool("climbForward", true);
    }
    void OnClimbBackward()
    {
        manager.animationManager.anim.SetBool("climbStop", false);
        manager.animationManager.anim.SetBool("climbBack", true);
        manager.animationManager.anim.SetBool("climbForward", false);
    }
    void OnClimbIdle()
    {
        manager.animationManager.anim.SetBool("climbStop", true);
        manager.animationManager.anim.SetBool("climbBack", false);
        manager.animationManager.anim.SetBool("climbForward", false);
    }
}
