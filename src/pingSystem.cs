/*
 * Lets the local player place a networked marker. Middle mouse or the Y button raycasts from the
 * camera, and the hit point and surface normal go to the server, which spawns the prefab for all
 * clients.
 */
using UnityEngine;
using Mirror;

public class pingSystem : NetworkBehaviour
{
    public GameObject objectPrefab;
    public Camera playerCamera;
    public float maxDistance = 100f;
    public LayerMask layerMask;

    void Update()
    {
        // Input is read only on the local player's instance, so other players' copies never send
        // commands.
        if (!isLocalPlayer)
            return;

        if (Input.GetMouseButtonDown(2) || Input.GetButtonDown("YButton"))
        {
            RaycastHit hit;
            if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hit, maxDistance, layerMask))
            {
                CmdSpawnObject(hit.point, hit.normal);
            }
        }
    }

    [Command]
    void CmdSpawnObject(Vector3 position, Vector3 normal)
    {
        // The spawned object faces out along the surface normal of the hit.
        Quaternion rotation = Quaternion.LookRotation(normal);
        GameObject obj = Instantiate(objectPrefab, position, rotation);
        NetworkServer.Spawn(obj);
    }
}
