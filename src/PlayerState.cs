/*
 * Makes a trigger zone that counts the players inside it. canSpawnRope stays false while any
 * player is in, and turns true again once the count drops back to zero.
 */
using UnityEngine;

public class PlayerState : MonoBehaviour
{
    public bool canSpawnRope = true;
    private int playersInside;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") || other.CompareTag("LocalPlayer"))
        {
            playersInside++;
            canSpawnRope = false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") || other.CompareTag("LocalPlayer"))
        {
            playersInside--;
            // A second player leaving first drops the count from 2 to 1, which keeps the flag
            // false.
            canSpawnRope = playersInside == 0;
        }
    }
}
