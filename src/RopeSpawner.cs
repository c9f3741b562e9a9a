/*
 * Lets the local player press E to tie a rope between themselves and another player they are
 * looking at. The client raycasts from the camera and sends a command to the server. The server
 * re-checks the target, the rope permission and any existing rope between the same pair. It then
 * spawns the rope prefab midway between the two players, links it to both, and plays a sound on
 * every client.
 */
using UnityEngine;
using Mirror;

public class RopeSpawner : NetworkBehaviour
{
    public GameObject spawnPrefab;
    public float spawnOffset = 1.5f;
    public float rayDistance = 10f;
    public Camera mainCam;
    public AudioClip ropeSpawnClip;
    public AudioSource audioSource;

    private GameObject targetPlayer;
    private PlayerState playerState;

    void Start()
    {
        // The first PlayerState found in the scene is used by both the client-side check and the
        // server-side check.
        playerState = UnityEngine.Object.FindObjectOfType<PlayerState>();
    }

    void Update()
    {
        // Sadece kendi lokal player'ımız için çalışsın (input sadece sahip)
        if (!isLocalPlayer)
            return;

        if (mainCam == null)
        {
            mainCam = Camera.main;
            if (mainCam == null) return;
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            RaycastHit hit;
            // Only objects within rayDistance straight along the camera's forward direction can be
            // targeted.
            if (Physics.Raycast(mainCam.transform.position, mainCam.transform.forward, out hit, rayDistance))
            {
                if (hit.collider.CompareTag("Player") && hit.collider.gameObject != this.gameObject)
                {
                    targetPlayer = hit.collider.gameObject;

                    // This check only saves a round trip; the server repeats it before spawning.
                    if (playerState != null && !playerState.canSpawnRope)
                    {
                        Debug.Log("Rope spawn blocked: One of the players is inside NoRopeZone.");
                        return; // Blocked
                    }

                    // Server'a komut yolla
                    CmdSpawnObjectBetweenPlayers(targetPlayer);
                }
            }
        }
    }

    [Command]
    void CmdSpawnObjectBetweenPlayers(GameObject otherPlayer)
    {
        if (spawnPrefab == null || otherPlayer == null)
            return;

        ChainSphere[] existingChains = GameObject.FindObjectsOfType<ChainSphere>();

        NetworkIdentity myIdentity = this.GetComponent<NetworkIdentity>();
        NetworkIdentity otherIdentity = otherPlayer.GetComponent<NetworkIdentity>();

        // Hedef, bir bağlantının oyuncu nesnesi olmalı ve kendimiz olmamalı
        if (otherIdentity == null || otherIdentity == myIdentity ||
            otherIdentity.connectionToClient == null ||
            otherIdentity.connectionToClient.identity != otherIdentity)
            return;

        if (playerState != null && !playerState.canSpawnRope)
            return;

        foreach (ChainSphere chain in existingChains)
        {
            // A rope between the same two players is refused, whichever of them created it.
            if ((chain.player1 == this.transform && chain.player2 == otherPlayer.transform) ||
                (chain.player2 == this.transform && chain.player1 == otherPlayer.transform))
            {
                return;
            }
        }

        Vector3 myPos = this.transform.position;
        Vector3 otherPos = otherPlayer.transform.position;
        // Example: players at (0, 0, 0) and (4, 0, 2) give a spawn point of (2, 0, 1), with the
        // rope facing toward the other player.
        Vector3 spawnPosition = (myPos + otherPos) / 2f;
        Quaternion spawnRotation = Quaternion.LookRotation(otherPos - myPos);

        GameObject spawnedObject = GameObject.Instantiate(spawnPrefab, spawnPosition, spawnRotation);
        NetworkServer.Spawn(spawnedObject);

        ChainSphere chainSphere = spawnedObject.GetComponent<ChainSphere>();
        if (chainSphere != null)
        {
            chainSphere.InitializeRope(myIdentity, otherIdentity);
            // The sound plays on every client, and only when the spawned object carries a
            // ChainSphere.
            RpcPlaySpawnSound();
        }
    }

    [ClientRpc]
    void RpcPlaySpawnSound()
    {
        if (audioSource != null && ropeSpawnClip != null)
        {
            audioSource.PlayOneShot(ropeSpawnClip);
        }
    }
}
