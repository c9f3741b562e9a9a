/*
 * Lowers startpoint by 2.5 units and enables its WindFloat when the object starts. On the server
 * it also schedules destruction of the object after destroyTime seconds.
 */
using Mirror;
using RopeToolkit;
using UnityEngine;

public class HookSpikeDestroy : NetworkBehaviour
{
    public float destroyTime = 5f;
    
    public Transform startpoint;
    public WindFloat windFloat;
    void Start()
    {
        Vector3 currentPos=startpoint.position +new Vector3(0,-2.5f,0);
        startpoint.position = currentPos; 
        windFloat.enabled = true;
      
        if (isServer)
        {
            // Only the server schedules the removal, and the string must match DestroyOnServer.
            Invoke("DestroyOnServer", destroyTime);
        }
    }
    
    [Server]
    void DestroyOnServer()
    {
        // The RPC goes out before NetworkServer.Destroy. Clients that are not the server destroy
        // their own copy.
        RpcDestroyOnClients();

        NetworkServer.Destroy(gameObject);
    }
    
    [ClientRpc]
    void RpcDestroyOnClients()
    {

        if (!isServer)
        {
            Destroy(gameObject);
        }
        
    }

  
    // Update is called once per frame
    void Update()
    {
    }
}
