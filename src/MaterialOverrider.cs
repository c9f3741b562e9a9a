/*
 * Gives every child UI Graphic that has a material its own copy set to render queue 4000. The copy
 * keeps the shared material asset unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialOverrider : MonoBehaviour
{
    void Start()
    {
        Graphic[] graphics = GetComponentsInChildren<Graphic>();
        foreach (Graphic graphic in graphics)
        {
            if (graphic.material != null)
            {
                Material customMaterial = new Material(graphic.material);
                customMaterial.renderQueue = 4000;
                graphic.material = customMaterial;
            }
        }
    }
}
