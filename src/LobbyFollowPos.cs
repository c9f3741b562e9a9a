/*
 * Each physics step, moves this object onto the main camera's position. If there is no camera
 * transform, it zeroes the IK constraint's weight.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class LobbyFollowPos : MonoBehaviour
{
    public Transform pos;
    public TwoBoneIKConstraint ik;

    private void Start()
    {
        pos = Camera.main.transform;
    }

    private void Update()
    {

    }

    private void FixedUpdate()
    {
        if (pos != null)
        {
            this.transform.position = pos.position;
        }
        else
        {
            ik.weight = 0;
        }
    }
}
