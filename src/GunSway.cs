/*
 * Moves a weapon's local position every frame so that it lags against mouse movement and bobs
 * while movement input is held. Each frame it eases toward the rest position captured in Start
 * plus that frame's offset.
 */
using UnityEngine;

public class GunSway : MonoBehaviour
{
    public float swayAmount = 0.02f;
    public float maxSwayAmount = 0.06f;
    public float swaySmoothness = 4f;
    public float bobSpeed = 4f;
    public float bobAmount = 0.02f;
    public Transform weaponTransform;

    private Vector3 initialPosition;
    private Vector3 swayVelocity = Vector3.zero;
    private float timeCounter;

    void Start()
    {
        if (weaponTransform == null)
        {
            weaponTransform = transform;
        }

        initialPosition = weaponTransform.localPosition;
    }

    void Update()
    {
        float moveX = Input.GetAxis("Mouse X") * swayAmount;
        float moveY = Input.GetAxis("Mouse Y") * swayAmount;

        float horizontalInput = Input.GetAxis("Horizontal");
        float verticalInput = Input.GetAxis("Vertical");

        // The offset is negated so the weapon drifts opposite to the mouse: with swayAmount 0.02,
        // a mouse delta of 2 gives −0.04.
        Vector3 targetPosition = new Vector3(-moveX, -moveY, 0);

        targetPosition = Vector3.ClampMagnitude(targetPosition, maxSwayAmount);

        // The bob is added after the clamp, so maxSwayAmount does not limit it. timeCounter only
        // advances while moving, so the bob resumes from the phase where it stopped.
        if (horizontalInput != 0 || verticalInput != 0)
        {
            timeCounter += Time.deltaTime * bobSpeed;
            targetPosition.y += Mathf.Sin(timeCounter) * bobAmount;
        }

        // The smoothing time is scaled by the frame time: for example 4 × 0.016 gives 0.064 s.
        weaponTransform.localPosition = Vector3.SmoothDamp(weaponTransform.localPosition, initialPosition + targetPosition, ref swayVelocity, swaySmoothness * Time.deltaTime);
    }
}
