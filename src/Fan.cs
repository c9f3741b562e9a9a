/*
 * Pushes rigidbodies tagged Player or LocalPlayer along the fan's up direction while they stay
 * inside its trigger. Also spins the optional fan mesh about its local up axis at rotationSpeed
 * degrees per second.
 */
using UnityEngine;

public class Fan : MonoBehaviour
{
    public Transform fanMesh; // Dönecek olan model
    public float pushForce = 10f;
    public float rotationSpeed = 300f;

    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player") || other.CompareTag("LocalPlayer"))
        {
            Rigidbody rb = other.attachedRigidbody;
            if (rb != null)
            {
                Vector3 pushDir = transform.up;
                // Acceleration mode ignores the body's mass, so every player gets the same push.
                rb.AddForce(pushDir * pushForce, ForceMode.Acceleration);
            }
        }
    }

    private void Update()
    {
        if (fanMesh != null)
        {
            fanMesh.Rotate(Vector3.up * rotationSpeed * Time.deltaTime);
        }
    }
}
