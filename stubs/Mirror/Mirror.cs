// Stand-in for the Mirror networking library in host mode: one process is the server and the local
// client, and one more client can join and leave (its player is not local). A Command or ClientRpc
// called in code runs here and now; a SyncVar hook is called in the next frame after its value
// changes, as the sync to clients would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public class CommandAttribute : Attribute
    {
        public bool requiresAuthority = true;
    }

    public class ClientRpcAttribute : Attribute
    {
    }

    public class ServerAttribute : Attribute
    {
    }

    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    public class NetworkConnectionToClient
    {
        public NetworkIdentity identity;
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId;
        public NetworkConnectionToClient connectionToClient;

        void OnDestroy()
        {
            NetworkServer.spawned.Remove(netId);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponentInParent<NetworkIdentity>();
        public NetworkConnectionToClient connectionToClient => netIdentity?.connectionToClient;
        public bool isServer => NetworkServer.active && netIdentity != null && NetworkServer.spawned.ContainsKey(netIdentity.netId);
        public bool isLocalPlayer => netIdentity != null && netIdentity.connectionToClient != null && netIdentity.connectionToClient == NetworkServer.localConnection;
    }

    public static class NetworkServer
    {
        public static bool active;
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        internal static List<NetworkConnectionToClient> connections = new List<NetworkConnectionToClient>();
        internal static NetworkConnectionToClient localConnection;
        static uint nextNetId;
        static Dictionary<(NetworkBehaviour owner, FieldInfo field), object> syncVars = new Dictionary<(NetworkBehaviour, FieldInfo), object>();

        internal static void Reset()
        {
            active = false;
            spawned.Clear();
            connections.Clear();
            localConnection = null;
            syncVars.Clear();
        }

        /// <summary>
        /// Has no active-server or already-spawned check, so a second call gives a fresh netId.
        /// Mirror logs an error or warning instead and does nothing.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            identity.netId = ++nextNetId;
            spawned[identity.netId] = identity;
            foreach (NetworkBehaviour b in obj.GetComponentsInChildren<NetworkBehaviour>(true))
            {
                foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.GetCustomAttribute<SyncVarAttribute>()?.hook != null)
                    {
                        syncVars[(b, f)] = f.GetValue(b);
                    }
                }
            }
        }

        public static void Destroy(GameObject obj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        /// <summary>
        /// Always takes the new player and returns true, even when conn already has one. Mirror's
        /// version returns false in that case.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            conn.identity = player.GetComponent<NetworkIdentity>();
            conn.identity.connectionToClient = conn;
            Spawn(player);
            return true;
        }

        internal static void CallSyncVarHooks()
        {
            foreach (var entry in syncVars.ToList())
            {
                if (entry.Key.owner == null)
                {
                    syncVars.Remove(entry.Key);
                    continue;
                }
                object value = entry.Key.field.GetValue(entry.Key.owner);
                if (!Equals(value, entry.Value))
                {
                    syncVars[entry.Key] = value;
                    string hook = entry.Key.field.GetCustomAttribute<SyncVarAttribute>().hook;
                    entry.Key.owner.GetType().GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(entry.Key.owner, new[] { entry.Value, value });
                }
            }
        }
    }

    public static class NetworkClient
    {
        public static Dictionary<uint, NetworkIdentity> spawned => NetworkServer.spawned;
        public static NetworkIdentity localPlayer => NetworkServer.localConnection?.identity;
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;

        public virtual void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void StartHost()
        {
            NetworkServer.active = true;
            SpawnSceneObjects();
            NetworkServer.localConnection = new NetworkConnectionToClient();
            Connect(NetworkServer.localConnection);
        }

        // The host's part: a second client connects or leaves (not in Mirror's API).
        public NetworkConnectionToClient ConnectClient() => Connect(new NetworkConnectionToClient());

        public void DisconnectClient(NetworkConnectionToClient conn)
        {
            OnServerDisconnect(conn);
            NetworkServer.connections.Remove(conn);
        }

        NetworkConnectionToClient Connect(NetworkConnectionToClient conn)
        {
            NetworkServer.connections.Add(conn);
            OnServerAddPlayer(conn);
            return conn;
        }

        static void SpawnSceneObjects()
        {
            foreach (NetworkIdentity identity in FindObjectsOfType<NetworkIdentity>().Where(i => i.netId == 0))
            {
                NetworkServer.Spawn(identity.gameObject);
            }
        }

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab));
        }

        public virtual void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            if (conn.identity != null)
            {
                NetworkServer.Destroy(conn.identity.gameObject);
            }
        }

        /// <summary>
        /// Loads, spawns and adds every connection's player all at once. Mirror loads
        /// asynchronously and adds players only when the clients ask for them after their own load.
        /// </summary>
        public void ServerChangeScene(string newSceneName)
        {
            SceneManager.LoadScene(newSceneName);
            SpawnSceneObjects();
            OnServerSceneChanged(newSceneName);
            NetworkServer.connections.ToList().ForEach(OnServerAddPlayer);
        }

        public virtual void OnServerSceneChanged(string sceneName)
        {
        }
    }
}
