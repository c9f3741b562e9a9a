/*
 * Server-only pendulum that swings the object about its local Z axis on a sine wave, starting from
 * the rotation it had at Start.
 */
using UnityEngine;
using Mirror;

public class AxePendulum : NetworkBehaviour
{
    public float swingSpeed = 1.5f;
    public float swingAngle = 45f;

    [Tooltip("Aynı anda sallanmasınlar diye her biri için offset değeri (saniye)")]
    public float phaseOffset = 0f;

    Quaternion startRot;

    void Start()
    {
        startRot = transform.localRotation;
    }

    void Update()
    {
        if (!isServer) return; // Sadece sunucuda çalışsın

        // With swingAngle 45 the angle sweeps between -45 and 45 degrees.
        float angle = Mathf.Sin((Time.time + phaseOffset) * swingSpeed) * swingAngle;
        transform.localRotation = startRot * Quaternion.Euler(0f, 0f, angle);
    }
}
