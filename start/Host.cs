// The host's part, which the Unity editor and player would do: builds the game's prefabs and its
// two scenes as the inspector wires them, loads the lobby and starts the host, then plays frames
// from an input file (see README) and prints the players and the scene's changes after each line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dynamite3D.RealIvy;
using Mirror;
using RopeToolkit;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds the session's shared state: the manager found after the lobby loads, the two player
/// prefabs built once, the joined second client, and the optional fixed look that Run applies
/// before every frame.
/// </summary>
public static class Host
{
    /// <summary>
    /// These are layer indices, not masks. The masks below are built as 1 &lt;&lt; layer, so
    /// GrappleLayer gives 64 and 1 | 1 &lt;&lt; GrappleLayer gives 65 (Default plus grapple).
    /// </summary>
    public const int WaterLayer = 4, GrappleLayer = 6, VaultLayer = 7, CustomWallLayer = 8;
    public static MyNetworkManager manager;
    /// <summary>
    /// Prefab templates made by BuildPrefabs. BuildLobby hands them to the network manager, which
    /// instantiates copies of them.
    /// </summary>
    static GameObject lobbyPlayer, gamePlayer;
    /// <summary>
    /// Connection from the most recent join. leave passes it to DisconnectClient, and it stays null
    /// until a join.
    /// </summary>
    static NetworkConnectionToClient client;
    /// <summary>
    /// Camera rotation set by the look command. Null leaves the camera to the player's scripts.
    /// </summary>
    static Quaternion? look;

