/*
 * A launch pad that runs on the server. When a player-tagged collider enters the trigger, it
 * follows ChainSphere links outward to collect every player chained to that one. It sets each link
 * it passes to a boost rope length and later resets it. Every collected player's velocity is then
 * set to the platform's up direction times jumpForce, both on the server and through an RPC to
 * clients. Further entries are ignored until the cooldown coroutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class JumpPlatform : NetworkBehaviour
{
    public float jumpForce = 10f; 
    public float chainBoostRopeLength = 1000f; 
    public float chainResetRopeLength = 10f; 
    public float ropeBoostDuration = 2f; 
    public float platformCooldownDuration = 2f; 

    /// <summary>
    /// Set and cleared only by PlatformCooldown, and it blocks OnTriggerEnter while true.
    /// </summary>
    private bool isOnCooldown = false; 

    void OnTriggerEnter(Collider other)
    {
        // Clients ignore the trigger, so only the server runs the launch.
        if (!isServer || isOnCooldown) 
            return;

        if (other.CompareTag("Player") || other.CompareTag("LocalPlayer"))
        {
            ApplyForceToConnectedPlayers(other.gameObject);
            StartCoroutine(PlatformCooldown());
        }
    }

    private IEnumerator PlatformCooldown()
    {
        isOnCooldown = true;
        yield return new WaitForSeconds(platformCooldownDuration);
        isOnCooldown = false;
    }
    
    [Server]
    void ApplyForceToConnectedPlayers(GameObject startPlayer)
    {
        HashSet<Transform> visitedPlayers = new HashSet<Transform>();

        FindConnectedPlayersRecursive(startPlayer.transform, visitedPlayers);

        foreach (Transform player in visitedPlayers)
        {
            ApplyForceToPlayer(player.gameObject);
        }
    }

    [Server]
    void ApplyForceToPlayer(GameObject player)
    {
        // The value replaces velocity rather than adding to it, so earlier motion is lost. For
        // example, jumpForce 10 on an unrotated platform gives (0, 10, 0).
        Vector3 force = transform.up * jumpForce; 

        NetworkIdentity playerIdentity = player.GetComponent<NetworkIdentity>();
        if (playerIdentity != null)
        {
            RpcApplyForce(playerIdentity.netId, force);
        }

        Rigidbody playerRb = player.GetComponent<Rigidbody>();
        if (playerRb != null)
        {
            
            playerRb.linearVelocity = force;
        }
       
    }

    [ClientRpc]
    void RpcApplyForce(uint playerNetId, Vector3 forceDirection)
    {
        // Players not spawned on this client are skipped.
        if (NetworkClient.spawned.TryGetValue(playerNetId, out NetworkIdentity playerIdentity))
        {
            Rigidbody playerRb = playerIdentity.GetComponent<Rigidbody>();
            if (playerRb != null)
            {
                playerRb.linearVelocity = forceDirection;
            }
        }
    }

    /// <summary>
    /// Depth-first walk. The visited set lets each player expand only once, so loops of chains end.
    /// Each visit scans every ChainSphere in the scene. A chain is reached from both of its ends,
    /// so it is boosted and gets a reset coroutine once from each end.
    /// </summary>
    void FindConnectedPlayersRecursive(Transform current, HashSet<Transform> visited)
    {
        if (visited.Contains(current))
            return;               
        visited.Add(current);      

        ChainSphere[] chains = FindObjectsOfType<ChainSphere>();
        foreach (ChainSphere chain in chains)
        {
            if (chain.player1 == current && chain.player2 != null)
            {
                // The boost value goes through SetRopeLength without a clamp, so the rope limit
                // can become far larger than maxRopeLength.
                chain.SetRopeLength(chainBoostRopeLength);
                StartCoroutine(ResetRopeLengthAfterDelay(chain));
                FindConnectedPlayersRecursive(chain.player2, visited);
            }
            else if (chain.player2 == current && chain.player1 != null)
            {
                chain.SetRopeLength(chainBoostRopeLength);
                StartCoroutine(ResetRopeLengthAfterDelay(chain));
                FindConnectedPlayersRecursive(chain.player1, visited);
            }
        }
    }

    /// <summary>
    /// The coroutine runs on the platform, so the reset happens only while the platform stays
    /// active and alive.
    /// </summary>
    private IEnumerator ResetRopeLengthAfterDelay(ChainSphere chain)
    {
        yield return new WaitForSeconds(ropeBoostDuration);
        chain.SetRopeLength(chainResetRopeLength);
    }
}
