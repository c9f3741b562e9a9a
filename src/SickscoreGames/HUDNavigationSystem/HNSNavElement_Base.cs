/*
 * A serializable struct pairs a scene asset with a disabled-in-scene flag and a scene
 * configuration, and serializable enums list element kinds, radar and minimap rotation modes,
 * update timing and rotation reference. Because the struct is marked serializable, Unity can store
 * its three public fields with the object that holds it.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Rendering;
using UnityEngine.UI;

// ----------------------------------------------------------------------------
// NAMESPACE
// ----------------------------------------------------------------------------
namespace SickscoreGames.HUDNavigationSystem
{
    // ----------------------------------------------------------------------------
    // CLASS
    // ----------------------------------------------------------------------------
    [System.Serializable()]
    public struct Configuration
    {
        // PUBLIC MEMBERS
        public HNSSceneAsset _Scene;
        public bool _DisabledInScene;
        public HNSSceneConfiguration _Config;
    }
}

// ----------------------------------------------------------------------------
// ENUMERATORS
// ----------------------------------------------------------------------------
namespace SickscoreGames.HUDNavigationSystem
{
    [System.Serializable()]
    public enum NavigationElementType
    {
        Radar,
        CompassBar,
        Indicator,
        Minimap
    }

    [System.Serializable()]
    public enum RadarModes
    {
        RotateRadar,
        RotatePlayer
    }

    [System.Serializable()]
    public enum MinimapModes
    {
        RotateMinimap,
        /// <summary>
        /// RotatePlayer also exists in RadarModes, but the two enums are distinct types, so one
        /// cannot be assigned to the other without a cast.
        /// </summary>
        RotatePlayer
    }

    /// <summary>
    /// These members share names with Unity's Update and LateUpdate messages, but as enum values
    /// they are only labels.
    /// </summary>
    [System.Serializable()]
    public enum _UpdateMode
    {
        Update,
        LateUpdate
    }

    [System.Serializable()]
    public enum _RotationReference
    {
        Camera,
        Controller
    }
}
