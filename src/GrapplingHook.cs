/*
 * Drives a networked grappling tool with two mechanics. The first is a short-range wall grab that
 * freezes the player's Rigidbody and pins the left hand to a hook object spawned by the server.
 * The second is a long-range grapple that pulls the player toward a hit point, or pulls a hooked
 * Rigidbody toward the player. Update reads input, toggles the wall grab directly, and turns
 * fire-button input into the start, pull and stop flags; FixedUpdate consumes those flags in that
 * order at the physics rate. The player's isKinematic flag doubles as the wall-grab state on every
 * path. Forces on networked objects, the hook sound and the hand rig weight all travel through the
 * server and are rebroadcast by RPC.
 */
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.Playables;


public class GrapplingHook : NetworkBehaviour
{
    [Header("Grappling Settings")]
    [Tooltip("Oyuncunun nişan alacağı kamera.")]
    public Camera playerCamera;
    [Tooltip("Grapple yapılabilecek yüzeyleri belirten Layer.")]
    public LayerMask grappleLayer;
    [Tooltip("Maksimum grappling mesafesi.")]
    public float maxDistance = 25f;

    [Header("Hook & Rope Settings")]
    [Tooltip("Grapple ipi (örneğin bir Cube kullanıyorsan).")]
    public Transform rope;
    [Tooltip("Grappling Hook çıkış noktası.")]
    public Transform hookPoint;
    [Tooltip("İstemciler için ip referansı.")]
    public Transform clientPoint;

    [Header("Internal Variables")]
    private Vector3 grapplePoint;
    public bool isGrappling;
    private Rigidbody playerRb;
    /// <summary>
    /// Rigidbody of the collider hit by StartGrapple; it is null for colliders without one, which
    /// makes Pull move the player instead of an object.
    /// </summary>
    private Rigidbody hookedObject;
    /// <summary>
    /// Captured at hook time; it decides whether Pull moves the object directly or pushes it with
    /// forces.
    /// </summary>
    private bool isHookedObjectKinematic;
    /// <summary>
    /// Set in Update and consumed in FixedUpdate; the start and stop flags are cleared after one
    /// use, while the pull flag is rewritten every frame from the held state of the button.
    /// </summary>
    private bool shouldStartGrapple;
    private bool shouldPull;
    private bool shouldStopGrapple;
    /// <summary>
    /// Ramps from basePullSpeed toward maxPullSpeed while fire is held, and drops back to
    /// basePullSpeed on release, on start and on stop.
    /// </summary>
    private float currentPullSpeed;
    [Tooltip("Normal ip ölçeği (Başlangıç değeri için).")]
    public Vector3 normalRopeScale;
    [Tooltip("İstemci için ip referansı.")]
    public Transform clientRope;

    [Header("Pull Settings")]
    [Tooltip("Oyuncunun başlangıç çekme hızı.")]
    public float basePullSpeed = 10f;
    [Tooltip("Oyuncunun ulaşabileceği maksimum çekme hızı.")]
    public float maxPullSpeed = 30f;
    [Tooltip("Çekme hızının ne kadar hızlı artacağı.")]
    public float pullIncreaseRate = 5f;
    [Tooltip("Grapple edilen nesnenin çekilme hızı.")]
    public float objectPullSpeed = 5f;

    [Header("Sensitivity & Controls")]
    [Tooltip("Fare hassasiyeti.")]
    public float mouseSensitivity = 2f;

    [Header("UI & Feedback")]
    [Tooltip("Grapple bilgisini gösteren UI objesi.")]
    public GameObject grapInfo;
    [Tooltip("Bırakma bilgisini gösteren UI objesi.")]
    public GameObject releaseInfo;

    [Header("Physics & Movement")]
    [Tooltip("Çekme sırasında yukarı doğru ek kuvvet.")]
    public float upSpeed = 0.009f;
    [Tooltip("Oyuncunun tutunma için gerekli minimum mesafesi.")]
    public float grappleReadyDistance = 2f;
    [Tooltip("Grapple sonrası oyuncunun zıplama kuvveti.")]
    public float jumpForce = 10f;