    /// <summary>
    /// Reads the file named by the first argument one line at a time. After each line it prints the
    /// time, the animator state, the player positions (local player first) and the animator bools
    /// that are true, then the root objects added (+) and removed (-).
    /// </summary>
    public static void Main(string[] args)
    {
        Boot();
        // Snapshot taken before any input, so the first line's diff shows only what that line
        // changed.
        List<GameObject> roots = Roots();
        foreach (string line in File.ReadLines(args[0]))
        {
            Run(line);
            // Before a local player exists, the state prints as "-" and the bools are empty.
            Animator anim = NetworkClient.localPlayer?.GetComponent<Animator>();
            string bools = anim == null ? "" : string.Join(" ", anim.bools.Where(b => b.Value).Select(b => b.Key));
            // Keeps only player objects, that is, identities whose connection points back to them.
            // OrderBy on a bool puts false first, so the local player comes first.
            var players = UnityEngine.Object.FindObjectsOfType<NetworkIdentity>().Where(p => p.connectionToClient?.identity == p).OrderBy(p => p != NetworkClient.localPlayer);
            Console.WriteLine($"{Time.time:0.00} {anim?.state ?? "-"} {string.Join(" ", players.Select(p => p.transform.position))} {bools}");
            List<GameObject> now = Roots();
            // Roots present now but not in the previous snapshot were created during this line,
            // and the reverse were destroyed.
            now.Except(roots).ToList().ForEach(o => Console.WriteLine($"+ {o.name} {o.transform.position}"));
            roots.Except(now).ToList().ForEach(o => Console.WriteLine($"- {o.name}"));
            roots = now;
            // Stops reading once the game has quit, which Run also checks between frames.
            if (Application.hasQuit)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Resets the engine and this class's static fields, so Boot can run again in one process. It
    /// then builds the prefabs, registers the scene builders, loads the lobby, starts the host and
    /// returns the manager.
    /// </summary>
    public static MyNetworkManager Boot()
    {
        Engine.Reset();
        client = null;
        look = null;
        // The flag is set only while BuildPrefabs runs, so only the prefab objects are made with
        // it on.
        Engine.buildingPrefabs = true;
        BuildPrefabs();
        Engine.buildingPrefabs = false;
        // Builders must be registered before LoadScene, so that loading Lobby here calls
        // BuildLobby. Design is built whenever that scene is loaded later.
        SceneManager.builders["Lobby"] = BuildLobby;
        SceneManager.builders["Design"] = BuildDesign;
        SceneManager.LoadScene("Lobby");
        // The manager exists only after BuildLobby has run, so this lookup must follow LoadScene.
        manager = UnityEngine.Object.FindObjectOfType<MyNetworkManager>();
        // StartHost also connects the host's own client, so the host's lobby player is spawned
        // here.
        manager.StartHost();
        return manager;
    }

    // One line of the input file: the host's commands, then held keys, buttons and axes for one
    // frame, or for N frames with *N.
    public static void Run(string line)
    {
        // Empty entries are removed, so extra spaces between tokens are harmless.
        string[] tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        // Held keys and axes are cleared for every line, so anything not named on this line is
        // released for all of its frames.
        Input.held.Clear();
        Input.axes.Clear();
        for (int i = 0; i < tokens.Length; i++)
        {
            string token = tokens[i];
            // Commands run at once, in token order, before any frame of this line is played.
            if (token == "startgame")
            {
                manager.StartGame();
            }
            else if (token == "join")
            {
                // Each join replaces client, so leave only ever acts on the most recent join.
                client = manager.ConnectClient();
            }
            else if (token == "leave")
            {
                manager.DisconnectClient(client);
            }
            else if (token == "look")
            {
                // "look YAW PITCH": Euler takes pitch as x and yaw as y, so "look 90 10" tilts 10
                // degrees and turns 90.
                look = Quaternion.Euler(Number(tokens[i + 2]), Number(tokens[i + 1]), 0);
                // Skips the two numbers just read.
                i += 2;
            }
            else if (token == "gizmos")
            {
                // Prints each recorded shape with its world centre, which is its local centre
                // passed through the matrix recorded when it was drawn.
                Engine.DrawGizmos();
                Gizmos.drawn.ForEach(g => Console.WriteLine($"{g.shape} {g.center} {g.size} at {g.matrix.MultiplyPoint3x4(g.center)}"));
            }
            else if (token == "enable" || token == "disable")
            {
                // Picks the first component on the local player or its children whose class name
                // equals the next token exactly. First throws if no component matches.
                Behaviour b = NetworkClient.localPlayer.GetComponentsInChildren<Behaviour>().First(c => c.GetType().Name == tokens[i + 1]);
                b.enabled = token == "enable";
                i++;
            }
            else if (token[0] == '*')
            {
                // "*N" sets how many frames this line runs, for example "*30" plays 30 frames with
                // the same input. The last "*N" on a line wins.
                frames = int.Parse(token.Substring(1));
            }
            else if (token.Contains('='))
            {
                // "name=value" sets an axis, with underscores turned into spaces, so "Mouse_X=0.5"
                // sets axis "Mouse X" to 0.5.
                Input.axes[token.Split('=')[0].Replace('_', ' ')] = Number(token.Split('=')[1]);
            }
            else
            {
                // Any other token is a key or button name, held for every frame of this line.
                Input.held.Add(token);
            }
        }
        for (int f = 0; f < frames && !Application.hasQuit; f++)
        {
            // Looked up every frame, because the local player object can change during the line.
            Camera cam = NetworkClient.localPlayer?.GetComponentsInChildren<Camera>().FirstOrDefault();
            if (look != null && cam != null)
            {
                // Applied before each frame, so it overrides whatever rotation the scripts gave
                // the camera in the previous frame.
                cam.transform.rotation = look.Value;
            }
            Engine.Frame();
        }
    }

    /// <summary>
    /// Lists only parentless objects, so children created under an existing object never appear in
    /// the diff.
    /// </summary>
    static List<GameObject> Roots() => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToList();

    /// <summary>
    /// Invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Creates the object with its layer, parents it, then sets its local position. With no parent,
    /// that local position is its world position.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default, int layer = 0)
    {
        GameObject go = new GameObject(name) { layer = layer };
        go.transform.SetParent(parent);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// Returns the collider, so callers can also set its centre.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Its netId stays 0 until the server spawns it.
    /// </summary>
    static GameObject Networked(string name)
    {
        GameObject go = Make(name);
        go.AddComponent<NetworkIdentity>();
        return go;
    }

    /// <summary>
    /// Builds every prefab as a scene object, wired as the inspector would wire it. The game player
    /// gets all the player scripts, with their references set at build time.
    /// </summary>
    public static void BuildPrefabs()
    {
        lobbyPlayer = Networked("LobbyPlayer");
        GameObject lobbyHand = Make("HandTarget", lobbyPlayer.transform, new Vector3(0.3f, 1.2f, 0.3f));
        // The follow script and the IK constraint it drives sit on the same hand target.
        lobbyHand.AddComponent<LobbyFollowPos>().ik = lobbyHand.AddComponent<TwoBoneIKConstraint>();

        GameObject hookSpike = Networked("HookSpike");
        Make("HandTarget", hookSpike.transform);
        GameObject startPoint = Make("StartPoint", hookSpike.transform);
        HookSpikeDestroy spikeDestroy = hookSpike.AddComponent<HookSpikeDestroy>();
        spikeDestroy.startpoint = startPoint.transform;
        // WindFloat sits on the spike's start point and starts disabled.
        spikeDestroy.windFloat = startPoint.AddComponent<WindFloat>();
        spikeDestroy.windFloat.enabled = false;

        GameObject chain = Networked("ChainRope");
        ChainSphere chainSphere = chain.AddComponent<ChainSphere>();
        chainSphere.cube = Make("Cube", chain.transform).transform;
        chainSphere.rope = chain.AddComponent<Rope>();
        chainSphere.connection1 = chain.AddComponent<RopeConnection>();
        chainSphere.connection2 = chain.AddComponent<RopeConnection>();
        // The rope and both of its connections start disabled.
        chainSphere.rope.enabled = chainSphere.connection1.enabled = chainSphere.connection2.enabled = false;
        chainSphere.ropeMaterial = new Material { name = "Rope" };

        GameObject ping = Networked("PingMarker");
        GameObject previewValid = Make("PreviewValid");
        GameObject previewInvalid = Make("PreviewInvalid");
        GameObject placed = Networked("PlacedObject");
        Box(placed, Vector3.one);
        GameObject jumpPlatform = Networked("JumpPlatform");
        // A trigger 0.5 tall with its centre raised 0.25, so it spans from the object's origin up
        // to 0.5 above it.
        Box(jumpPlatform, new Vector3(2, 0.5f, 2), true).center = new Vector3(0, 0.25f, 0);
        jumpPlatform.AddComponent<JumpPlatform>();
        GameObject grappleBox = Make("GrappleBox");
        // This tag marks the boxes that can be climbed.
        grappleBox.tag = "ClimbableBox";
        Box(grappleBox, Vector3.one);
        GameObject spear = Networked("Spear");
        GameObject shotRope = Make("ShotRope");

        gamePlayer = Networked("Player");
        // The Player tag is one of the two tags that PlayerState counts.
        gamePlayer.tag = "Player";
        Rigidbody rb = gamePlayer.AddComponent<Rigidbody>();
        CapsuleCollider capsule = gamePlayer.AddComponent<CapsuleCollider>();
        // The capsule centre is 1 above the pivot, which puts the pivot at the feet.
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.4f;
        Transform root = gamePlayer.transform;
        // The camera sits at eye height 1.6. The weapon and hook tip are its children, so they
        // turn with the view.
        GameObject camObject = Make("Camera", root, new Vector3(0, 1.6f, 0));
        Camera cam = camObject.AddComponent<Camera>();
        GameObject weapon = Make("Weapon", camObject.transform, new Vector3(0.3f, -0.3f, 0.5f));
        // This tip is shared as the grapple's hook point, the box gun's tip and the spear's spawn
        // point.
        Transform tip = Make("HookPoint", weapon.transform, new Vector3(0, 0, 0.5f)).transform;
        Transform rope = Make("Rope", root).transform;
        GameObject gunVfx = Make("GunVfx", weapon.transform);
        // The gun effect starts inactive.
        gunVfx.SetActive(false);
        GameObject leftHand = Make("LeftHand", root, new Vector3(-0.3f, 1.2f, 0.3f));
        TwoBoneIKConstraint leftHandRig = leftHand.AddComponent<TwoBoneIKConstraint>();
        // The left-hand IK starts with no influence.
        leftHandRig.weight = 0;
        GameObject hud = Make("HUD", root);
        hud.AddComponent<MaterialOverrider>();
        Material uiMaterial = new Material { name = "UI" };
        Image marker = Make("Marker", hud.transform).AddComponent<Image>();
        Image grapInfo = Make("GrapInfo", hud.transform).AddComponent<Image>();
        Image releaseInfo = Make("ReleaseInfo", hud.transform).AddComponent<Image>();
        // The three HUD images share one material instance.
        marker.material = grapInfo.material = releaseInfo.material = uiMaterial;
        AudioSource audio = gamePlayer.AddComponent<AudioSource>();

        GameManager gameManager = gamePlayer.AddComponent<GameManager>();
        gameManager.fpc = gamePlayer.AddComponent<FirstPersonController>();
        InputManager input = gamePlayer.AddComponent<InputManager>();
        // GameManager and InputManager get the same AnimationManager.
        gameManager.animationManager = input.animationManager = gamePlayer.AddComponent<AnimationManager>();
        gameManager.animationManager.anim = gamePlayer.AddComponent<Animator>();

        GrapplingHook hook = gameManager.grapplingHook = gamePlayer.AddComponent<GrapplingHook>();
        hook.playerCamera = cam;
        // Both masks are 1 << 6 = 64, so only the grapple layer is hit.
        hook.grappleLayer = hook.grappleSurfaceLayer = 1 << GrappleLayer;
        hook.rope = rope;
        hook.hookPoint = tip;
        hook.clientPoint = Make("ClientPoint", root, new Vector3(0.3f, 1.3f, 0.3f)).transform;
        hook.clientRope = Make("ClientRope", root).transform;
        hook.normalRopeScale = new Vector3(0.05f, 0.05f, 1);
        hook.grapInfo = grapInfo.gameObject;
        hook.releaseInfo = releaseInfo.gameObject;
        hook.gunVfx = gunVfx;
        hook.spawnPrefab = hookSpike;
        hook.leftHandRig = leftHandRig;
        hook.leftHandFPos = leftHand.AddComponent<FollowPos>();
        hook.isActive = true;
        hook.audioSource = audio;
        hook.hookSound = new AudioClip { name = "Hook" };

        SmoothLookAt smoothLook = gameManager.smoothLook = gamePlayer.AddComponent<SmoothLookAt>();
        // target and roop both point at the rope transform.
        smoothLook.target = smoothLook.roop = rope;
        smoothLook.cam = camObject.transform;
        smoothLook.rFpos = Make("RightHand", root, new Vector3(0.3f, 1.2f, 0.3f)).AddComponent<FollowPos>();
        smoothLook.defPos = Make("RightHandRest", root, new Vector3(0.3f, 1.2f, 0.3f)).transform;

        gameManager.vaulting = gamePlayer.AddComponent<Vaulting>();
        // 1 << 7 = 128, so only the vault layer is used.
        gameManager.vaulting.vaultLayer = 1 << VaultLayer;
        BoxClimber climber = gameManager.climber = gamePlayer.AddComponent<BoxClimber>();
        climber.cameraTransform = camObject.transform;
        climber.playerRb = rb;
        climber.manager = gameManager;
        gamePlayer.AddComponent<TransformWASD>().cameraTransform = camObject.transform;
        weapon.AddComponent<GunSway>().weaponTransform = weapon.transform;
        gamePlayer.AddComponent<NoClipMode>().cameraTransform = camObject.transform;

        RopeSpawner ropeSpawner = gamePlayer.AddComponent<RopeSpawner>();
        ropeSpawner.spawnPrefab = chain;
        ropeSpawner.mainCam = cam;
        ropeSpawner.ropeSpawnClip = new AudioClip { name = "Rope" };
        ropeSpawner.audioSource = audio;

        pingSystem pings = gamePlayer.AddComponent<pingSystem>();
        pings.objectPrefab = ping;
        pings.playerCamera = cam;
        // 1 | 64 = 65, so pings hit the Default layer and the grapple layer.
        pings.layerMask = 1 | 1 << GrappleLayer;

        WallMarkerColor wallMarker = gamePlayer.AddComponent<WallMarkerColor>();
        wallMarker.playerCamera = cam;
        wallMarker.wallLayer = 1 << GrappleLayer;
        // 1 << 8 = 256, the custom wall layer.
        wallMarker.customWallLayer = 1 << CustomWallLayer;
        wallMarker.markerImage = marker;

        // The tools share the left button or E with the scripts above, so they start disabled.
        ObjectPlacementSystem placement = gamePlayer.AddComponent<ObjectPlacementSystem>();
        placement.cameraTransform = camObject.transform;
        placement.previewValidPrefab = previewValid;
        placement.previewInvalidPrefab = previewInvalid;
        placement.placedPrefab = placed;
        placement.placementMask = 1 | 1 << GrappleLayer;
        // Started again only by the enable command in Run.
        placement.enabled = false;

        PlacamentSystemForJump jumpPlacement = gamePlayer.AddComponent<PlacamentSystemForJump>();
        jumpPlacement.cameraTransform = camObject.transform;
        jumpPlacement.previewValidPrefab = previewValid;
        jumpPlacement.previewInvalidPrefab = previewInvalid;
        jumpPlacement.placedPrefab = jumpPlatform;
        jumpPlacement.placementMask = 1 | 1 << GrappleLayer;
        jumpPlacement.enabled = false;

        GrappleBoxNetworked boxGun = gamePlayer.AddComponent<GrappleBoxNetworked>();
        boxGun.weaponTip = tip;
        boxGun.playerCamera = cam;
        boxGun.boxPrefab = grappleBox;
        boxGun.validMarkerPrefab = previewValid;
        boxGun.invalidMarkerPrefab = previewInvalid;
        // The box gun hits only the grapple layer (64), unlike the placement tools, which also hit
        // Default.
        boxGun.hitMask = 1 << GrappleLayer;
        boxGun.manager = gameManager;
        boxGun.enabled = false;

        MizrakAtici spearThrower = gamePlayer.AddComponent<MizrakAtici>();
        spearThrower.cameraTransform = camObject.transform;
        spearThrower.spawnPoint = tip;
        spearThrower.mizrakPrefab = spear;
        spearThrower.previewValidPrefab = previewValid;
        spearThrower.previewInvalidPrefab = previewInvalid;
        spearThrower.duvarLayer = 1 << GrappleLayer;
        spearThrower.enabled = false;

        PlayerController ivy = gamePlayer.AddComponent<PlayerController>();
        ivy.ivyCaster = gamePlayer.AddComponent<IvyCaster>();
        ivy.trIvy = Make("IvyPoint", root, new Vector3(0, 1, 1)).transform;
        // Starts disabled like the tools above.
        ivy.enabled = false;

        RopeShooter ropeShooter = gamePlayer.AddComponent<RopeShooter>();
        ropeShooter.playerCamera = cam;
        ropeShooter.player = root;
        ropeShooter.ropePrefab = shotRope;
        ropeShooter.enabled = false;
    }

    /// <summary>
    /// Builds what both scenes share: a 200 by 200 ground whose top face is at y 0 (centre -0.5,
    /// height 1), a main camera with the MainCamera tag, and a spawn-point parent with two slots 4
    /// apart. It returns that parent.
    /// </summary>
    static GameObject Scenery(string spawnPointsName, Vector3 cameraPosition)
    {
        Box(Make("Ground", null, new Vector3(0, -0.5f, 0)), new Vector3(200, 1, 200));
        GameObject cam = Make("Main Camera", null, cameraPosition);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        GameObject points = Make(spawnPointsName);
        Make("Slot1", points.transform, new Vector3(-2, 0, 0));
        Make("Slot2", points.transform, new Vector3(2, 0, 0));
        return points;
    }

    public static void BuildLobby()
    {
        GameObject points = Scenery("LobbySpawnPoints", new Vector3(2, 2, -6));
        GameObject networkManager = Make("NetworkManager");
        MyNetworkManager m = networkManager.AddComponent<MyNetworkManager>();
        m.lobbyPlayerPrefab = lobbyPlayer;
        m.gamePlayerPrefab = gamePlayer;
        // The two lobby slots in child order: Slot1 at x -2, then Slot2 at x 2.
        m.lobbySpawnTransforms = new List<Transform> { points.transform.GetChild(0), points.transform.GetChild(1) };
        networkManager.AddComponent<DebugFunction>();
    }

    /// <summary>
    /// Builds the game scene: the shared scenery, a trigger zone where ropes cannot be spawned, a
    /// grapple wall, and props south of the spawn slots.
    /// </summary>
    public static void BuildDesign()
    {
        Scenery("DesignSpawnPoints", new Vector3(2, 10, -10));
        // The zone is centred 2 up and is 4 tall, so it spans y 0 to 4 and 3 either side of (0,
        // 30).
        GameObject zone = Make("NoRopeZone", null, new Vector3(0, 2, 30));
        Box(zone, new Vector3(6, 4, 6), true);
        zone.AddComponent<PlayerState>();
        zone.AddComponent<ColliderGizmoDrawer>();
        // A 10 by 10 wall, 1 thick, on the grapple layer, centred 12 ahead. Its base is at y 0.
        Box(Make("GrappleWall", null, new Vector3(0, 5, 12), GrappleLayer), new Vector3(10, 10, 1));

        // South of the slots: the props a player walks to.
        Box(Make("VaultLedge", null, new Vector3(-2, 0.5f, -3), VaultLayer), new Vector3(2, 1, 1), true);
        Box(Make("Water", null, new Vector3(0, 0.5f, -6), WaterLayer), new Vector3(12, 1, 2), true);
        Box(Make("CustomWall", null, new Vector3(-6, 1.5f, -4), CustomWallLayer), new Vector3(0.5f, 3, 4));

        GameObject fan = Make("Fan", null, new Vector3(6, 1, -4));
        Box(fan, new Vector3(2, 2, 2), true);
        fan.AddComponent<Fan>().fanMesh = Make("Blades", fan.transform).transform;
        // Carries a NetworkIdentity, so the spawn of scene objects after loading gives it a netId.
        Networked("AxePendulum").AddComponent<AxePendulum>().transform.position = new Vector3(6, 4, -8);
        Make("Spinner", null, new Vector3(-6, 1, -8)).AddComponent<SelfRotation>().Speed = 90;
        GameObject whip = Make("Whip", null, new Vector3(-4, 1, -10));
        // Three vertices along x, one unit apart.
        whip.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.right * 2 } };
        whip.AddComponent<MeshWhipEffect>();

        Ladder ladder = Make("Ladder", null, new Vector3(4, 0, -10)).AddComponent<Ladder>();
        ladder.door = Make("Door", ladder.transform, new Vector3(0, 1, 0)).transform;
        ladder.ladder = Make("Steps", ladder.transform, new Vector3(0, 1, 0)).transform;
        Box(ladder.ladder.gameObject, new Vector3(0.5f, 0.2f, 0.1f));
        ladder.rb = ladder.ladder.gameObject.AddComponent<Rigidbody>();
        // Kinematic, so the steps move only under code and not under physics.
        ladder.rb.isKinematic = true;

        HookSpikeOffline spike = Make("HookSpikeOffline", null, new Vector3(-4, 3, -6)).AddComponent<HookSpikeOffline>();
        spike.startpoint = Make("StartPoint", spike.transform).transform;
        spike.windFloat = spike.startpoint.gameObject.AddComponent<WindFloat>();
        // Starts disabled, as on the networked spike.
        spike.windFloat.enabled = false;
    }
}
