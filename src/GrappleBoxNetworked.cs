/*
 * For the local player, a left click while manager.fpc.isGrounded is true sends the camera's
 * forward direction to the server, which relays it to every client. Each client then raycasts and
 * creates its own unnetworked box stretched from weaponTip to the hit point, since Instantiate is
 * used without NetworkServer.Spawn. Every frame, a valid or invalid marker shows where the aim ray
 * lands.
 */
using Mirror;
using UnityEngine;

public class GrappleBoxNetworked : NetworkBehaviour
{
    public Transform weaponTip;
    public Camera playerCamera;
    public float maxDistance = 10f;
    public GameObject boxPrefab;
    public GameObject validMarkerPrefab;
    public GameObject invalidMarkerPrefab;
    public LayerMask hitMask;

    private GameObject validMarker;
    private GameObject invalidMarker;

    public GameManager manager;
    void Start()
    {
        // This runs on every instance, local or not, so each player object owns a pair of markers.
        validMarker = Instantiate(validMarkerPrefab);
        validMarker.SetActive(false);
        invalidMarker = Instantiate(invalidMarkerPrefab);
        invalidMarker.SetActive(false);
    }
    void Update()
    {
        if (!isLocalPlayer) return;

        if (Input.GetMouseButtonDown(0) && manager.fpc.isGrounded == true)
        {
            Vector3 camForward = playerCamera.transform.forward;
            CmdShootBox(camForward);
        }
        ShowMarkers();
    }
    [Command]
    private void CmdShootBox(Vector3 camForward)
    {
        RpcShootBox(camForward);
    }

    [ClientRpc]
    private void RpcShootBox(Vector3 camForward)
    {
        // Only the direction travels over the network; the ray origin is this client's own view of
        // playerCamera.
        Ray ray = new Ray(playerCamera.transform.position, camForward);

        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, hitMask))
        {
            Vector3 start = weaponTip.position;
            Vector3 end = hit.point;

            Vector3 midPoint = (start + end) / 2;
            Vector3 direction = end - start;
            float length = direction.magnitude;

            Quaternion rotation = Quaternion.LookRotation(direction);

            GameObject box = Instantiate(boxPrefab, midPoint, rotation);
            // A tip at (0,1,0) and a hit at (0,1,6) give centre (0,1,3) and z scale 6, so a prefab
            // one unit deep spans from tip to hit.
            box.transform.localScale = new Vector3(box.transform.localScale.x, box.transform.localScale.y, length);
        }
    }

    void ShowMarkers()
    {
        Ray ray = playerCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));

        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, hitMask))
        {
            // The marker faces from the hit point back toward the player.
            Quaternion rotation = Quaternion.LookRotation((transform.position - hit.point).normalized);
            if (manager.fpc.isGrounded)
            {
                validMarker.SetActive(true);
                validMarker.transform.position = hit.point;
                validMarker.transform.rotation = rotation;
                invalidMarker.SetActive(false);
            }
            else
            {
                invalidMarker.SetActive(true);
                invalidMarker.transform.position = hit.point;
                invalidMarker.transform.rotation = rotation;
                validMarker.SetActive(false);
            }
        }
        else
        {
            validMarker.SetActive(false);
            invalidMarker.SetActive(false);
        }
    }
    void OnDisable()
    {
        validMarker.SetActive(false);
        invalidMarker.SetActive(false);   
    }
    void OnDestroy()
    {
        // The markers are separate scene objects, not children, so they are destroyed here
        // explicitly.
        Destroy(validMarker);
        Destroy(invalidMarker);
    }
}
