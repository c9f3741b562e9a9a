/*
 * For the local player, a camera-forward ray against duvarLayer places a preview on the hit
 * surface, and a click sends spawnPoint, the hit point and its normal to the server. The server
 * spawns a networked mizrakPrefab. Every client then tweens it to the target over firlatmaSuresi
 * and turns it to face into the surface. Previews exist only on the local player, matching the
 * guard in Update.
 */
using DG.Tweening;
using Mirror;
using UnityEngine;

public class MizrakAtici : NetworkBehaviour
{
    public Transform cameraTransform;
    public Transform spawnPoint;
    public GameObject mizrakPrefab;
    public GameObject previewValidPrefab;
    public GameObject previewInvalidPrefab;
    public float maxDistance = 15f;
    public float firlatmaSuresi = 0.3f;
    public LayerMask duvarLayer;

    private GameObject currentValid;
    private GameObject currentInvalid;
    private bool hedefGecerli = false;
    private Vector3 hedefNokta;
    private Vector3 hedefNormal;
    void Start()
    {
        if (!isLocalPlayer) return;

        currentValid = Instantiate(previewValidPrefab);
        currentInvalid = Instantiate(previewInvalidPrefab);
        currentValid.SetActive(false);
        currentInvalid.SetActive(false);
    }

    void OnDisable()
    {
        if (currentValid != null) currentValid.SetActive(false);
        if (currentInvalid != null) currentInvalid.SetActive(false);
    }
    void OnEnable()
    {
        
    }
    void Update()
    {
        if (!isLocalPlayer) return;

        Ray ray = new Ray(cameraTransform.position, cameraTransform.forward);
        // Reset each frame so a click fires only on a frame with a current hit.
        hedefGecerli = false;

        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, duvarLayer))
        {
            hedefGecerli = true;
            hedefNokta = hit.point;
            hedefNormal = hit.normal;
            
            currentValid.SetActive(true);
            currentInvalid.SetActive(false);

            currentValid.transform.position = hedefNokta;
            // Pointing forward along the negative normal faces the preview into the surface.
            currentValid.transform.rotation = Quaternion.LookRotation(-hedefNormal);

        }
        else
        {
            currentValid.SetActive(false);
            currentInvalid.SetActive(false);
        }

        if (hedefGecerli && Input.GetMouseButtonDown(0))
        {
            CmdMizrakFirlattir(spawnPoint.position, hedefNokta, hedefNormal);
        }
    }

    [Command]
    void CmdMizrakFirlattir(Vector3 baslangic, Vector3 hedef, Vector3 normal)
    {
        GameObject mizrak = Instantiate(mizrakPrefab, baslangic, Quaternion.identity);
        NetworkServer.Spawn(mizrak);

        // Mirror sends the GameObject by its network identity. A client that cannot resolve it
        // receives null, hence the guard below.
        RpcMizrakAnimasyon(mizrak, hedef, normal);
    }

    [ClientRpc]
    void RpcMizrakAnimasyon(GameObject mizrak, Vector3 hedef, Vector3 normal)
    {
        if (mizrak == null) return;

        // Aims along the flight path from this client's current position before the tween starts.
        mizrak.transform.rotation = Quaternion.LookRotation(hedef - mizrak.transform.position);
        mizrak.transform.DOMove(hedef, firlatmaSuresi)
            .SetEase(Ease.OutCubic)
            .OnComplete(() =>
            {
                mizrak.transform.position = hedef;
                mizrak.transform.rotation = Quaternion.LookRotation(-normal);
                mizrak.transform.SetParent(null);
            });
    }

}
