/*
 * Rotates this object each frame depending on the grappling hook's state. While grappling, it
 * points the follow target at roop and slerps toward the target. Otherwise it points the follow
 * target at defPos and, unless isGrap is set, turns to face the camera's level heading.
 */
using UnityEngine;

public class SmoothLookAt : MonoBehaviour
{
    public float rotationSpeed = 5f;
    public float resetSpeed = 5f;
    public Transform target;
    public bool look;
    public Transform cam;
    public FollowPos rFpos;
    public Transform roop;
    public Transform defPos;
    public bool isGrap;
    public float yDonusHizi = 5f;
    public float xzDonusHizi = 1f;
    public GameManager manager;

    void Start()
    {
        if (manager == null)
            manager = GetComponent<GameManager>();
    }

    void Update()
    {
        if (target == null)
        {
            return;
        }

        if (manager.grapplingHook.isGrappling)
        {
            rFpos.pos = roop;
            Vector3 directionToTarget = target.position - transform.position;
            Vector3 up = transform.up;
            // LookRotation uses the object's current up vector, so turning toward the target keeps
            // any existing roll.
            Quaternion targetRotation = Quaternion.LookRotation(directionToTarget, up);
            // Each frame covers rotationSpeed × deltaTime of the remaining turn, for example 5 ×
            // 0.02 = 10%.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * rotationSpeed);
            return;
        }
        else
        {
            rFpos.pos = defPos;

            if (!manager.grapplingHook.isGrap)
            {
                Vector3 forward = cam.forward;
                // With forward flattened, the target's pitch and roll are zero, so the x and z
                // lerps level the object out.
                forward.y = 0;
                forward.Normalize();
                Quaternion targetRotation = Quaternion.LookRotation(forward);

                Vector3 currentEuler = transform.rotation.eulerAngles;
                Vector3 targetEuler = targetRotation.eulerAngles;

                // Yaw follows quickly at yDonusHizi and pitch and roll slowly at xzDonusHizi.
                // LerpAngle takes the short way around, so going from 350° to 10° is a 20° turn.
                float newYRotation = Mathf.LerpAngle(currentEuler.y, targetEuler.y, yDonusHizi * Time.deltaTime);
                float newXRotation = Mathf.LerpAngle(currentEuler.x, targetEuler.x, xzDonusHizi * Time.deltaTime);
                float newZRotation = Mathf.LerpAngle(currentEuler.z, targetEuler.z, xzDonusHizi * Time.deltaTime);

                Vector3 newEuler = new Vector3(newXRotation, newYRotation, newZRotation);
                transform.rotation = Quaternion.Euler(newEuler);
            }
        }
    }
}
