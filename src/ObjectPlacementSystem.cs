/*
 * For the local player, a camera-forward ray against placementMask decides placement. A hit whose
 * normal is within maxSurfaceAngle of straight up shows the valid preview, and any other hit shows
 * the invalid one. Both previews use the camera's yaw with a fixed 15-degree pitch. A click on a
 * valid surface asks the server to instantiate and spawn placedPrefab with that position and
 * rotation.
 */
using UnityEngine;
using Mirror;

public class ObjectPlacementSystem : NetworkBehaviour
{
    public Transform cameraTransform;
    public float maxDistance = 10f;
    public float maxSurfaceAngle = 10f;

    public GameObject previewValidPrefab;
    public GameObject previewInvalidPrefab;
    public GameObject placedPrefab;
    public LayerMask placementMask;

    private GameObject currentPreviewValid;
    private GameObject currentPreviewInvalid;

    void Start()
    {
        if (!isLocalPlayer) return;

        currentPreviewValid = Instantiate(previewValidPrefab);
        currentPreviewInvalid = Instantiate(previewInvalidPrefab);

        currentPreviewValid.SetActive(false);
        currentPreviewInvalid.SetActive(false);
    }
    void OnDisable()
    {
        previewInvalidPrefab.SetActive(false);
        previewValidPrefab.SetActive(false);
        if (currentPreviewValid != null) currentPreviewValid.SetActive(false);
        if (currentPreviewInvalid != null) currentPreviewInvalid.SetActive(false);
    }
    void Update()
    {
        if (!isLocalPlayer) return;

        Ray ray = new Ray(cameraTransform.position, cameraTransform.forward);

        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, placementMask))
        {
            // With maxSurfaceAngle 10, flat ground (0°) is valid and a 15° slope is not.
            bool validSurface = Vector3.Angle(hit.normal, Vector3.up) <= maxSurfaceAngle;

            Vector3 flatForward = cameraTransform.forward;
            flatForward.y = 0;

            // This fails when looking within about 6° of straight up or down. Neither preview is
            // then updated, and clicks are ignored.
            if (flatForward.sqrMagnitude > 0.01f)
            {
                Quaternion lookRot = Quaternion.LookRotation(flatForward.normalized);
                Vector3 euler = lookRot.eulerAngles;
                // Keeps the yaw but replaces the pitch with 15°, so yawRot is not yaw-only.
                euler.x = 15;
                Quaternion yawRot = Quaternion.Euler(euler);

                if (validSurface)
                {
                    currentPreviewValid.SetActive(true);
                    currentPreviewInvalid.SetActive(false);

                    currentPreviewValid.transform.position = hit.point;
                    currentPreviewValid.transform.rotation = yawRot;

                    if (Input.GetMouseButtonDown(0))
                    {
                        // The server uses the position and rotation exactly as the client sends
                        // them.
                        CmdPlaceObject(hit.point, yawRot);
                    }
                }
                else
                {
                    currentPreviewValid.SetActive(false);
                    currentPreviewInvalid.SetActive(true);

                    currentPreviewInvalid.transform.position = hit.point;
                    currentPreviewInvalid.transform.rotation = yawRot;
                }
            }
        }
        else
        {
            currentPreviewValid.SetActive(false);
            currentPreviewInvalid.SetActive(false);
        }
    }
    [Command]
    private void CmdPlaceObject(Vector3 position, Quaternion rotation)
    {
        GameObject obj = Instantiate(placedPrefab, position, rotation);
        // Spawn replicates the placed object to connected clients.
        NetworkServer.Spawn(obj);
    }
}