    [Header("Grapple Surface Settings")]
    [Tooltip("Sadece belirli yüzeylere grapple yapmayı sağlar.")]
    public LayerMask grappleSurfaceLayer;
    [Tooltip("Oyuncu grappling için uygun mesafede mi?")]
    private bool canGrapple;

    [Header("Pull Damping")]
    [Tooltip("Çekme gücünün azalmaya başlayacağı mesafe.")]
    public float pullStartDistance = 1f;
    [Tooltip("Minimum çekme gücü (tamamen sıfır olmasın).")]
    public float minPullFactor = 0.1f;

    [Header("Effects & Visuals")]
    [Tooltip("Grappling Hook efektleri (VFX).")]
    public GameObject gunVfx;
    [Tooltip("Spawn edilecek hook prefabı.")]
    public GameObject spawnPrefab;

    [Header("Animation & Rigging")]
    [Tooltip("Sol elin hedef konumuna ulaşmasını sağlayan Rig Constraint.")]
    public TwoBoneIKConstraint leftHandRig;
    [Tooltip("Sol elin pozisyonunu takip eden script.")]
    public FollowPos leftHandFPos;

    [Header("Grapple Logic")]
    [Tooltip("Grapple aktif mi?")]
    public bool isGrap;

    [Header("managers")]
    [Tooltip("oyuncunun manager objesi")]
    public GameManager manager;
    /// <summary>
    /// When false, Pull and UpdateRopeTransform return early and Update requests a stop every
    /// frame.
    /// </summary>
    public bool isActive;
    public AudioSource audioSource;
    public AudioClip hookSound;

    void Start()
    {
        if (manager == null)
            manager = GetComponent<GameManager>();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        // Cached body whose isKinematic flag is read throughout as "the player is holding a wall".
        playerRb = GetComponent<Rigidbody>();
    }

    // --> Ses çalma fonksiyonu
    [Command]
    public void CmdPlaySound()
    {
        RpcPlaySound();
    }

