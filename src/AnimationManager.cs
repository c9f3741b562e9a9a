/*
 * Passes movement and sprint flags to the assigned Animator as bool parameters.
 */
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    public Animator anim;

    public void SetMovement(string direction, bool value)
    {
        anim.SetBool(direction, value);
    }

    public void SetSprint(bool value)
    {
        anim.SetBool("sprint", value);
    }
}
