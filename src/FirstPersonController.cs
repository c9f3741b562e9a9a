/*
 * Sets isGrounded every physics step with a short downward raycast, and holds grapple and slide
 * flags; the slide flag is a SyncVar with a plain property over it.
 */
using Mirror;
using UnityEngine;

public class FirstPersonController : NetworkBehaviour
{
    [Tooltip("Yere bakan ışının ayaklardan aşağı uzunluğu.")]
    public float groundCheckDistance = 0.2f;
    public bool isGrounded;
    public bool isGrapling;

    [SyncVar]
    public bool isSlide;

    public bool NetworkisSlide
    {
        get { return isSlide; }
        set { isSlide = value; }
    }

    void FixedUpdate()
    {
        // The ray starts 0.1 up, so the extra 0.1 of length makes it reach groundCheckDistance
        // below the pivot.
        isGrounded = Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out _, groundCheckDistance + 0.1f);
    }
}