    [ClientRpc]
    private void RpcPlaySound()
    {
        if (audioSource != null && hookSound != null)
        {
            audioSource.PlayOneShot(hookSound);
        }
    }
    public float pullTimer;
    void Update()
    {
        // IsLookingAtGrappleSurface refreshes canGrapple as a side effect, so the F-key check
        // below sees this frame's result.
        if (!IsLookingAtGrappleSurface())
        {
            canGrapple = false;
        }
        if (Input.GetKeyDown(KeyCode.F) || Input.GetButtonDown("GrappleButton"))
        {
            // Starts a wall grab only when the player is not already frozen and a grab surface is
            // within grappleReadyDistance.
            if (!playerRb.isKinematic && canGrapple && IsLookingAtGrappleSurface())
            {

                manager.animationManager.anim.SetBool("isGrab", true);
                manager.animationManager.anim.Play("isGrab");
                manager.vaulting.enabled = false;
                manager.smoothLook.isGrap = true;
                isGrap = true;
                // Freezing the body is how the later F, jump and fire paths recognise an active
                // grab.
                playerRb.isKinematic = true;
                grapInfo.SetActive(false);
                Vector3 parentRotation = transform.rotation.eulerAngles;
                if (!isGrappling && isActive)
                {
                    // Keeps only the yaw so the frozen body does not stay pitched or rolled.
                    transform.rotation = Quaternion.Euler(0f, parentRotation.y, 0f);
                }
                Vector3 origin = playerCamera.transform.position;
                RaycastHit hit;

                // Ekranın iki tarafında 1/5 alanı kapatmak için boyut ayarlaması
                Vector3 forwardDirection = playerCamera.transform.forward;
                float boxHeight = 0.2f;  // Ekranın üst ve altını 1/5 kapsamak için
                float boxWidth = 0.2f;    // Ekranın iki tarafını 1/5 kapsamak için
                float boxDepth = grappleReadyDistance;   // Kutu ne kadar ileriye gideceği

                // Cleared so the grab prompt stays hidden until the next look check re-arms it.
                canGrapple = false;



                // Same sweep as IsLookingAtGrappleSurface: the half-extents are in world units (a
                // 0.4 × 0.4 × 0.2 box), aligned to world axes by Quaternion.identity, swept
                // grappleReadyDistance (2 by default). The hook object is spawned on the server,
                // and the hand follows it via RPC.
                if (Physics.BoxCast(origin, new Vector3(boxWidth, boxHeight, 0.1f), forwardDirection, out hit, Quaternion.identity, boxDepth, grappleSurfaceLayer))
                {
                    CmdSpawnObject(hit.point, hit.normal);
                }
            }
            else if (playerRb.isKinematic)
            {
                // A second F press while frozen releases the grab without calling StopGrapple, so
                // any rope state is left alone.
                isGrap = false;
                manager.vaulting.enabled = true;
                manager.smoothLook.isGrap = false;
                playerRb.isKinematic = false;
                manager.animationManager.anim.SetBool("isGrab", false);
                CmdSetLeftHandRigWeight(0);
            }
        }

        if (Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Jump"))
        {
            // Jump while frozen releases the grab, adds an upward impulse only when airborne, and
            // also ends any active grapple.
            if (playerRb.isKinematic)
            {
                manager.animationManager.anim.SetBool("isGrab", false);
                CmdSetLeftHandRigWeight(0);
                manager.smoothLook.isGrap = false;
                playerRb.isKinematic = false;
                if (!manager.fpc.isGrounded)
                {
                    playerRb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
                }
                StopGrapple();
                manager.vaulting.enabled = true;
                isGrap = false;
            }
            else
            {
                // Jump while not frozen still clears the grab animation and the hand IK weight.
                manager.vaulting.enabled = true;
                manager.animationManager.anim.SetBool("isGrab", false);
                playerRb.isKinematic = false;
                CmdSetLeftHandRigWeight(0);
            }
        }

        // The grab prompt needs a non-frozen player and a fresh look hit.
        if (canGrapple && !playerRb.isKinematic && IsLookingAtGrappleSurface())
        {


            grapInfo.SetActive(true);

        }
        else
        {
            grapInfo.SetActive(false);
        }
        // The release prompt is visible exactly while the player is frozen.
        releaseInfo.SetActive(playerRb.isKinematic);

        // Fire düğmesi tıklandığında State A'ya geç
        if (Input.GetMouseButtonDown(0) || Input.GetButtonDown("FireButton"))
        {


            // One-shot request; FixedUpdate runs StartGrapple once and clears it.
            shouldStartGrapple = true;

        }

        // Mouse 0 basılı tutulduğunda State B'ye geç
        if (Input.GetMouseButton(0) || Input.GetButton("FireButton"))
        {
            shouldPull = true;
            // Counts how long fire has been held; Pull waits until this passes 0.3 s before moving
            // the player.
            pullTimer += Time.deltaTime;
        }
        else
        {
            shouldPull = false;
            pullTimer = 0;
        }


        // Fare serbest bırakıldığında veya isteniyorsa State C'ye geç
        if (Input.GetMouseButtonUp(0) || Input.GetButtonUp("FireButton") || !isActive)
        {
            // Because !isActive is part of the test, an inactive tool requests a stop and hides
            // the VFX every frame.
            shouldStopGrapple = true;
            gunVfx.SetActive(false);
        }


    }





    /// <summary>
    /// Sweeps the same small box used for the wall grab and reports the hit, setting canGrapple to
    /// match; callers depend on that side effect.
    /// </summary>
    bool IsLookingAtGrappleSurface()
    {
        Vector3 origin = playerCamera.transform.position;
        RaycastHit hit;

        // Kameranın baktığı yöndeki dikdörtgen ışın (Box Cast)
        Vector3 forwardDirection = playerCamera.transform.forward;
        float boxHeight = 0.2f;  // Ekranın üst ve altını 1/5 kapsamak için
        float boxWidth = 0.2f;    // Ekranın iki tarafını 1/5 kapsamak için
        float boxDepth = grappleReadyDistance;   // Kutu ne kadar ileriye gideceği

        canGrapple = false;

        if (Physics.BoxCast(origin, new Vector3(boxWidth, boxHeight, 0.1f), forwardDirection, out hit, Quaternion.identity, boxDepth, grappleSurfaceLayer))
        {
            canGrapple = true;


            return true;
        }


        return false;
    }
    [Command(requiresAuthority = false)]
    public void CmdSetLeftHandRigWeight(float value)
    {
        RpcSetLeftHandRigWeight(value);
    }

    [ClientRpc]
    void RpcSetLeftHandRigWeight(float value)
    {
        leftHandRig.weight = value;
    }
    [Command]
    void CmdSpawnObject(Vector3 position, Vector3 normal)
    {
        if (spawnPrefab != null)
        {
            // Nesnenin yönünü normalle hizala
            Quaternion spawnRotation = Quaternion.LookRotation(normal);

            // Prefab'i belirtilen pozisyon ve rotasyonda örnekle
            GameObject spawnedObject = Instantiate(spawnPrefab, position, spawnRotation);

            // Nesneyi Mirror ile ağ üzerinde oluştur
            NetworkServer.Spawn(spawnedObject);

            // This sets the server's own copy; clients receive theirs through RpcSetHandPosition.
            leftHandRig.weight = 1;
            // The prefab needs at least one child, since GetChild(0) throws otherwise; that child
            // is the hand target.
            leftHandFPos.pos = spawnedObject.transform.GetChild(0);
            // Oluşturulan objenin pozisyonunu sol el için ayarla
            RpcSetHandPosition(spawnedObject);
        }
    }


    [ClientRpc]
    void RpcSetHandPosition(GameObject spawnedObject)
    {
        // İstemcilerde prefab'a referans ile erişim ve ayar yapma
        if (spawnedObject != null)
        {
            CmdSetLeftHandRigWeight(1);
            leftHandFPos.pos = spawnedObject.transform.GetChild(0);
        }
    }
    void FixedUpdate()
    {
        // State A: Tek seferlik grapple başlatma
        if (shouldStartGrapple)
        {
            StartGrapple();
            shouldStartGrapple = false; // işlemi tamamladık, tekrar çalıştırmamak için reset
        }

        // State B: Grapple çekme işlemi
        if (shouldPull)
        {
            if (isActive)
            {
                // Example: base 10, rate 5 and a 0.02 s fixed step give +0.1 per step, so the
                // speed reaches the cap of 30 after 200 steps (4 s).
                currentPullSpeed = Mathf.Min(currentPullSpeed + pullIncreaseRate * Time.fixedDeltaTime, maxPullSpeed);
                Pull();
            }

        }
        else
        {
            // On release the ramp restarts and the movement controller leaves grapple mode.
            currentPullSpeed = basePullSpeed;
            manager.fpc.isGrapling = false;
        }
        // State C: Grapple'ı durdurma işlemi
        if (shouldStopGrapple)
        {
            // Stop runs after pull in the same step, so a press and release caught together still
            // end in a cleared state.
            StopGrapple();
            shouldStopGrapple = false; // işlemi tamamladık, reset
        }
    }

    /// <summary>
    /// Sweeps a wider box (2 × 2 × 0.2 world units) up to maxDistance against grappleLayer, which
    /// is separate from grappleSurfaceLayer used by the wall grab; a miss changes nothing.
    /// </summary>
    void StartGrapple()
    {

        Vector3 origin = playerCamera.transform.position;
        RaycastHit hit;

        // Kameranın baktığı yöndeki dikdörtgen ışın (Box Cast)
        Vector3 forwardDirection = playerCamera.transform.forward;
        float boxHeight = 1;
        float boxWidth = 1;



        if (Physics.BoxCast(origin, new Vector3(boxWidth, boxHeight, 0.1f), forwardDirection, out hit, Quaternion.identity, maxDistance, grappleLayer))
        {
            manager.animationManager.anim.SetBool("isPull", true);
            CmdPlaySound();
            // Releases any box the climber is holding before the pull begins.
            manager.climber.DetachFromBox();
            grapplePoint = hit.point;
            isGrappling = true;
            hookedObject = hit.rigidbody;
            // The movement controller enters grapple mode unless the hooked body is kinematic.
            if (hookedObject != null)
            {
                isHookedObjectKinematic = hookedObject.isKinematic;
                if (!isHookedObjectKinematic)
                {
                    manager.fpc.isGrapling = true;
                }
            }
            else
            {
                manager.fpc.isGrapling = true;
                isHookedObjectKinematic = false;
            }

            currentPullSpeed = basePullSpeed;
            // Unfreezing ends any wall grab, since the pull needs a dynamic body.
            playerRb.isKinematic = false;
            UpdateRopeTransform();
            // The body was just made non-kinematic, so this clears the grab pose and hand IK.
            if (!playerRb.isKinematic)
            {
                manager.animationManager.anim.SetBool("isGrab", false);
                CmdSetLeftHandRigWeight(0);
                isGrap = false;
            }


        }


    }

    /// <summary>
    /// Moves either the player or the hooked object each fixed step, with the strength eased off
    /// close to the target.
    /// </summary>
    void Pull()
    {
        if (isGrappling == false)
        {

            return;
        }
        if (isActive == false)
        {
            return;
        }
        if (hookedObject != null)
        {
            // Follows the body's position, not the original hit point, so the rope tracks the
            // object as it moves.
            grapplePoint = hookedObject.position;
        }

        UpdateRopeTransform();

        // Hedefe olan mesafeyi hesapla
        float distanceToTarget = Vector3.Distance(hookPoint.position, grapplePoint);

        // pullStartDistance'e göre uygulanacak çekme gücünü hesapla.
        // Eğer mesafe pullStartDistance'e eşit veya bu değerin altına indiyse,
        // çekme gücü azalmaya başlasın; eğer daha büyükse tam güç uygulansın.
        float currentPullFactor = 1f;
        if (distanceToTarget <= pullStartDistance)
        {
            // Example: with pullStartDistance 1 and minPullFactor 0.1, a distance of 0.5 gives
            // 0.5, and a distance of 0.05 gives 0.05, clamped up to 0.1.
            currentPullFactor = Mathf.Clamp(distanceToTarget / pullStartDistance, minPullFactor, 1f);
        }

        Vector3 direction = (grapplePoint - hookPoint.position).normalized;
        // Used only in the player branch; at speed 10, upSpeed 0.009 and factor 1 the lift is 0.09
        // before normalisation.
        Vector3 verticalAdjustment = Vector3.up * (currentPullSpeed * upSpeed * currentPullFactor);

        if (hookedObject != null)
        {
            // Kinematic bodies ignore forces, so the position is stepped directly; inside
            // FixedUpdate, Time.deltaTime equals the fixed step.
            if (isHookedObjectKinematic)
            {
                // Kinematic nesneni için pozisyonu MoveTowards ile çekme
                hookedObject.position = Vector3.MoveTowards(
                    hookedObject.position,
                    hookPoint.position,
                    objectPullSpeed * Time.deltaTime * currentPullFactor);
            }
            else
            {


                // NetworkIdentity üzerinden objeyi bul
                NetworkIdentity objNetId = hookedObject.GetComponent<NetworkIdentity>();
                // Dynamic objects without a NetworkIdentity are not moved.
                if (objNetId != null)
                {
                    if (isServer) // Host ise direkt uygula
                    {
                        // -direction points from the target back toward hookPoint, i.e. toward the
                        // player, and half a unit of up adds lift; both are scaled by the pull
                        // factor.
                        ApplyForceOnServer(objNetId.netId,
                            (-direction + Vector3.up * 0.5f) * currentPullFactor,
                            objectPullSpeed);



                    }
                    else // İstemci ise sunucuya komut gönder
                    {
                        CmdApplyForce(objNetId.netId,
                            (-direction + Vector3.up * 0.5f) * currentPullFactor,
                            objectPullSpeed);



                    }
                }
            }




        }
        else
        {
            // The 0.3 s delay keeps a quick click from yanking the player.
            if (pullTimer > 0.3f)
            {
                // Example: speed 10 and factor 1 give an acceleration of 10 along the blended
                // direction.
                playerRb.AddForce((direction + verticalAdjustment).normalized * currentPullSpeed * currentPullFactor, ForceMode.Acceleration);
            }
        }
    }
    [Server]
    void ApplyForceOnServer(uint objectNetId, Vector3 force, float pullSpeed)
    {
        NetworkIdentity objNetId;
        if (NetworkServer.spawned.TryGetValue(objectNetId, out objNetId) && objNetId != null)
        {
            Rigidbody rb = objNetId.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.AddForce(force * pullSpeed, ForceMode.Acceleration);
                RpcApplyForce(objectNetId, force, pullSpeed);
            }
        }
    }
    [Command]
    void CmdApplyForce(uint objectNetId, Vector3 force, float pullSpeed)
    {
        // (-direction + up * 0.5) * pullFactor en fazla 1.5 büyüklüğünde olabilir
        force = Vector3.ClampMagnitude(force, 1.5f);
        pullSpeed = Mathf.Clamp(pullSpeed, 0f, objectPullSpeed);
        ApplyForceOnServer(objectNetId, force, pullSpeed);


    }


