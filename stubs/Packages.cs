// Stand-in for the asset-store packages that the scripts use: RopeToolkit's Rope, RopeConnection
// and WindFloat (the real ones simulate and draw a rope; here they are components with the members
// that are called), RealIvy's IvyCaster (places a new, blank ivy object), the HUD Navigation
// System's scene types (types only), and the TMPro and PathCreation namespaces that are imported.
using UnityEngine;

namespace RopeToolkit
{
    public class Rope : MonoBehaviour
    {
    }

    public class RopeConnection : MonoBehaviour
    {
        public TransformSettings transformSettings;

        [System.Serializable]
        public struct TransformSettings
        {
            public Transform transform;
        }
    }

    public class WindFloat : MonoBehaviour
    {
    }
}

namespace Dynamite3D.RealIvy
{
    public class IvyCaster : MonoBehaviour
    {
        public void CastRandomIvy(Vector3 position, Quaternion rotation)
        {
            GameObject ivy = new GameObject("Ivy");
            ivy.transform.position = position;
            ivy.transform.rotation = rotation;
        }
    }
}

namespace SickscoreGames.HUDNavigationSystem
{
    public class HNSSceneAsset
    {
    }

    public class HNSSceneConfiguration
    {
    }
}

namespace TMPro
{
}

namespace PathCreation
{
}
