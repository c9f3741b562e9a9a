/*
 * Network manager that spawns each joining player at the first free spawn point and switches the
 * player prefab between the lobby and game scenes. A list of slots pairs each spawn point with the
 * connection that occupies it. Adding a player claims a slot and disconnecting releases it. Each
 * change to the Lobby or Design scene rebuilds the list from that scene's spawn-point parent,
 * which clears all occupancy.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using PathCreation;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class MyNetworkManager : NetworkManager
{
    [Header("Prefabs")]
    public GameObject lobbyPlayerPrefab;
    public GameObject gamePlayerPrefab;

    [Header("Spawn Points (Lobby için)")]
    public List<Transform> lobbySpawnTransforms = new List<Transform>();

    [System.Serializable]
    public class SpawnSlot
    {
        public Transform point;
        public NetworkConnectionToClient occupiedBy = null;
    }

    private List<SpawnSlot> spawnSlots = new List<SpawnSlot>();

    public override void Awake()
    {
        base.Awake();

        // Awake starts in lobby mode, using the lobby prefab and the spawn points assigned in the
        // inspector.
        playerPrefab = lobbyPlayerPrefab;
        InitializeSpawnSlots(lobbySpawnTransforms, 0);
    }

    void InitializeSpawnSlots(List<Transform> spawnPoints, int first = 1)
    {
        spawnSlots.Clear();
        var loadedCount = 0;
        // Starts at 1 by default because GetComponentsInChildren returns the parent itself first; the
        // inspector's list holds only spawn points, so Awake starts at 0. Null entries are skipped and
        // not counted.
        for (var i = first; i < spawnPoints.Count; i++)
        {
            var point = spawnPoints[i];
            if (point != null)
            {
                spawnSlots.Add(new SpawnSlot() { point = point,  occupiedBy = null });
                loadedCount++;
            }
        }

        Debug.Log($"[{SceneManager.GetActiveScene().name}] Spawn noktaları yüklendi: {loadedCount} adet.");
    }

    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        Debug.Log("[OnServerAddPlayer] Aktif sahne: " + SceneManager.GetActiveScene().name);

        // If every slot is taken or the list is empty, the connection gets no player object at
        // all.
        var freeSlot = GetFirstFreeSlot();
        if (freeSlot == null || freeSlot.point == null)
        {
            Debug.LogWarning("Spawn slotu bulunamadı veya geçersiz. Sahne geçişi sırasında olabilir.");
            return;
        }
        GameObject player = Instantiate(playerPrefab, freeSlot.point.position, freeSlot.point.rotation);
        NetworkServer.AddPlayerForConnection(conn, player);
        // The slot is marked only after the player has been added, and it is keyed by connection
        // so FreeSlot can find it on disconnect.
        freeSlot.occupiedBy = conn;
    }

    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        base.OnServerDisconnect(conn);
        FreeSlot(conn);
    }

    /// <summary>
    /// Slots are scanned in list order, so players fill spawn points in the order they appear in
    /// the hierarchy or the inspector list.
    /// </summary>
    SpawnSlot GetFirstFreeSlot()
    {
        foreach (var slot in spawnSlots)
        {
            if (slot.occupiedBy == null)
            {
                return slot;
            }
        }

        return null;
    }

    void FreeSlot(NetworkConnectionToClient conn)
    {
        foreach (var slot in spawnSlots)
        {
            // Only the first slot held by this connection is cleared; a connection that holds no
            // slot leaves the list unchanged.
            if (slot.occupiedBy == conn)
            {
                slot.occupiedBy = null;
                Debug.Log("Slot boşaltıldı: " + slot.point.name);
                break;
            }
        }
    }

    public void StartGame()
    {
        // Only an active server changes the scene; on a client the call does nothing.
        if (NetworkServer.active)
        {
            Debug.Log("Oyun başlatılıyor... Design sahnesine geçiliyor.");
            ServerChangeScene("Design");
        }
    }

    public override void OnServerSceneChanged(string sceneName)
    {
        Debug.Log("Sahne değişti: " + sceneName);

        // Scene names other than Lobby and Design leave both the prefab and the current slots as
        // they were.
        if (sceneName == "Lobby")
        {
            playerPrefab = lobbyPlayerPrefab;

            var lobbySpawnPointsParent = GameObject.Find("LobbySpawnPoints");
            if (lobbySpawnPointsParent != null)
            {
                var lobbySpawnTransforms = new List<Transform>(
                    lobbySpawnPointsParent.GetComponentsInChildren<Transform>()
                );

                // Rebuilding discards the slot occupancy of players carried over from the previous
                // scene.
                InitializeSpawnSlots(lobbySpawnTransforms);
            }
            else
            {
                Debug.LogWarning("LobbySpawnPoints objesi sahnede bulunamadı.");
            }
        }
        else if (sceneName == "Design")
        {
            playerPrefab = gamePlayerPrefab;

            var designSpawnPointsParent = GameObject.Find("DesignSpawnPoints");
            if (designSpawnPointsParent != null)
            {
                var designSpawnTransforms = new List<Transform>(
                    designSpawnPointsParent.GetComponentsInChildren<Transform>()
                );

                InitializeSpawnSlots(designSpawnTransforms);
            }
            else
            {
                Debug.LogWarning("DesignSpawnPoints objesi sahnede bulunamadı.");
            }
        }
    }
}
