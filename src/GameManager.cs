/*
 * Holds references to the player's other components, so scripts such as BoxClimber can reach them.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public SmoothLookAt smoothLook;
    public Vaulting vaulting;
    public FirstPersonController fpc;
    public AnimationManager animationManager;
    public GrapplingHook grapplingHook;
    public BoxClimber climber;
}
