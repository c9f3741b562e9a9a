// Stand-in for Unity's modules that the scripts import: UI (Graphic, Image, RectTransform), the
// Animation Rigging package's TwoBoneIKConstraint, and SceneManagement with scenes that are built
// by code registered under their names (the host registers them). Playables, Serialization and
// Rendering are imported but nothing of them is used.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Material material;
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
    }

    // The transform of an object with a Graphic; its anchors sit at the parent's centre.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}

namespace UnityEngine.Animations.Rigging
{
    public class TwoBoneIKConstraint : MonoBehaviour
    {
        public float weight = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "";

        public static Scene GetActiveScene() => new Scene { name = active };

        // Destroys what DontDestroyOnLoad did not keep, builds the scene, then wakes its objects.
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null && !o.kept).ToList())
            {
                Engine.DestroyNow(root);
            }
            active = sceneName;
            Engine.loading = true;
            builders[sceneName]();
            Engine.loading = false;
            foreach (MonoBehaviour b in Engine.objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                Engine.Wake(b, Engine.IsRunning(b));
            }
        }
    }
}

namespace UnityEngine.Playables
{
}

namespace UnityEngine.Serialization
{
}

namespace UnityEngine.Rendering
{
}