    // Sunucudaki hareketi istemcilere ClientRpc ile gönder
    [ClientRpc]
    void RpcApplyForce(uint objectNetId, Vector3 force, float pullSpeed)
    {
        // The host already applied the force in ApplyForceOnServer.
        if (isServer) return; // Host için tekrar işlem yapmaya gerek yok

        NetworkIdentity objNetId;
        // Clients that have not spawned the object skip it.
        if (NetworkClient.spawned.TryGetValue(objectNetId, out objNetId))
        {
            Rigidbody rb = objNetId.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.AddForce(force * pullSpeed, ForceMode.Acceleration);
            }
        }
    }




    void StopGrapple()
    {
        isGrappling = false;
        hookedObject = null;
        currentPullSpeed = basePullSpeed;
        manager.animationManager.anim.SetBool("isPull", false);
        if (rope != null)
        {
            rope.localScale = Vector3.zero;

        }
        if (clientRope != null)
        {
            clientRope.localScale = Vector3.zero;
        }

    }

    void UpdateRopeTransform()
    {
        // Returns before the VFX is enabled, so an inactive tool shows neither the VFX nor the
        // rope.
        if (isActive == false) return;

        gunVfx.SetActive(true);
        if (rope == null || hookPoint == null) return;

        // Rope'un ortasını hesapla
        Vector3 midPoint = (hookPoint.position + grapplePoint) / 2f;
        rope.position = midPoint;
        // LookAt aims the rope's local z axis at the grapple point, and the z scale below
        // stretches it along that axis.
        rope.LookAt(grapplePoint);

        // Rope uzunluğunu ayarla
        float distance = Vector3.Distance(hookPoint.position, grapplePoint);
        // Example: hookPoint (0,1,0) and grapple point (0,1,10) give a midpoint of (0,1,5) and a z
        // scale of 10.
        rope.localScale = new Vector3(normalRopeScale.x, normalRopeScale.y, distance);


        // Clientlerde rope'ları da aynı şekilde ayarla
        if (clientRope == null || hookPoint == null) return;

        // The client-side rope is laid out the same way but starts from clientPoint.
        Vector3 clientMidPoint = (clientPoint.position + grapplePoint) / 2f;
        clientRope.position = clientMidPoint;
        clientRope.LookAt(grapplePoint);

        float distanceToGrapplePoint = Vector3.Distance(clientPoint.position, grapplePoint);
        clientRope.localScale = new Vector3(normalRopeScale.x, normalRopeScale.y, distanceToGrapplePoint);

    }
}
