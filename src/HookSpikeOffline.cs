/*
 * Once at Start, lowers startpoint by 2.5 units and enables its WindFloat, without networking or
 * timed removal.
 */
using Mirror;
using RopeToolkit;
using UnityEngine;

public class HookSpikeOffline : MonoBehaviour
{
    public float destroyTime = 5f;
    
    public Transform startpoint;
    public WindFloat windFloat;
    void Start()
    {
        Vector3 currentPos=startpoint.position +new Vector3(0,-2.5f,0);
        startpoint.position = currentPos; 
        windFloat.enabled = true;
      
    }

    // Update is called once per frame
    void Update()
    {
    }
}
