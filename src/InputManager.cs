/*
 * Turns local keyboard and axis input into movement and sprint flags on an animation manager every
 * frame. When Z is pressed, it asks the server to flip the slide state of the game manager's
 * first-person controller.
 */
using Mirror;
using UnityEngine;

public class InputManager : NetworkBehaviour
{
    public AnimationManager animationManager;
    public GameManager manager;

    private void Awake()
    {
        // If no manager is assigned, it falls back to the GameManager on the hierarchy root.
        if (manager == null)
            manager = transform.root.GetComponent<GameManager>();
    }

    void Update()
    {
        HandleMovementInput();
        HandleSprintInput();
    }

    void HandleMovementInput()
    {
        // Each direction is on when its key is held or when the axis passes ±0.1, so holding W and
        // S together sets both the forward and back flags.
        bool isMovingForward = Input.GetKey(KeyCode.W) || Input.GetAxis("Vertical") > 0.1f;
        bool isMovingBackward = Input.GetKey(KeyCode.S) || Input.GetAxis("Vertical") < -0.1f;
        bool isMovingRight = Input.GetKey(KeyCode.D) || Input.GetAxis("Horizontal") > 0.1f;
        bool isMovingLeft = Input.GetKey(KeyCode.A) || Input.GetAxis("Horizontal") < -0.1f;
        animationManager.SetMovement("forward", isMovingForward);
        animationManager.SetMovement("back", isMovingBackward);
        animationManager.SetMovement("right", isMovingRight);
        animationManager.SetMovement("left", isMovingLeft);

        if (Input.GetKeyDown(KeyCode.Z) && manager.fpc != null)
        {
            CmdToggleSlide(manager.fpc.netIdentity);
        }
    }

    [Command]
    void CmdToggleSlide(NetworkIdentity playerIdentity)
    {
        // On the server, the request is ignored unless the given identity belongs to the same
        // client connection that sent the command.
        if (playerIdentity == null || playerIdentity.connectionToClient != connectionToClient)
        {
            return;
        }

        FirstPersonController fpc = playerIdentity.GetComponent<FirstPersonController>();
        if (fpc != null)
        {
            // This writes the inverse of the current isSlide, so each press flips it.
            fpc.NetworkisSlide = !fpc.isSlide;
        }
    }

    void HandleSprintInput()
    {
        // Sprint checks only the WASD keys, not the axes, so shift with a stick alone leaves it
        // off.
        bool isSprinting = Input.GetKey(KeyCode.LeftShift) && (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D));
        animationManager.SetSprint(isSprinting);
    }
}
