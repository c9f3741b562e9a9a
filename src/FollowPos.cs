/*
 * Moves this object onto pos every physics step while pos is set.
 */
using UnityEngine;

public class FollowPos : MonoBehaviour
{
    public Transform pos;

    private void FixedUpdate()
    {
        if (pos != null)
        {
            this.transform.position = pos.position;
        }
    }
}
