/*
 * Animates a mesh each frame by moving every vertex up and down on a sine wave. The phase is
 * offset by vertex index, so the wave travels along the vertex order.
 */
using UnityEngine;

public class MeshWhipEffect : MonoBehaviour
{
    public float whipStrength = 10f;
    public float whipSpeed = 1f;
    public float frequency = 0.5f;
    public float amplitude = 0.5f;

    private Mesh mesh;
    private Vector3[] originalVertices;
    private Vector3[] vertices;

    void Start()
    {
        // Reading .mesh gives this renderer its own mesh instance, and the cloned original
        // vertices keep the offsets from accumulating.
        mesh = GetComponent<MeshFilter>().mesh;
        originalVertices = mesh.vertices;
        vertices = (Vector3[])originalVertices.Clone();
    }

    void Update()
    {
        ApplyWhipEffect();
    }

    void ApplyWhipEffect()
    {
        float time = Time.time * whipSpeed;

        for (int i = 0; i < vertices.Length; i++)
        {
            // With the defaults, neighbouring indices differ in phase by 0.5 rad, and the peak
            // offset is 0.5 × 10 = 5 units.
            float displacement = Mathf.Sin(time + i * frequency) * amplitude;
            vertices[i] = originalVertices[i] + new Vector3(0, displacement, 0) * whipStrength;
        }

        mesh.vertices = vertices;
        mesh.RecalculateNormals();
    }
}
