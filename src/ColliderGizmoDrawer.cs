/*
 * Draws a translucent, filled gizmo over the object's box, sphere or capsule collider in the
 * editor, and skips drawing while the game is playing. Shapes are drawn in the object's local
 * space. When several collider types are present, only the first one found is drawn, checked in
 * the order box, sphere, capsule.
 */
using UnityEngine;

[ExecuteAlways]
public class ColliderGizmoDrawer : MonoBehaviour
{
    public Color gizmoColor = new Color(0f, 1f, 0f, 0.25f);

    private void OnDrawGizmos()
    {
        if (Application.isPlaying) return;

        Gizmos.color = gizmoColor;
        // The previous gizmo matrix is saved so every return path can restore it, so other gizmo
        // drawing is not affected by this object's transform.
        Matrix4x4 originalMatrix = Gizmos.matrix;
        Gizmos.matrix = transform.localToWorldMatrix;

        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
        {
            Gizmos.DrawCube(box.center, box.size);
            Gizmos.matrix = originalMatrix;
            return;
        }

        SphereCollider sphere = GetComponent<SphereCollider>();
        if (sphere != null)
        {
            Gizmos.DrawSphere(sphere.center, sphere.radius);
            Gizmos.matrix = originalMatrix;
            return;
        }

        CapsuleCollider capsule = GetComponent<CapsuleCollider>();
        if (capsule != null)
        {
            DrawCapsuleGizmo(capsule);
            Gizmos.matrix = originalMatrix;
            return;
        }

        Gizmos.matrix = originalMatrix;
    }

    private void DrawCapsuleGizmo(CapsuleCollider capsule)
    {
        Vector3 center = capsule.center;
        float radius = capsule.radius;
        // Height is raised to at least the diameter, so the straight section computed below never
        // goes negative.
        float height = Mathf.Max(capsule.height, radius * 2f);
        int direction = capsule.direction;

        Vector3 axis = Vector3.up;
        switch (direction)
        {
            case 0: axis = Vector3.right; break;
            case 1: axis = Vector3.up; break;
            case 2: axis = Vector3.forward; break;
        }

        // Example: radius 0.5, height 3 and direction 1 give a middle box of size (1, 2, 1) and
        // end spheres centred at center ± (0, 1, 0).
        float cylinderHeight = height - 2f * radius;
        Vector3 topSphereCenter = center + axis * (cylinderHeight / 2f);
        Vector3 bottomSphereCenter = center - axis * (cylinderHeight / 2f);

        Gizmos.DrawCube(center, GetCapsuleSize(direction, radius, cylinderHeight));
        Gizmos.DrawSphere(topSphereCenter, radius);
        Gizmos.DrawSphere(bottomSphereCenter, radius);
    }

    private Vector3 GetCapsuleSize(int direction, float radius, float height)
    {
        switch (direction)
        {
            case 0: return new Vector3(height, radius * 2f, radius * 2f);
            case 1: return new Vector3(radius * 2f, height, radius * 2f);
            case 2: return new Vector3(radius * 2f, radius * 2f, height);
            // An unknown direction draws a zero-size box, and the axis above stays up.
            default: return Vector3.zero;
        }
    }
}
