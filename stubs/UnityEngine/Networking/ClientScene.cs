// Stand-in for UnityEngine.Networking.ClientScene (UNet): the client's ready state and its view of
// the networked objects. Remote clients build spawned objects from the prefab at the Resources path
// the server's copy was loaded from (or a registered prefab of that path) and match scene objects by
// scene id; the host's own client shares the server's objects.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class ClientScene
    {
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get { return s_Objects; } }
        public static bool ready { get; private set; }
        public static NetworkConnection readyConnection { get; private set; }

        public static NetworkClient ConnectLocalServer()
        {
            NetworkClient client = new NetworkClient();
            client.ConnectLocal();
            return client;
        }

        public static bool Ready(NetworkConnection conn)
        {
            if (ready)
            {
                Debug.LogError("A connection has already been set as ready. There can only be one.");
                return false;
            }
            if (conn == null || !conn.isConnected) return false;
            ready = true;
            readyConnection = conn;
            conn.isReady = true;
            return conn.SendBytes(MsgType.Ready, new byte[0]);
        }

        /// <summary>
        /// Prefabs here are keyed by a string Resources path held in assetId, and Spawn falls back
        /// to Resources.Load for paths never registered; UNet keys prefabs by a NetworkHash128
        /// asset id and has no such fallback.
        /// </summary>
        public static void RegisterPrefab(GameObject prefab)
        {
            NetworkIdentity id = prefab ? prefab.GetComponent<NetworkIdentity>() : null;
            if (id == null || string.IsNullOrEmpty(id.assetId))
            {
                Debug.LogError("Could not register '" + prefab + "': no NetworkIdentity or Resources path");
                return;
            }
            s_Prefabs[id.assetId] = prefab;
        }

        public static void DestroyAllClientObjects()
        {
            foreach (NetworkIdentity id in new List<NetworkIdentity>(s_Objects.Values))
            {
                if (!id) continue;
                id.NetworkDestroyed();
                if (id.sceneId != 0) id.gameObject.SetActive(false);
                else Object.Destroy(id.gameObject);
            }
            s_Objects.Clear();
        }

        internal static void ConnectionLost(NetworkConnection conn)
        {
            if (readyConnection == conn)
            {
                ready = false;
                readyConnection = null;
            }
        }

        internal static void Forget(NetworkIdentity id)
        {
            NetworkIdentity known;
            if (s_Objects.TryGetValue(id.netId, out known) && known == id) s_Objects.Remove(id.netId);
        }

        // Host: the server's object starts on its own client.
        internal static void StartLocalObject(NetworkIdentity id, NetworkConnection clientConn)
        {
            if (id.isClient) return;
            id.isClient = true;
            id.connectionToServer = clientConn;
            id.isLocalPlayer = id.isPlayer && id.clientAuthorityOwner != null && id.clientAuthorityOwner.isLocal;
            s_Objects[id.netId] = id;
            id.StartClient();
        }

        internal static void Handle(NetworkMessage msg)
        {
            NetworkReader r = msg.reader;
            NetworkInstanceId netId = r.ReadNetworkId();
            NetworkIdentity id;
            s_Objects.TryGetValue(netId, out id);
            switch (msg.msgType)
            {
                case MsgType.ObjectSpawn:
                case MsgType.ObjectSpawnScene:
                    Spawn(msg, netId, id);
                    break;
                case MsgType.ObjectDestroy:
                    s_Objects.Remove(netId);
                    if (!id) break;
                    id.NetworkDestroyed();
                    if (id.sceneId != 0) id.gameObject.SetActive(false);
                    else Object.Destroy(id.gameObject);
                    break;
                case MsgType.UpdateVars:
                    if (!id) break;
                    // This stub reads a behaviour index and dirty mask here and hands the mask to
                    // OnDeserialize through syncVarDirtyBits, clearing it afterwards; in UNet one
                    // message covers every behaviour, and the generated OnDeserialize reads the
                    // mask from the stream itself.
                    NetworkBehaviour b = id.behaviours[(int)r.ReadPackedUInt32()];
                    b.syncVarDirtyBits = r.ReadPackedUInt32();
                    b.OnDeserialize(r, false);
                    b.syncVarDirtyBits = 0;
                    break;
                case MsgType.Rpc:
                    if (!id)
                    {
                        Debug.LogWarning("ClientRpc for unknown object " + netId);
                        break;
                    }
                    int index = (int)r.ReadPackedUInt32();
                    NetworkBehaviour.Invoke(false, r.ReadInt32(), id.behaviours[index], r);
                    break;
            }
        }

        static void Spawn(NetworkMessage msg, NetworkInstanceId netId, NetworkIdentity known)
        {
            NetworkReader r = msg.reader;
            uint sceneId = 0;
            string assetId = null;
            if (msg.msgType == MsgType.ObjectSpawnScene) sceneId = r.ReadPackedUInt32();
            else assetId = r.ReadString();
            Vector3 pos = r.ReadVector3();
            Quaternion rot = r.ReadQuaternion();
            byte flags = r.ReadByte();
            // A spawn for a netId this client already knows is dropped once its fields are read;
            // UNet instead applies the new position and payload to the existing object.
            if (known) return;

            GameObject go = null;
            if (sceneId != 0)
            {
                List<NetworkIdentity> sceneIds = NetworkIdentity.SceneIdentities();
                if (sceneId <= sceneIds.Count)
                {
                    go = sceneIds[(int)sceneId - 1].gameObject;
                    go.transform.position = pos;
                    go.transform.rotation = rot;
                    go.SetActive(true);
                }
            }
            else
            {
                GameObject prefab;
                if (!s_Prefabs.TryGetValue(assetId, out prefab)) prefab = Resources.Load<GameObject>(assetId);
                if (prefab) go = Object.Instantiate(prefab, pos, rot) as GameObject;
            }
            NetworkIdentity id = go ? go.GetComponent<NetworkIdentity>() : null;
            if (id == null)
            {
                Debug.LogError("Could not spawn object " + netId + " (" + (assetId ?? "scene id " + sceneId) + ")");
                return;
            }
            id.netId = netId;
            id.sceneId = sceneId;
            id.isClient = true;
            id.isLocalPlayer = (flags & 1) != 0;
            id.clientHasAuthority = (flags & 2) != 0;
            id.connectionToServer = msg.conn;
            s_Objects[netId] = id;
            foreach (NetworkBehaviour b in id.behaviours)
            {
                b.OnDeserialize(new NetworkReader(r.ReadBytesAndSize()), true);
            }
            id.StartClient();
        }
    }
}
