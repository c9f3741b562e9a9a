/*
 * Plays the whole game through the Host helper: each fact boots a session, feeds frames of held
 * keys, mouse buttons, look angles and axis values as text lines such as "Mouse0 *2" or "look 90
 * 0", then checks positions, physics state, animator bools and spawned objects. Play gathers the
 * shared steps: Game boots two players in the Design scene, Wall adds box colliders to aim at, and
 * Near compares vectors within a tolerance. Time, Input, Application and the network tables are
 * static, so every fact shares one global state, and facts run one at a time.
 */
using System;
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the start's game and plays it through the host's input lines.
static class Play
{
    public static GameObject Local => NetworkClient.localPlayer.gameObject;
    /// <summary>
    /// Single throws unless exactly one GameManager other than the local one exists, so this needs
    /// the second player that "join" adds.
    /// </summary>
    public static GameObject Other => UnityEngine.Object.FindObjectsOfType<GameManager>().Select(m => m.gameObject).Single(p => p != Local);
    /// <summary>
    /// First throws when no match exists.
    /// </summary>
    public static T Of<T>(GameObject player) => player.GetComponentsInChildren<T>().First();

    // Two players in the Design scene, the host's at (-2,0,0) and the other at (2,0,0).
    public static GameObject Game(bool join = true)
    {
        // Without "join" only the host's player exists and Other cannot be used; facts that call
        // Game more than once rely on the new boot to start their later sections over.
        Host.Boot();
        Host.Run(join ? "join" : "");
        Host.Run("startgame");
        Host.Run("*10");
        return Local;
    }

    /// <summary>
    /// The default is the grapple layer; the steep-surface fact and the swimmer pass 0, and the
    /// wall marker fact passes Host.CustomWallLayer to get a red marker.
    /// </summary>
    public static GameObject Wall(Vector3 position, Vector3 size, int layer = Host.GrappleLayer)
    {
        GameObject wall = new GameObject("TestWall") { layer = layer };
        wall.transform.position = position;
        wall.AddComponent<BoxCollider>().size = size;
        return wall;
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        // Compares by Euclidean distance, strictly below the tolerance, so with 0.01 a miss of
        // 0.0099 on one axis passes and a miss of 0.01 fails.
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
    }
}

public class GameTests
{
    [Serializable]
    public class Item
    {
        public string name;
        public int count;
    }

    [Fact]
    public void JsonArraysTravelAsItemsPlainAndPretty()
    {
        Item[] items = { new Item { name = "rope", count = 2 }, new Item { name = "hook", count = 1 } };

        // The expected plain string shows the array wrapped in an object under "Items", with the
        // items and their fields (name, count) kept in order.
        string plain = JsonUtilityArrays.ToJson(items);
        string pretty = JsonUtilityArrays.ToJson(items, true);

        Assert.Equal("{\"Items\":[{\"name\":\"rope\",\"count\":2},{\"name\":\"hook\",\"count\":1}]}", plain);
        Assert.Contains("\n", pretty);
        foreach (string json in new[] { plain, pretty })
        {
            // Both the compact and the indented text must read back to the same two items in
            // order.
            Item[] back = JsonUtilityArrays.FromJson<Item>(json);
            Assert.Equal(new[] { "rope", "hook" }, Array.ConvertAll(back, i => i.name));
            Assert.Equal(new[] { 2, 1 }, Array.ConvertAll(back, i => i.count));
        }
    }

    [Fact]
    public void HostAndClientTakeLobbySlotsThenStartGameMovesThemToDesign()
    {
        Host.Boot();
        Host.Run("join");
        // Each slot is found through its LobbyFollowPos and measured at the root: the host's slot
        // is at x = -2, the joined client's at x = 2.
        var lobby = UnityEngine.Object.FindObjectsOfType<LobbyFollowPos>().Select(f => f.transform.root).ToList();
        Assert.Equal(new[] { -2f, 2f }, lobby.Select(p => p.position.x));

        Host.Run("startgame");
        Host.Run("");

        Assert.Equal("Design", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<LobbyFollowPos>());
        Play.Near(new Vector3(-2, 0, 0), Play.Local.transform.position);
        Play.Near(new Vector3(2, 0, 0), Play.Other.transform.position);
        Assert.False(Play.Of<RopeSpawner>(Play.Other).isLocalPlayer);
    }

    [Fact]
    public void FullLobbyGivesNoPlayerAndALeavingPlayerFreesItsSlot()
    {
        MyNetworkManager manager = Host.Boot();
        Host.Run("join");
        // A third connection finds both slots taken and gets no player object, so its identity
        // stays null.
        NetworkConnectionToClient third = manager.ConnectClient();
        Assert.Null(third.identity);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<LobbyFollowPos>().Length);

