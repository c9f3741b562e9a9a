/*
 * Ties two networked players together with a spring and a visible rope, and lets the rope be
 * shortened while a key or button is held. The server's InitializeRope records both players and
 * sends their net ids to every client. Each client looks the players up, adds a SpringJoint on
 * player2 that points at player1's body, and switches on the rope ends. The rope length is a
 * synced value: commands clamp it and set it on the server, and the hook copies each new value
 * into the joint's maximum distance. Once both players are set, every frame places the cube
 * between them and colours the material by their distance.
 */
using Mirror;
using RopeToolkit;
using UnityEngine;

public class ChainSphere : NetworkBehaviour
{
    public Transform player1;
    public Transform player2;
    public float damping;
    private Rigidbody rb1;
    private Rigidbody rb2;
    SpringJoint ropeJoint;
    public RopeConnection connection1;
    public RopeConnection connection2;
    public Rope rope;
    public Material ropeMaterial;
    
    public Transform cube;
    
    /// <summary>
    /// Written only through SetRopeLength on the server. Clients receive each change through
    /// OnRopeLengthChanged, which moves the joint's limit.
    /// </summary>
    [SyncVar(hook = nameof(OnRopeLengthChanged))]
    public float ropeLength =5;
    
    public float swingForce = 10f;
    public float minRopeLength = 2f;
    public float maxRopeLength = 5f;
    public float ropeAdjustSpeed = 2f;
    
    /// <summary>
    /// Returns with nothing done if either identity is null. The joint is not built here; it is
    /// built only by SetupRope, which runs from the client RPC.
    /// </summary>
    [Server]

    public void InitializeRope(NetworkIdentity p1, NetworkIdentity p2)
    {
        if (p1 == null || p2 == null)
            return;


        player1 = p1.transform;
        player2 = p2.transform; 
        rb1 = player1.GetComponent<Rigidbody>();
        rb2 = player2.GetComponent<Rigidbody>();
        
        RpcSetupRopeClient(p1.netId, p2.netId);
    }

    [ClientRpc]
    void RpcSetupRopeClient(uint p1NetId, uint p2NetId)
    {
        // If either id is not yet spawned on this client, the setup is abandoned and not retried,
        // so no joint or rope is built on that client.
        if (!NetworkClient.spawned.TryGetValue(p1NetId, out var p1) ||
            !NetworkClient.spawned.TryGetValue(p2NetId, out var p2))
        {
            Debug.LogError("RpcSetupRopeClient: Player identities not found.");
            return;
        }

        player1 = p1.transform;
        player2 = p2.transform;
        rb1 = player1.GetComponent<Rigidbody>();
        rb2 = player2.GetComponent<Rigidbody>();

        SetupRope();
    }

    void SetupRope()
    {
        if (player1 == null || player2 == null)
            return;
        
        // The joint sits on player2 and pulls it toward player1's body, with swingForce as spring
        // and damping as damper. Because minDistance is 0, only stretching beyond maxDistance
        // (ropeLength) is resisted.
        ropeJoint = player2.gameObject.AddComponent<SpringJoint>();
        ropeJoint.connectedBody = rb1;
        ropeJoint.spring = swingForce;
        ropeJoint.damper = damping;
        ropeJoint.minDistance = 0;
        ropeJoint.maxDistance = ropeLength;
        // With auto-configure off and a zero connected anchor, the anchor is the origin of rb1 in
        // its local space, which is player1's pivot.
        ropeJoint.autoConfigureConnectedAnchor = false;
        ropeJoint.connectedAnchor = Vector3.zero;


        // The ends are assigned crosswise, connection2 to player1 and connection1 to player2, and
        // only while the rope is still disabled.
        if (!rope.enabled)
        {
            connection2.transformSettings.transform = player1;
            connection1.transformSettings.transform = player2;
        
            connection2.enabled = true;
            connection1.enabled = true;
            rope.enabled = true;
        }
        
    }

    void Update()
    {
        if (player1 == null || player2 == null)
            return;
        
        float distance = Vector3.Distance(player1.position, player2.position);

        UpdateRopeMaterialColor(distance);
        
        // Holding E or BButton sends a shortening command every frame, scaled by frame time. For
        // example, ropeAdjustSpeed 2 at 60 fps asks for -0.033 per frame. Releasing the key or
        // button restores maxRopeLength.
        if (Input.GetKey(KeyCode.E) || Input.GetButton("BButton"))
        {
            CmdAdjustRopeLength(-ropeAdjustSpeed * Time.deltaTime);
        }
        else if (Input.GetKeyUp(KeyCode.E) || Input.GetButtonUp("BButton"))
        {
            CmdResetRopeLength();
        }
        
        Vector3 start = player1.position;
        Vector3 end = player2.position;

        // The cube sits at the midpoint, faces from player1 toward player2, and takes the players'
        // distance as its z scale.
        cube.position = (start + end) / 2;

        Vector3 direction = end - start;
        cube.rotation = Quaternion.LookRotation(direction);

        Vector3 localScale = cube.localScale;
        localScale.z = direction.magnitude;
        cube.localScale = localScale;
    }

    [Command(requiresAuthority = false)]
    void CmdAdjustRopeLength(float delta)
    {
        // The result is clamped to minRopeLength..maxRopeLength. For example, 5 plus -0.033 with
        // limits 2..5 gives 4.967, and repeated calls stop at 2.
        float newLength = Mathf.Clamp(ropeLength + delta, minRopeLength, maxRopeLength);
        SetRopeLength(newLength);
    }

    [Command(requiresAuthority = false)]
    void CmdResetRopeLength()
    {
        SetRopeLength(maxRopeLength);
    }

    void OnRopeLengthChanged(float oldLength, float newLength)
    {
        if (ropeJoint != null)
        {
            ropeJoint.maxDistance = newLength;
        }
    }

    /// <summary>
    /// No clamp is applied here, so callers such as JumpPlatform can set lengths above
    /// maxRopeLength.
    /// </summary>
    [Server]
    public void SetRopeLength(float length)
    {
        ropeLength = length;
    }

    private void OnDestroy()
    {
        // Removes the joint this component added to player2.
        Destroy(ropeJoint);
    }

    void UpdateRopeMaterialColor(float distance)
    {
        if (ropeMaterial == null)
            return;
        // t is 0 at or below minRopeLength and 1 at or above maxRopeLength. With limits 2..5, a
        // distance of 3.5 gives t 0.5, halfway from white to red. Any renderer using this same
        // material changes with it.
        float t = Mathf.InverseLerp(minRopeLength, maxRopeLength, distance);
        Color color = Color.Lerp(Color.white, Color.red, t);
        ropeMaterial.color = color;
    }
   
}
