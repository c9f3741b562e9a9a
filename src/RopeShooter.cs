/*
 * Pressing E raycasts from the camera and, on a hit, spawns a rope object stretched between the
 * player and the hit point. Any previous rope is replaced. While a rope exists, each frame re-aims
 * it at wherever the camera ray currently hits.
 */
using UnityEngine;

public class RopeShooter : MonoBehaviour
{
    public Camera playerCamera;
    public Transform player;
    public GameObject ropePrefab;
    public float maxDistance = 30f;

    private GameObject currentRope;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            ShootRope();
        }

        if (currentRope != null)
        {
            UpdateRope();
        }
    }

    void ShootRope()
    {
        RaycastHit hit;
        if (Physics.Raycast(new Ray(playerCamera.transform.position, playerCamera.transform.forward), out hit, maxDistance))
        {
            if (currentRope != null)
            {
                Destroy(currentRope);
            }

            currentRope = Instantiate(ropePrefab);
            // The rope is centred halfway between player and hit point, with its up axis along the
            // span. Its y scale is half the distance: a hit 10 units away gives a scale of 5.
            currentRope.transform.position = (player.position + hit.point) / 2;
            Vector3 dirToRope = hit.point - player.position;
            currentRope.transform.up = dirToRope.normalized;
            currentRope.transform.localScale = new Vector3(0.05f, dirToRope.magnitude / 2, 0.05f);
        }
    }

    void UpdateRope()
    {
        RaycastHit hit;
        // If the ray misses, the rope keeps its last pose. It follows the current aim point, not
        // the point where it was first shot.
        if (Physics.Raycast(new Ray(playerCamera.transform.position, playerCamera.transform.forward), out hit, maxDistance))
        {
            Vector3 dirToRope = hit.point - player.position;
            currentRope.transform.position = (player.position + hit.point) / 2;
            currentRope.transform.up = dirToRope.normalized;
            currentRope.transform.localScale = new Vector3(0.05f, dirToRope.magnitude / 2, 0.05f);
        }
    }
}
