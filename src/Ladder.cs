/*
 * On start, tweens door's local z rotation to -240 over 0.5 s with an overshoot ease. It then
 * scales ladder to y 15 over 1 s and finally makes rb non-kinematic.
 */
using DG.Tweening;
using UnityEngine;

public class Ladder : MonoBehaviour
{
    public Transform ladder;
    public Transform door;
    public Rigidbody rb;
    void Start()
    {

        Vector3 currentRotation = door.localEulerAngles;


            door.DOLocalRotate(new Vector3(
                currentRotation.x,
                currentRotation.y,
                -240f
            ), 0.5f, RotateMode.FastBeyond360).SetEase(Ease.OutBack).OnComplete(() =>
            {
                // The x and z scale come from this object's transform, not from ladder.
                ladder.DOScale(new Vector3(
                transform.localScale.x,
                15f,
                transform.localScale.z
            ), 1f).OnComplete(() =>
            {
                rb.isKinematic = false;
            }

            );
            });
    }

    void Update()
    {
        
    }
}
