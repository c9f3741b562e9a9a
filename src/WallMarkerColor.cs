/*
 * Positions, sizes and tints a UI marker each frame from box casts along the camera's forward. A
 * hit on wallLayer takes priority and makes the marker green. Otherwise a smaller cast on
 * customWallLayer makes it red. If neither hits, the marker returns to the centre as a large faded
 * white square.
 */
using UnityEngine;
using UnityEngine.UI;

public class WallMarkerColor : MonoBehaviour
{
    public Camera playerCamera;
    public float maxDistance = 20f;
    public float baseSize = 50f;
    public float sizeMultiplier = 1f;
    public LayerMask wallLayer;
    public Image markerImage;

    public float fadeAlpha = 0.2f;

    public LayerMask customWallLayer;
    public float customMaxDistance = 30f;
    public float customMarkerSize = 50f;

    void Update()
    {
        RaycastHit hit;
        bool wallHit = false;

        Vector3 rayOrigin = playerCamera.transform.position;
        Vector3 rayDirection = playerCamera.transform.forward;

        float boxWidth = 1f;
        float boxHeight = 1f;

        // BoxCast takes half extents, so this sweeps a 2 × 2 × 0.2 box. It is aligned to world
        // axes because the orientation is identity, not the camera's.
        if (Physics.BoxCast(rayOrigin, new Vector3(boxWidth, boxHeight, 0.1f), rayDirection, out hit, Quaternion.identity, maxDistance, wallLayer))
        {
            // The hit point is projected to screen coordinates and assigned as the marker's
            // position.
            Vector3 wallPoint = playerCamera.WorldToScreenPoint(hit.point);
            markerImage.transform.position = wallPoint;

            float distance = Vector3.Distance(playerCamera.transform.position, hit.point);
            // The size grows with distance: at 10 of 20 units with the defaults it is 50 × (1 +
            // 0.5 × 1) = 75.
            float dynamicSize = baseSize * (1f + (distance / maxDistance) * sizeMultiplier);
            markerImage.rectTransform.sizeDelta = new Vector2(dynamicSize, dynamicSize);

            
            markerImage.color = Color.green;
            wallHit = true;
        }

        if (!wallHit)
        {
            // The fallback cast is narrower, with 0.2 half extents, reaches further, and uses a
            // fixed marker size.
            if (Physics.BoxCast(rayOrigin, new Vector3(0.2f, 0.2f, 0.1f), rayDirection, out hit, Quaternion.identity, customMaxDistance, customWallLayer))
            {
                Vector3 customWallPoint = playerCamera.WorldToScreenPoint(hit.point);
                markerImage.transform.position = customWallPoint;

                markerImage.rectTransform.sizeDelta = new Vector2(customMarkerSize, customMarkerSize);

                markerImage.color = Color.red;
                wallHit = true;
            }
        }

        if (!wallHit)
        {
            // The idle state is set through the anchored position, so the marker sits on its
            // anchor rather than at a screen point.
            markerImage.rectTransform.anchoredPosition = Vector2.zero;
            markerImage.rectTransform.sizeDelta = new Vector2(400, 400);
            markerImage.color = new Color(1, 1, 1, fadeAlpha);
        }
    }
}
