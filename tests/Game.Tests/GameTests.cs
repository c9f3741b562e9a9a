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
    public static GameObject Other => UnityEngine.Object.FindObjectsOfType<GameManager>().Select(m => m.gameObject).Single(p => p != Local);
    public static T Of<T>(GameObject player) => player.GetComponentsInChildren<T>().First();

    // Two players in the Design scene, the host's at (-2,0,0) and the other at (2,0,0).
    public static GameObject Game(bool join = true)
    {
        Host.Boot();
        Host.Run(join ? "join" : "");
        Host.Run("startgame");
        Host.Run("*10");
        return Local;
    }

    public static GameObject Wall(Vector3 position, Vector3 size, int layer = Host.GrappleLayer)
    {
        GameObject wall = new GameObject("TestWall") { layer = layer };
        wall.transform.position = position;
        wall.AddComponent<BoxCollider>().size = size;
        return wall;
    }

    public static GameObject Find(string name) => GameObject.Find(name);

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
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

        string plain = JsonUtilityArrays.ToJson(items);
        string pretty = JsonUtilityArrays.ToJson(items, true);

        Assert.Equal("{\"Items\":[{\"name\":\"rope\",\"count\":2},{\"name\":\"hook\",\"count\":1}]}", plain);
        Assert.Contains("\n", pretty);
        foreach (string json in new[] { plain, pretty })
        {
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
        NetworkConnectionToClient third = manager.ConnectClient();
        Assert.Null(third.identity);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<LobbyFollowPos>().Length);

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

        Host.Run("Mouse0 *2");
        Assert.True(hook.isGrappling);
        Assert.True(Play.Of<Animator>(player).bools["isPull"]);
        Assert.Equal("Hook", Play.Of<AudioSource>(player).played.Single().name);
        Assert.InRange(hook.rope.localScale.z, 10.4f, 10.6f);

        Host.Run("Mouse0 *40");
        Assert.True(player.transform.position.z > 1);

        Host.Run("");
        Host.Run("");
        Assert.False(hook.isGrappling);
        Assert.Equal(Vector3.zero, hook.rope.localScale);
    }

    [Fact]
    public void GrapplingHookPullsAHookedRigidbodyByServerForce()
    {
        GameObject player = Play.Game();
        GameObject crate = Play.Wall(new Vector3(-2, 1.5f, 8), Vector3.one);
        crate.AddComponent<NetworkIdentity>();
        Rigidbody crateRb = crate.AddComponent<Rigidbody>();
        crateRb.useGravity = false;
        NetworkServer.Spawn(crate);

        Host.Run("Mouse0 *10");

        Assert.True(crateRb.linearVelocity.z < 0);
        Assert.Equal(0, player.transform.position.z, 2);
    }

    [Fact]
    public void GrapplingHookGrabsASurfaceWithFAndLetsGoWithSpace()
    {
        GameObject player = Play.Game();
        Play.Wall(new Vector3(-2, 1.5f, 1.5f), new Vector3(4, 3, 0.5f));
        GrapplingHook hook = Play.Of<GrapplingHook>(player);
        Host.Run("");
        Assert.True(hook.grapInfo.activeSelf);

        Host.Run("F");
        Host.Run("");

        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        Assert.NotNull(Play.Find("HookSpike(Clone)"));
        Assert.Equal(1, hook.leftHandRig.weight);
        Assert.True(hook.releaseInfo.activeSelf);
        Assert.True(Play.Of<Animator>(player).bools["isGrab"]);

        Host.Run("Space");
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(0, hook.leftHandRig.weight);
        Assert.Equal(0, player.GetComponent<Rigidbody>().linearVelocity.y, 1);
    }

    [Fact]
    public void LettingGoOfAGrabInTheAirJumpsOff()
    {
        GameObject player = Play.Game();
        Play.Wall(new Vector3(-2, 4.5f, 1.5f), new Vector3(4, 3, 0.5f));
        player.transform.position = new Vector3(-2, 3, 0);
        Host.Run("F");
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);

        Host.Run("Space");

        Assert.False(Play.Of<FirstPersonController>(player).isGrounded);
        Assert.True(player.GetComponent<Rigidbody>().linearVelocity.y > 5);
    }

    [Fact]
    public void RopeTiesTwoPlayersShortensWithEAndResets()
    {
        GameObject player = Play.Game();
        Host.Run("look 90 0 *60");

        Host.Run("E");
        Host.Run("");

        ChainSphere chain = UnityEngine.Object.FindObjectsOfType<ChainSphere>().Single();
        Assert.Equal(player.transform, chain.player1);
        Assert.Equal(Play.Other.transform, chain.player2);
        SpringJoint joint = Play.Other.GetComponent<SpringJoint>();
        Assert.Equal(player.GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.True(chain.rope.enabled);
        Assert.Equal(player.transform, chain.connection2.transformSettings.transform);
        Assert.Equal("Rope", Play.Of<AudioSource>(player).played.Last().name);
        Assert.Equal(4, chain.cube.localScale.z, 2);
        Play.Near(Vector3.zero, chain.cube.position);
        Assert.Equal(1 - 2 / 3f, chain.ropeMaterial.color.g, 2);

        Host.Run("E *100");
        Assert.Equal(2, chain.ropeLength);
        Assert.Equal(2, joint.maxDistance);
        Host.Run("");
        Host.Run("");
        Assert.Equal(5, joint.maxDistance);
    }

    [Fact]
    public void RopeIsRefusedForATiedPairNoTargetAndInsideANoRopeZone()
    {
        Play.Game();
        Host.Run("look 90 0 *60");
        Host.Run("E");
        Host.Run("");
        Host.Run("E");
        Host.Run("");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ChainSphere>());

        Play.Game();
        Host.Run("look 270 0 *60");
        Host.Run("E");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChainSphere>());

        Play.Game();
        Play.Find("NoRopeZone").transform.position = new Vector3(-2, 1, 0);
        Host.Run("look 90 0 *60");
        Host.Run("E");
        Assert.False(Play.Find("NoRopeZone").GetComponent<PlayerState>().canSpawnRope);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChainSphere>());
    }

    [Fact]
    public void JumpPlatformLaunchesThePlayerAndEveryoneChainedToThem()
    {
        GameObject player = Play.Game();
        Host.Run("look 90 0 *60");
        Host.Run("E");
        Host.Run("");
        ChainSphere chain = UnityEngine.Object.FindObjectsOfType<ChainSphere>().Single();
        GameObject platform = UnityEngine.Object.Instantiate(Play.Of<PlacamentSystemForJump>(player).placedPrefab, new Vector3(-2, 0, 0), Quaternion.identity);
        NetworkServer.Spawn(platform);

        Host.Run("");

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
        Assert.Equal(0, other.linearVelocity.y, 1);

        platform.transform.position = new Vector3(2, 0, 0);
        Host.Run("");
        Assert.Equal(0, other.linearVelocity.y, 1);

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
        GameObject box = UnityEngine.Object.Instantiate(Play.Of<GrappleBoxNetworked>(player).boxPrefab, new Vector3(-2, 2.3f, 3.5f), Quaternion.identity);
        box.transform.localScale = new Vector3(1, 1, 6);

        Host.Run("E");
        Host.Run("*60");
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        Play.Near(new Vector3(-2, 3.3f, 1.1f), player.transform.position, 0.06f);
        Assert.True(anim.bools["climbStop"]);

        Host.Run("W *10");
        Play.Near(new Vector3(-2, 3.3f, 1.7f), player.transform.position, 0.06f);
        Assert.True(anim.bools["climbForward"]);
        Host.Run("S");
        Assert.True(anim.bools["climbBack"]);

        Host.Run("Space");
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        Assert.True(player.GetComponent<Rigidbody>().linearVelocity.y > 4);
        Assert.False(anim.bools["climbBack"]);
    }

    [Fact]
    public void VaultingLiftsAndClimbsOnAVaultTriggerAndWaterPlaysSwim()
    {
        GameObject player = Play.Game();
        Play.Wall(new Vector3(-2, 0.5f, 0), Vector3.one, Host.VaultLayer).GetComponent<BoxCollider>().isTrigger = true;

        Host.Run("");
        Assert.Equal("WallClimb", Play.Of<Animator>(player).state);
        Host.Run("*34");
        Play.Near(new Vector3(-2, 3, 1), player.transform.position, 0.2f);

        player = Play.Game();
        Play.Wall(new Vector3(-2, 0.5f, 0), Vector3.one, 4).GetComponent<BoxCollider>().isTrigger = true;
        Host.Run("");
        Assert.Equal("swim", Play.Of<Animator>(player).state);
        Assert.Equal(0, player.transform.position.y, 1);
    }

    [Fact]
    public void MovementPushesThePlayerAlongTheCameraHeading()
    {
        GameObject player = Play.Game();
        Host.Run("look 90 0 *60");

        Host.Run("W *100");

        Assert.True(player.transform.position.x > -1.5f);
        Assert.Equal(0, player.transform.position.z, 2);
    }

    [Fact]
    public void MovementSpeedSettlesToGroundedOrAirborneValues()
    {
        GameObject player = Play.Game();
        TransformWASD wasd = Play.Of<TransformWASD>(player);
        Host.Run("*200");
        Assert.Equal(5, wasd.speed, 1);
        Assert.Equal(5, wasd.forceMultiplier, 1);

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

        Host.Run("W D LeftShift");
        Assert.True(anim.bools["forward"] && anim.bools["right"] && anim.bools["sprint"]);
        Assert.False(anim.bools["back"] || anim.bools["left"]);
        Host.Run("Horizontal=-1");
        Assert.True(anim.bools["left"]);
        Assert.False(anim.bools["sprint"]);

        FirstPersonController fpc = Play.Of<FirstPersonController>(player);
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
        Host.Run("look 90 0 *100");
        Assert.Equal(90, player.transform.rotation.eulerAngles.y, 0);
        Assert.Equal(look.defPos, look.rFpos.pos);

        Host.Run("look 0 0 *100");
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

        Host.Run("N");
        Assert.True(rb.isKinematic);
        Assert.False(rb.useGravity);
        Host.Run("W *50");
        Play.Near(new Vector3(-2, 0, 10), player.transform.position, 0.05f);

        Host.Run("N");
        Assert.False(rb.isKinematic);
        Assert.True(rb.useGravity);
    }
}
