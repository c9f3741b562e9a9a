using UnityEngine;
using Dynamite3D.RealIvy;

public class PlayerController : MonoBehaviour
{
    public IvyCaster ivyCaster; // Inspector'dan drag and drop ile atanabilir
    public Transform trIvy;
    
    void Update()
    {
        if (Input.GetMouseButtonDown(0)) // Sol tıklama
        {
            // Casts once per press; ivyCaster and trIvy must both be assigned.
            ivyCaster.CastRandomIvy(trIvy.position, trIvy.rotation);
        }
    }
}
