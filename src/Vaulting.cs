/*
 * Runs a two-step climb when the object enters a trigger on the vault layer. First a short 0.2 s
 * lift and a hold animation play; after waitBeforeClimb, a tween moves it up and forward. inClimb
 * blocks a second vault until the climb tween completes. Disabling the component stops any pending
 * step and resets inClimb.
 */
using UnityEngine;
using DG.Tweening;

public class Vaulting : MonoBehaviour
{
    public float climbHeight = 2f;
    public float moveForwardDistance = 1f;
    public float climbTime = 0.5f;
    public float moveForwardTime = 0.5f;
    public Ease climbEase = Ease.InOutQuad;
    public Ease moveForwardEase = Ease.InOutQuad;
    public LayerMask vaultLayer;
    public float waitBeforeClimb = 0.2f;
    public GameManager manager;

    private bool inClimb = false;
    private Rigidbody rb;
    private Tween currentTween;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        if (manager == null)
            manager = GetComponent<GameManager>();
    }

    private bool isActive = true;

    void OnEnable()
    {
        // isActive guards the delayed callback and the tween's completion callback, which can
        // still fire after the component is disabled.
        isActive = true; 
    }

    void OnDisable()
    {
        isActive = false; 

        
        if (currentTween != null && currentTween.IsActive())
        {
            // Killing the tween and cancelling the pending Invoke stops a half-finished climb from
            // continuing while disabled.
            currentTween.Kill(); 
        }

        CancelInvoke("StartClimbProcess"); 
        inClimb = false; 
    }

    void OnTriggerEnter(Collider other)
    {
        if (!isActive || inClimb)
            return;

        // This tests the collider's layer bit against the mask, so only vault-layer objects start
        // a climb.
        if (((1 << other.gameObject.layer) & vaultLayer) != 0)
        {
            inClimb = true;
            currentTween = transform.DOMove(new Vector3(transform.position.x, transform.position.y + 1f,transform.position.z), 0.2f);
            // The first tween lifts 1 unit over 0.2 s, and by default the climb starts 0.2 s
            // later, from roughly the raised position.
            Invoke("StartClimbProcess", waitBeforeClimb);
            PlayHoldAnimation();
        }

        // This check is separate from the vault test, so a layer-4 trigger plays the swim
        // animation even during a climb.
        if(other.gameObject.layer == 4)
        {
            manager.animationManager.anim.Play("swim");
        }
    }

    private void StartClimbProcess()
    {
        if (!isActive)
            return;

        PlayClimbAnimation();

        Vector3 forwardTarget = transform.forward * moveForwardDistance;
        // The target is measured from the position at call time: with the defaults, 2 units up and
        // 1 unit along the current facing.
        Vector3 target = transform.position + Vector3.up * climbHeight + forwardTarget;

        rb.isKinematic = false;
        currentTween = transform.DOMove(target, climbTime)
            .SetEase(climbEase)
            .OnComplete(() =>
            {
                if (!isActive)
                    return;

                PlayMoveForwardAnimation();
                // inClimb is cleared only when the climb tween finishes, so the next vault-layer
                // trigger is ignored until then.
                inClimb = false;
            });
    }

    void PlayHoldAnimation()
    {
        manager.animationManager.anim.Play("WallClimb");
        Debug.Log("Tutunma animasyonu başlatıldı.");
    }

    void PlayClimbAnimation()
    {
        Debug.Log("Tırmanma animasyonu başlatıldı.");
    }

    void PlayMoveForwardAnimation()
    {
        manager.animationManager.anim.SetBool("wallClimb", false);
        Debug.Log("İleri gitme animasyonu başlatıldı.");
    }
}
