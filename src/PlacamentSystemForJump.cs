/*
 * Lets the local player aim the camera to place an object. A ray from the camera, up to
 * maxDistance against placementMask, picks a point. The surface counts as valid when its normal is
 * within maxSurfaceAngle of straight up. A valid or invalid preview is shown at the hit, turned to
 * the camera's horizontal facing. A left click over a valid surface asks the server to create and
 * spawn placedPrefab with that position and rotation.
 */
using Mirror;
using UnityEngine;

public class PlacamentSystemForJump : NetworkBehaviour
{
    public Transform cameraTransform;
    public GameObject previewValidPrefab;
    public GameObject previewInvalidPrefab;
    public GameObject placedPrefab;
    public LayerMask placementMask;
    
    /// <summary>
    /// Local-only preview instances, created only for the local player and never spawned on the
    /// network.
    /// </summary>
    private GameObject currentPreviewValid; 
    private GameObject currentPreviewInvalid; 
    public float maxDistance = 10f;
    public float maxSurfaceAngle = 10f;
    
    private void Start()
    {
        if(!isLocalPlayer)
            return;
        
        currentPreviewValid = Instantiate(previewValidPrefab);
        currentPreviewInvalid = Instantiate(previewInvalidPrefab);
        
        currentPreviewValid.SetActive(false);
        currentPreviewInvalid.SetActive(false);    
    }

    private void OnDisable()
    {
        // Hides the prefab assets as well as the instances. The instances are null when Start
        // returned early, hence the checks.
        previewInvalidPrefab.SetActive(false);
        previewValidPrefab.SetActive(false);
        if (currentPreviewValid != null)
            currentPreviewValid.SetActive(false);
        if (currentPreviewInvalid != null)
            currentPreviewInvalid.SetActive(false); 
    }

    private void Update()
    {
        if(!isLocalPlayer)
            return;

    
        // Any other client's copy of this component has null previews, which is why the
        // isLocalPlayer check must come first.
        if (Physics.Raycast(new Ray(cameraTransform.position, cameraTransform.forward), out var hit, maxDistance, placementMask))
        {
            bool isFlatEnough = Vector3.Angle(hit.normal, Vector3.up) <= maxSurfaceAngle;
        
            Vector3 cameraForward = cameraTransform.forward;
            cameraForward.y = 0f; 
            // A squared threshold of 0.01 needs a horizontal part above 0.1, so the pitch must be
            // under about 84 degrees. Steeper aims leave both previews in their last state.
            if (cameraForward.sqrMagnitude > 0.01f) 
            {
                Quaternion targetRotation = Quaternion.LookRotation(cameraForward.normalized);

                
                // The flattened forward already has no pitch, so zeroing x keeps the rotation
                // yaw-only.
                Vector3 euler = targetRotation.eulerAngles;
                euler.x = 0f; 
                Quaternion finalRotation = Quaternion.Euler(euler);

                if (isFlatEnough)
                {
                    currentPreviewValid.SetActive(true);
                    currentPreviewInvalid.SetActive(false);

                    currentPreviewValid.transform.position = hit.point;
                    currentPreviewValid.transform.rotation = finalRotation;

                    // GetMouseButtonDown is true only on the frame of the press, so one click
                    // sends one placement.
                    if (Input.GetMouseButtonDown(0))
                    {
                        CmdPlaceObject(hit.point, finalRotation);
                    }
                }
                else
                {
                    currentPreviewValid.SetActive(false);
                    currentPreviewInvalid.SetActive(true);
                
                    currentPreviewInvalid.transform.position = hit.point;
                    currentPreviewInvalid.transform.rotation = finalRotation;
                }
            }
        }
        else
        {
            currentPreviewValid.SetActive(false);
            currentPreviewInvalid.SetActive(false);
        }

    }

    /// <summary>
    /// Runs on the server with the client's position and rotation, and spawns the new object for
    /// all clients.
    /// </summary>
    [Command]
    private void CmdPlaceObject(Vector3 position,Quaternion rotation)
    {
        var newObject = Instantiate(placedPrefab, position, rotation);
        NetworkServer.Spawn(newObject);
    }
}
