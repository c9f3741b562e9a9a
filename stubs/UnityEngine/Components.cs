// Stand-in for Unity's rendering, animation and sound components, plain, with no renderer, mixer or
// animation graph: Camera does its projection maths on a fixed 1920x1080 screen, Animator keeps its
// bools and the state last played, AudioSource keeps what it played, Gizmos records what is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float Width = 1920, Height = 1080;
        public float fieldOfView = 60;

        public static Camera main => Engine.Components().OfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float Tan => System.MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Ray ViewportPointToRay(Vector3 position)
        {
            // The ray starts at the camera's position. Unity's starts on the near plane, 0.3 ahead
            // by default.
            Vector3 local = new Vector3((position.x * 2 - 1) * Tan * Width / Height, (position.y * 2 - 1) * Tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (local.z * Tan * Width / Height) + 1) / 2 * Width, (local.y / (local.z * Tan) + 1) / 2 * Height, local.z);
        }
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string state;

        public void SetBool(string name, bool value)
        {
            // Stores any name. Unity's Animator sets only the parameters its controller defines
            // and logs a warning for any other name.
            bools[name] = value;
        }

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip)
        {
            played.Add(clip);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public int renderQueue = 2000;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            renderQueue = source.renderQueue;
        }
    }

    public class Mesh : Object
    {
        Vector3[] points = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])points.Clone(); }
            set { points = (Vector3[])value.Clone(); }
        }

        // Normals are the renderer's: nothing to compute here.
        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static readonly List<(string shape, Vector3 center, Vector3 size, Matrix4x4 matrix, Color color)> drawn = new List<(string, Vector3, Vector3, Matrix4x4, Color)>();

        public static void DrawCube(Vector3 center, Vector3 size) => drawn.Add(("cube", center, size, matrix, color));
        public static void DrawSphere(Vector3 center, float radius) => drawn.Add(("sphere", center, Vector3.one * radius, matrix, color));
    }
}