        // After "leave" only the host's slot is in use, and the next connection fills the freed
        // slot at x = 2.
        Host.Run("leave");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<LobbyFollowPos>());
        manager.ConnectClient();
        Assert.Equal(2f, UnityEngine.Object.FindObjectsOfType<LobbyFollowPos>().Last().transform.root.position.x);
    }

    [Fact]
    public void GrapplingHookCastsPullsAndReleases()
    {
        GameObject player = Play.Game();
        GrapplingHook hook = Play.Of<GrapplingHook>(player);

        // Holding Mouse0 for two frames casts the hook; the rope's z scale is checked within a
        // band rather than at one value.
        Host.Run("Mouse0 *2");
        Assert.True(hook.isGrappling);
        Assert.True(Play.Of<Animator>(player).bools["isPull"]);
        Assert.Equal("Hook", Play.Of<AudioSource>(player).played.Single().name);
        Assert.InRange(hook.rope.localScale.z, 10.4f, 10.6f);

        // Forty more frames of holding pull the player from z = 0 past z = 1.
        Host.Run("Mouse0 *40");
        Assert.True(player.transform.position.z > 1);

        // Two frames without Mouse0 pass before the hook counts as released and the rope is
        // collapsed to zero scale.
        Host.Run("");
        Host.Run("");
        Assert.False(hook.isGrappling);
        Assert.Equal(Vector3.zero, hook.rope.localScale);
    }

    [Fact]
    public void GrapplingHookPullsAHookedRigidbodyByServerForceAndMovesAKinematicOneToThePlayer()
    {
        GameObject player = Play.Game();
        // The crate sits 8 ahead of the host at y 1.5 with gravity off, so only the hook's pull
        // moves it.
        GameObject crate = Play.Wall(new Vector3(-2, 1.5f, 8), Vector3.one);
        crate.AddComponent<NetworkIdentity>();
        Rigidbody crateRb = crate.AddComponent<Rigidbody>();
        crateRb.useGravity = false;
        NetworkServer.Spawn(crate);

        Host.Run("Mouse0 *10");

        // A dynamic crate is pulled toward the player, with negative z velocity, while the player
        // stays at z = 0 to two decimals.
        Assert.True(crateRb.linearVelocity.z < 0);
        Assert.Equal(0, player.transform.position.z, 2);

        Host.Run("*2");
        // The crate is made kinematic and put back, and the player's facing reset, because the
        // first pull may have turned the body toward it; a kinematic crate is moved directly, so
        // its position shows the pull.
        crateRb.isKinematic = true;
        crate.transform.position = new Vector3(-2, 1.5f, 8);
        player.transform.rotation = Quaternion.identity;
        Host.Run("Mouse0 *10");

        Assert.True(crate.transform.position.z < 7.5f);
    }

    [Fact]
    public void GrapplingHookGrabsASurfaceWithFAndLetsGoWithSpaceOrF()
    {
        GameObject player = Play.Game();
        // The wall's front face is at z = 1.25 (1.5 minus half of 0.5), within reach, so the grab
        // prompt shows after one frame.
        Play.Wall(new Vector3(-2, 1.5f, 1.5f), new Vector3(4, 3, 0.5f));
        GrapplingHook hook = Play.Of<GrapplingHook>(player);
        Host.Run("");
        Assert.True(hook.grapInfo.activeSelf);

        // F is held for one frame and released, giving one key-down edge; Input reports a press
        // only when the key was up the frame before.
        Host.Run("F");
        Host.Run("");

        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        // The left hand's IK target is snapped to the spike's first child.
        Play.Near(GameObject.Find("HookSpike(Clone)").transform.GetChild(0).position, hook.leftHandFPos.transform.position);
        Assert.Equal(1, hook.leftHandRig.weight);
        Assert.True(hook.releaseInfo.activeSelf);
        Assert.True(Play.Of<Animator>(player).bools["isGrab"]);

        // Space lets go; on the ground this leaves no upward speed, unlike
        // LettingGoOfAGrabInTheAirJumpsOff.
        Host.Run("Space");
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(0, hook.leftHandRig.weight);
        Assert.Equal(0, player.GetComponent<Rigidbody>().linearVelocity.y, 1);

        // F grabs again and turns Vaulting off for the grab; after an empty frame a second F press
        // lets go and turns it back on, so F toggles.
        Host.Run("F");
        Assert.False(Play.Of<Vaulting>(player).enabled);
        Host.Run("");
        Host.Run("F");
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Play.Of<Vaulting>(player).enabled);
        Assert.False(Play.Of<SmoothLookAt>(player).isGrap);
    }

    [Fact]
    public void LettingGoOfAGrabInTheAirJumpsOff()
    {
        GameObject player = Play.Game();
        // The wall is raised to y 4.5 and the player set at y 3, so the grab happens off the
        // ground.
        Play.Wall(new Vector3(-2, 4.5f, 1.5f), new Vector3(4, 3, 0.5f));
        player.transform.position = new Vector3(-2, 3, 0);
        Host.Run("F");
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);

        // Letting go in the air jumps off: the body leaves the ground with more than 5 upward.
        Host.Run("Space");

        Assert.False(Play.Of<FirstPersonController>(player).isGrounded);
        Assert.True(player.GetComponent<Rigidbody>().linearVelocity.y > 5);
    }

    [Fact]
    public void RopeTiesTwoPlayersShortensWithEAndResets()
    {
        GameObject player = Play.Game();
        // Sixty frames of look 90 0 turn the host to face +x, where the other player stands at x =
        // 2.
        Host.Run("look 90 0 *60");

        Host.Run("E");
        Host.Run("");

        // Exactly one chain must exist, with the host as player1.
        ChainSphere chain = UnityEngine.Object.FindObjectsOfType<ChainSphere>().Single();
        Assert.Equal(player.transform, chain.player1);
        Assert.Equal(Play.Other.transform, chain.player2);
        // The joint lives on the other player and connects to the host's body.
        SpringJoint joint = Play.Other.GetComponent<SpringJoint>();
        Assert.Equal(player.GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.True(chain.rope.enabled);
        Assert.Equal(player.transform, chain.connection2.transformSettings.transform);
        Assert.Equal("Rope", Play.Of<AudioSource>(player).played.Last().name);
        // The cube spans the 4 between x = -2 and x = 2 and sits at their midpoint, the origin.
        Assert.Equal(4, chain.cube.localScale.z, 2);
        Play.Near(Vector3.zero, chain.cube.position);
        Assert.Equal(1 - 2 / 3f, chain.ropeMaterial.color.g, 2);

        // Holding E for 100 frames shortens the rope until it stops at 2; the joint's maxDistance
        // follows it, and the players end up no farther apart than that.
        Host.Run("E *100");
        Assert.Equal(2, chain.ropeLength);
        Assert.Equal(2, joint.maxDistance);
        Assert.InRange(Vector3.Distance(player.transform.position, Play.Other.transform.position), 0, 2);
        Host.Run("");
        Host.Run("");
        Assert.Equal(5, joint.maxDistance);
    }

    [Fact]
    public void RopeIsRefusedForATiedPairNoTargetAndInsideANoRopeZone()
    {
        Play.Game();
        Host.Run("look 90 0 *60");
        // E, an empty frame, then E again make two separate presses; the second must not add a
        // chain for a pair already tied.
        Host.Run("E");
        Host.Run("");
        Host.Run("E");
        Host.Run("");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ChainSphere>());

        // Facing 270 looks toward -x, away from the other player, so E finds no one to tie.
        Play.Game();
        Host.Run("look 270 0 *60");
        Host.Run("E");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChainSphere>());

        Play.Game();
        // The NoRopeZone is moved onto the host, which clears canSpawnRope and blocks E.
        GameObject.Find("NoRopeZone").transform.position = new Vector3(-2, 1, 0);
        Host.Run("look 90 0 *60");
        Host.Run("E");
        Assert.False(GameObject.Find("NoRopeZone").GetComponent<PlayerState>().canSpawnRope);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChainSphere>());
        // Moving the zone far away and running one frame restores the flag before E works again.
        GameObject.Find("NoRopeZone").transform.position = new Vector3(0, 2, 30);
        Host.Run("");
        Host.Run("E");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ChainSphere>());
    }

    [Fact]
    public void JumpPlatformLaunchesThePlayerAndEveryoneChainedToThem()
    {
        GameObject player = Play.Game();
        Host.Run("look 90 0 *60");
        Host.Run("E");
        Host.Run("");
        ChainSphere chain = UnityEngine.Object.FindObjectsOfType<ChainSphere>().Single();
        // A platform from the jump placer's prefab is spawned right under the host at (-2, 0, 0).
        GameObject platform = UnityEngine.Object.Instantiate(Play.Of<PlacamentSystemForJump>(player).placedPrefab, new Vector3(-2, 0, 0), Quaternion.identity);
        NetworkServer.Spawn(platform);

        Host.Run("");

        // Both the host and the chained player are launched at 10 upward; the rope is let out to
        // 1000 for the launch and is back at 10 within 100 frames.
        Assert.Equal(10, player.GetComponent<Rigidbody>().linearVelocity.y, 3);
        Assert.Equal(10, Play.Other.GetComponent<Rigidbody>().linearVelocity.y, 3);
        Assert.Equal(1000, chain.ropeLength);
        Host.Run("*100");
        Assert.Equal(10, chain.ropeLength);
    }

    [Fact]
    public void JumpPlatformWaitsOutItsCooldownAndLeavesUnchainedPlayers()
    {
        GameObject player = Play.Game();
        GameObject platform = UnityEngine.Object.Instantiate(Play.Of<PlacamentSystemForJump>(player).placedPrefab, new Vector3(-2, 0, 0), Quaternion.identity);
        NetworkServer.Spawn(platform);
        Host.Run("");
        Rigidbody other = Play.Other.GetComponent<Rigidbody>();
        // The other player is not chained, so the host's launch leaves it still.
        Assert.Equal(0, other.linearVelocity.y, 1);

        // Moved under the other player at once, the platform does nothing yet because of its
        // cooldown.
        platform.transform.position = new Vector3(2, 0, 0);
        Host.Run("");
        Assert.Equal(0, other.linearVelocity.y, 1);

        // Parked away for 100 frames, two seconds at 0.02 s a frame, the platform outlasts its
        // cooldown and then launches the other player at 10.
        platform.transform.position = new Vector3(0, 0, 20);
        Host.Run("*100");
        platform.transform.position = new Vector3(2, 0, 0);
        Host.Run("");
        Assert.Equal(10, other.linearVelocity.y, 3);
    }

    [Fact]
    public void BoxClimberAttachesClimbsAndDetachesWithAPush()
    {
        GameObject player = Play.Game();
        Animator anim = Play.Of<Animator>(player);
        // Stretched to 6 along z, the box reaches from z 0.5 to 6.5 in front of the host.
        GameObject box = UnityEngine.Object.Instantiate(Play.Of<GrappleBoxNetworked>(player).boxPrefab, new Vector3(-2, 2.3f, 3.5f), Quaternion.identity);
        box.transform.localScale = new Vector3(1, 1, 6);

        Host.Run("E");
        Host.Run("*60");
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        Play.Near(new Vector3(-2, 3.3f, 1.1f), player.transform.position, 0.06f);
        Assert.True(anim.bools["climbStop"]);

        // Ten frames of W move the climber 0.6 along z, from 1.1 to 1.7: 0.06 a frame, or 3 units
        // a second at 0.02 s a frame.
        Host.Run("W *10");
        Play.Near(new Vector3(-2, 3.3f, 1.7f), player.transform.position, 0.06f);
        Assert.True(anim.bools["climbForward"]);
        Host.Run("S");
        Assert.True(anim.bools["climbBack"]);

        // F drops off with an upward push of 5 and clears the climb bools.
        Host.Run("F");
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(5, player.GetComponent<Rigidbody>().linearVelocity.y, 3);
        Assert.False(anim.bools["climbBack"]);
    }

    [Fact]
    public void VaultingLiftsAndClimbsOnAVaultTriggerAndWaterPlaysSwim()
    {
        GameObject player = Play.Game();
        // Half a unit below the VaultLedge is inside its trigger, which starts the WallClimb state
        // on the next frame.
        player.transform.position = GameObject.Find("VaultLedge").transform.position - new Vector3(0, 0.5f, 0);

        Host.Run("");
        Assert.Equal("WallClimb", Play.Of<Animator>(player).state);
        // Thirty-four frames carry the climb to (-2, 3, -2), within 0.2.
        Host.Run("*34");
        Play.Near(new Vector3(-2, 3, -2), player.transform.position, 0.2f);

        player = Play.Game();
        // (-2, 0, -6) is in water: the state becomes swim and the body stays at y 0.
        player.transform.position = new Vector3(-2, 0, -6);
        Host.Run("");
        Assert.Equal("swim", Play.Of<Animator>(player).state);
        Assert.Equal(0, player.transform.position.y, 1);

        // A manager set in the inspector on another object is kept.
        GameObject swimmer = Play.Wall(new Vector3(2, 0.5f, -6), Vector3.one, 0);
        swimmer.AddComponent<Rigidbody>();
        swimmer.AddComponent<Vaulting>().manager = Play.Other.GetComponent<GameManager>();
        Host.Run("");
        Assert.Equal("swim", Play.Of<Animator>(Play.Other).state);
    }

    [Fact]
    public void MovementPushesThePlayerAlongTheCameraHeading()
    {
        GameObject player = Play.Game();
        Host.Run("look 90 0 *60");

        // After turning to +x, W moves the host along x while z stays 0, so W follows the camera's
        // heading, not the world's forward.
        Host.Run("W *100");

        Assert.True(player.transform.position.x > -1.5f);
        Assert.Equal(0, player.transform.position.z, 2);
    }

    [Fact]
    public void MovementSpeedSettlesToGroundedOrAirborneValues()
    {
        GameObject player = Play.Game();
        TransformWASD wasd = Play.Of<TransformWASD>(player);
        // On the ground, 200 frames settle both speed and forceMultiplier at 5.
        Host.Run("*200");
        Assert.Equal(5, wasd.speed, 1);
        Assert.Equal(5, wasd.forceMultiplier, 1);

        // Placed at y 100, the body is still falling through the next 150 frames, and the two
        // values settle at the airborne 25 and 20.
        player.transform.position = new Vector3(-2, 100, 0);
        Host.Run("*150");
        Assert.False(wasd.isGrounded);
        Assert.Equal(25, wasd.speed, 1);
        Assert.Equal(20, wasd.forceMultiplier, 1);
    }

    [Fact]
    public void InputSetsDirectionAndSprintBoolsAndZTogglesTheSyncedSlide()
    {
        GameObject player = Play.Game();
        Animator anim = Play.Of<Animator>(player);

        // Keys listed on one line are held together for that frame.
        Host.Run("W D LeftShift");
        Assert.True(anim.bools["forward"] && anim.bools["right"] && anim.bools["sprint"]);
        Assert.False(anim.bools["back"] || anim.bools["left"]);
        // An axis value set by name is read before the keys, so Horizontal=-1 counts as left;
        // LeftShift is no longer listed, and sprint is off.
        Host.Run("Horizontal=-1");
        Assert.True(anim.bools["left"]);
        Assert.False(anim.bools["sprint"]);

        FirstPersonController fpc = Play.Of<FirstPersonController>(player);
        // Z, an empty frame, then Z again make two presses, turning the synced slide on and then
        // off.
        Host.Run("Z");
        Assert.True(fpc.isSlide);
        Host.Run("");
        Host.Run("Z");
        Assert.False(fpc.isSlide);
    }

    [Fact]
    public void BodyTurnsToTheCameraHeadingOrTowardTheGrappleTarget()
    {
        GameObject player = Play.Game();
        SmoothLookAt look = Play.Of<SmoothLookAt>(player);
        // After 100 frames of look 90 0, the body's yaw reads 90 to the nearest degree, and the
        // hand target rests at defPos.
        Host.Run("look 90 0 *100");
        Assert.Equal(90, player.transform.rotation.eulerAngles.y, 0);
        Assert.Equal(look.defPos, look.rFpos.pos);

        Host.Run("look 0 0 *100");
        // While grappling, the angle between the body's forward and the grapple target shrinks
        // over five more frames, and the hand target switches to roop.
        Host.Run("Mouse0 *2");
        float before = Vector3.Angle(player.transform.forward, look.target.position - player.transform.position);
        Host.Run("Mouse0 *5");
        Assert.True(Vector3.Angle(player.transform.forward, look.target.position - player.transform.position) < before);
        Assert.Equal(look.roop, look.rFpos.pos);
    }

    [Fact]
    public void NoClipFliesWithGravityOffAndNTurnsItBack()
    {
        GameObject player = Play.Game();
        Rigidbody rb = player.GetComponent<Rigidbody>();

        // N makes the body kinematic and turns off its gravity.
        Host.Run("N");
        Assert.True(rb.isKinematic);
        Assert.False(rb.useGravity);
        // Fifty frames of W move it 10 along z: 0.2 a frame, or 10 units a second, within 0.05.
        Host.Run("W *50");
        Play.Near(new Vector3(-2, 0, 10), player.transform.position, 0.05f);

        Host.Run("N");
        Assert.False(rb.isKinematic);
        Assert.True(rb.useGravity);
    }

    [Fact]
    public void ObjectPlacementPreviewsAndPlacesOnFlatGround()
    {
        Play.Game();
        // With ObjectPlacementSystem enabled and the view pitched 45° down from a height of 1.6,
        // the ray meets the ground 1.6 / tan 45° = 1.6 ahead.
        Host.Run("enable ObjectPlacementSystem look 0 45 *2");
        Play.Near(new Vector3(-2, 0, 1.6f), GameObject.Find("PreviewValid(Clone)").transform.position);

        Host.Run("Mouse0");

        GameObject placed = GameObject.Find("PlacedObject(Clone)");
        Play.Near(new Vector3(-2, 0, 1.6f), placed.transform.position);
        // The placed object is tilted 15° about x.
        Assert.Equal(15, placed.transform.rotation.eulerAngles.x, 1);
        // A nonzero netId shows the server spawned it.
        Assert.NotEqual(0u, placed.GetComponent<NetworkIdentity>().netId);
    }

    [Fact]
    public void ObjectPlacementRefusesASteepSurface()
    {
        Play.Game();
        // A vertical face 2.75 ahead on layer 0 is too steep, so only the invalid preview appears
        // and the click places nothing.
        Play.Wall(new Vector3(-2, 1.5f, 3), new Vector3(4, 3, 0.5f), 0);
        Host.Run("enable ObjectPlacementSystem *2");
        Assert.Null(GameObject.Find("PreviewValid(Clone)"));
        Assert.NotNull(GameObject.Find("PreviewInvalid(Clone)"));

        Host.Run("Mouse0");

        Assert.Null(GameObject.Find("PlacedObject(Clone)"));
    }

    [Fact]
    public void JumpPlatformPlacementPlacesALevelJumpPlatform()
    {
        Play.Game();
        Host.Run("enable PlacamentSystemForJump look 0 45 *2");

        Host.Run("Mouse0");

        GameObject placed = GameObject.Find("JumpPlatform(Clone)");
        Play.Near(new Vector3(-2, 0, 1.6f), placed.transform.position);
        // Unlike the general placer, the jump platform is placed level, with no tilt about x.
        Assert.Equal(0, placed.transform.rotation.eulerAngles.x, 1);
        Assert.NotNull(placed.GetComponent<JumpPlatform>());
    }

    [Fact]
    public void GrappleBoxSpansFromTheWeaponTipToTheWallWhenGrounded()
    {
        GameObject player = Play.Game();
        // The wall is 100 tall and 0.5 thick at z 5, so its front face is at 4.75 and an eye-level
        // ray at y 1.6 hits (-2, 1.6, 4.75).
        Play.Wall(new Vector3(-2, 50, 5), new Vector3(4, 100, 0.5f));
        Host.Run("enable GrappleBoxNetworked *2");
        Play.Near(new Vector3(-2, 1.6f, 4.75f), GameObject.Find("PreviewValid(Clone)").transform.position);
        Vector3 tip = Play.Of<GrappleBoxNetworked>(player).weaponTip.position;

        Host.Run("Mouse0");

        GameObject box = GameObject.Find("GrappleBox(Clone)");
        Assert.True(box.CompareTag("ClimbableBox"));
        // The box runs from the weapon tip to the hit: its z scale equals their distance and its
        // centre is their midpoint.
        Assert.Equal(Vector3.Distance(tip, new Vector3(-2, 1.6f, 4.75f)), box.transform.localScale.z, 2);
        Play.Near((tip + new Vector3(-2, 1.6f, 4.75f)) / 2, box.transform.position);
    }

    [Fact]
    public void GrappleBoxMarksInvalidAndShootsNothingInTheAir()
    {
        GameObject player = Play.Game();
        Play.Wall(new Vector3(-2, 50, 5), new Vector3(4, 100, 0.5f));
        // At y 60 the host is in the air though still facing the tall wall, so the preview is
        // invalid and the click shoots no box.
        player.transform.position = new Vector3(-2, 60, 0);
        Host.Run("enable GrappleBoxNetworked *2");
        Assert.Null(GameObject.Find("PreviewValid(Clone)"));
        Assert.NotNull(GameObject.Find("PreviewInvalid(Clone)"));

        Host.Run("Mouse0");

        Assert.Null(GameObject.Find("GrappleBox(Clone)"));
    }

    [Fact]
    public void SpearFliesIntoTheAimedWall()
    {
        Play.Game();
        Host.Run("enable MizrakAtici *2");
        // The aimed point (-2, 1.6, 11.5) is on the scene's wall, straight ahead at eye level.
        Play.Near(new Vector3(-2, 1.6f, 11.5f), GameObject.Find("PreviewValid(Clone)").transform.position);

        Host.Run("Mouse0");
        Transform spear = GameObject.Find("Spear(Clone)").transform;
        // Right after the click the spear is still short of the wall; 15 frames later it rests at
        // the hit point, pointing along +z.
        Assert.True(spear.position.z < 11);
        Host.Run("*15");

        Play.Near(new Vector3(-2, 1.6f, 11.5f), spear.position);
        Play.Near(Vector3.forward, spear.forward);
    }

    [Fact]
    public void PingMarksWhereTheCameraLooks()
    {
        Play.Game();
        // Pitched 30° down from a height of 1.6, the ray meets the ground 1.6 / tan 30° ≈ 1.6 ×
        // 1.7321 ≈ 2.77 ahead.
        Host.Run("look 0 30 *2");

        Host.Run("Mouse2");

        GameObject ping = GameObject.Find("PingMarker(Clone)");
        Play.Near(new Vector3(-2, 0, 1.6f * 1.7321f), ping.transform.position);
        // The marker's forward follows the ground's normal, straight up.
        Play.Near(Vector3.up, ping.transform.forward);
    }

    [Fact]
    public void WallMarkerIsGreenOnAWallRedOnACustomWallAndFadedElsewhere()
    {
        GameObject player = Play.Game();
        UnityEngine.UI.Image marker = Play.Of<WallMarkerColor>(player).markerImage;
        Host.Run("");
        Assert.Equal(Color.green, marker.color);
        // On the wall 11.5 ahead the marker grows with distance: 50 × (1 + 11.5 / 20) = 78.75.
        Assert.Equal(50 * (1 + 11.5f / 20), marker.rectTransform.sizeDelta.x, 2);

        // A custom-layer wall behind the host turns the marker red when facing 180, at the plain
        // size of 50.
        Play.Wall(new Vector3(-2, 1.5f, -5), new Vector3(4, 3, 0.5f), Host.CustomWallLayer);
        Host.Run("look 180 0");
        Assert.Equal(Color.red, marker.color);
        Assert.Equal(50, marker.rectTransform.sizeDelta.x);

        // Facing 270 hits no wall: the marker fades to white at 0.2 alpha, widens to 400 and is
        // centred.
        Host.Run("look 270 0");
        Assert.Equal(new Color(1, 1, 1, 0.2f), marker.color);
        Assert.Equal(400, marker.rectTransform.sizeDelta.x);
        Assert.Equal(0, marker.rectTransform.anchoredPosition.x);
    }

    [Fact]
    public void GunSwaysAgainstTheMouseAndBobsWhileMoving()
    {
        GameObject player = Play.Game();
        Transform weapon = Play.Of<GunSway>(player).weaponTransform;
        Vector3 rest = weapon.localPosition;

        // Holding Mouse_X at 1 for 50 frames settles the weapon 0.02 to the left of rest, against
        // the mouse.
        Host.Run("Mouse_X=1 *50");
        Play.Near(rest + new Vector3(-0.02f, 0, 0), weapon.localPosition, 0.001f);

        // Ten frames of forward input lift it more than 0.005 above rest, the start of the bob.
        Host.Run("Vertical=1 *10");
        Assert.True(weapon.localPosition.y - rest.y > 0.005f);
    }

    [Fact]
    public void HookSpikeDropsItsStartPointStartsTheWindAndIsDestroyedOnTheServer()
    {
        GameObject player = Play.Game();
        GameObject spike = UnityEngine.Object.Instantiate(Play.Of<GrapplingHook>(player).spawnPrefab, new Vector3(0, 3, 5), Quaternion.identity);
        NetworkServer.Spawn(spike);
        HookSpikeDestroy destroy = spike.GetComponent<HookSpikeDestroy>();
        HookSpikeOffline offline = UnityEngine.Object.FindObjectOfType<HookSpikeOffline>();

        Host.Run("");
        // The start point drops 2.5 below the spike, from y 3 to 0.5.
        Play.Near(new Vector3(0, 0.5f, 5), destroy.startpoint.position);
        Assert.True(destroy.windFloat.enabled);
        Play.Near(offline.transform.position - new Vector3(0, 2.5f, 0), offline.startpoint.position);
        Assert.True(offline.windFloat.enabled);

        // Still alive after 240 frames (4.8 s) and gone by 260 (5.2 s), so the spike lasts about
        // five seconds; its removal also drops it from the server's spawned table.
        Host.Run("*240");
        Assert.True(spike != null);
        Host.Run("*20");
        Assert.True(spike == null);
        Assert.DoesNotContain(destroy.netIdentity, NetworkServer.spawned.Values);
        // The offline spike is not removed by that timer.
        Assert.True(offline != null);
    }

    [Fact]
    public void LevelPropsSwingPushTurnWhipAndUnfold()
    {
        GameObject player = Play.Game();
        Ladder ladder = UnityEngine.Object.FindObjectOfType<Ladder>();
        // The ladder's door is partway through its swing, between 90° and 119°, and is at 120°
        // after 16 frames, with the body still kinematic.
        Assert.InRange(ladder.door.localEulerAngles.z, 90, 119);
        Host.Run("*16");
        Assert.Equal(120, ladder.door.localEulerAngles.z, 2);
        Assert.True(ladder.rb.isKinematic);
        // Within 51 more frames the ladder has unfolded to a y scale of 15 and the body is
        // released.
        Host.Run("*51");
        Assert.Equal(15, ladder.ladder.localScale.y);
        Assert.False(ladder.rb.isKinematic);

        // An AxePendulum added to a bare object leaves it upright, while the scene's AxePendulum
        // swings by 45° × sin(1.5 t) about z.
        GameObject offlineAxe = new GameObject("OfflineAxe");
        offlineAxe.AddComponent<AxePendulum>();
        Transform blades = UnityEngine.Object.FindObjectOfType<Fan>().fanMesh;
        Transform spinner = UnityEngine.Object.FindObjectOfType<SelfRotation>().transform;
        Vector3 bladesBefore = blades.forward, spinnerBefore = spinner.forward;
        // One unit under the fan's blades, the player is pushed upward.
        player.transform.position = blades.position - Vector3.up;

        Host.Run("*50");

        Play.Near(Quaternion.Euler(0, 0, Mathf.Sin(Time.time * 1.5f) * 45) * Vector3.up, GameObject.Find("AxePendulum").transform.up);
        Play.Near(Vector3.up, offlineAxe.transform.up);
        Assert.True(player.GetComponent<Rigidbody>().linearVelocity.y > 0.1f);
        // Over those 50 frames, one second, the blades turn 300° and the spinner 90° about y.
        Play.Near(Quaternion.Euler(0, 300, 0) * bladesBefore, blades.forward);
        Play.Near(Quaternion.Euler(0, 90, 0) * spinnerBefore, spinner.forward);
        // The Whip mesh's second vertex rises and falls as 5 sin(t + 0.5), where t is the frame
        // count × 0.02.
        Assert.Equal(Mathf.Sin(Time.time + 0.5f) * 5, GameObject.Find("Whip").GetComponent<MeshFilter>().mesh.vertices[1].y, 3);
    }

    [Fact]
    public void RopeShooterStretchesARopeToTheAimedPoint()
    {
        GameObject player = Play.Game();
        Host.Run("enable RopeShooter");

        Host.Run("E");

        Transform rope = GameObject.Find("ShotRope(Clone)").transform;
        // The rope sits halfway to the aimed wall point, with its up axis along the aim and a y
        // scale of half the distance.
        Vector3 aim = new Vector3(-2, 1.6f, 11.5f) - player.transform.position;
        Play.Near(player.transform.position + aim / 2, rope.position);
        Play.Near(aim.normalized, rope.up);
        Assert.Equal(aim.magnitude / 2, rope.localScale.y, 3);
    }

    [Fact]
    public void IvyIsCastAtTheIvyPointOnClick()
    {
        Play.Game();
        Host.Run("enable PlayerController");

        // One click casts the ivy at (-2, 1, 1), one unit above and ahead of the host's feet.
        Host.Run("Mouse0");

        Play.Near(new Vector3(-2, 1, 1), GameObject.Find("Ivy").transform.position);
    }

    [Fact]
    public void LobbyHandFollowsTheMainCameraAndDropsItsWeightWithoutIt()
    {
        Host.Boot();
        LobbyFollowPos hand = UnityEngine.Object.FindObjectOfType<LobbyFollowPos>();
        // Before any join, two frames put the hand on the main camera with full IK weight.
        Host.Run("*2");
        Play.Near(Camera.main.transform.position, hand.transform.position);
        Assert.Equal(1, hand.ik.weight);

        // With no main camera there is nothing to follow, so the weight drops to 0.
        UnityEngine.Object.Destroy(Camera.main.gameObject);
        Host.Run("*2");

        Assert.Equal(0, hand.ik.weight);
    }

    [Fact]
    public void MaterialOverriderGivesEachGraphicItsOwnMaterialOnTop()
    {
        GameObject player = Play.Game();

        // Inactive graphics are included; three distinct materials show each graphic has its own
        // copy, all named UI and drawn at render queue 4000.
        var graphics = player.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);

        Assert.Equal(3, graphics.Select(g => g.material).Distinct().Count());
        Assert.All(graphics, g => Assert.Equal(4000, g.material.renderQueue));
        Assert.All(graphics, g => Assert.Equal("UI", g.material.name));
    }

    [Fact]
    public void ColliderGizmosDrawTheBoxSphereOrCapsuleInEditMode()
    {
        Play.Game();
        Transform zone = GameObject.Find("NoRopeZone").transform;
        GameObject ball = new GameObject("Ball");
        ball.AddComponent<SphereCollider>().radius = 2;
        ball.AddComponent<ColliderGizmoDrawer>();
        GameObject pill = new GameObject("Pill");
        CapsuleCollider capsule = pill.AddComponent<CapsuleCollider>();
        // Direction 2 lays the capsule along z.
        capsule.direction = 2;
        pill.AddComponent<ColliderGizmoDrawer>();

        // One edit-mode drawing pass returns five shapes in a fixed order.
        Engine.DrawGizmos();

        var shapes = Gizmos.drawn;
        Assert.Equal(new[] { "cube", "sphere", "cube", "sphere", "sphere" }, shapes.Select(s => s.shape));
        // The zone's box is drawn at size (6, 4, 6), centred on the zone.
        Assert.Equal(new Vector3(6, 4, 6), shapes[0].size);
        Play.Near(zone.position, shapes[0].matrix.MultiplyPoint3x4(Vector3.zero));
        Assert.Equal(2, shapes[1].size.x);
        Assert.Equal(new Vector3(1, 1, 1), shapes[2].size);
        // The end spheres sit at ±0.5 along z, which matches a height of 2 and a radius of 0.5: 2
        // / 2 − 0.5 = 0.5.
        Assert.Equal(new Vector3(0, 0, 0.5f), shapes[3].center);
        Assert.Equal(new Vector3(0, 0, -0.5f), shapes[4].center);
        // Gizmos.matrix must be back to identity after drawing, so later gizmos are not drawn in a
        // collider's frame.
        Play.Near(Vector3.zero, Gizmos.matrix.MultiplyPoint3x4(Vector3.zero));
    }

    [Fact]
    public void EscapeQuits()
    {
        Host.Boot();

        // Escape quits from the lobby, without a game being started.
        Host.Run("Escape");

        Assert.True(Application.hasQuit);
    }
}
