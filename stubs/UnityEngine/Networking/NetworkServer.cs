// Stand-in for UnityEngine.Networking.NetworkServer (UNet): a TCP listener, the list of client
// connections (index = connection id: 0 the host's own client, remote ones 1, 2, ... lowest free
// first), message handlers, and the spawned objects (spawn, ready, commands, RPCs, SyncVars, destroy).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public sealed class NetworkServer
    {
        static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        static readonly ReadOnlyCollection<NetworkConnection> s_ConnectionsView = s_Connections.AsReadOnly();
        static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static readonly List<TcpListener> s_Listeners = new List<TcpListener>();
        static ConcurrentQueue<TcpClient> s_Accepted = new ConcurrentQueue<TcpClient>();
        static uint s_NextNetId = 1;

        NetworkServer() { }

        public static bool active { get; private set; }
        public static bool localClientActive { get; private set; }
        public static ReadOnlyCollection<NetworkConnection> connections { get { return s_ConnectionsView; } }

        // Listens on loopback and on this host's LAN address (the one the room broadcast announces).
        public static bool Listen(int serverPort)
        {
            // Listens over TCP, on loopback and the LAN address only; UNet's Listen(port) goes
            // through its UDP NetworkTransport host and binds every interface.
            NetworkLoop.Hook();
            List<IPAddress> addresses = new List<IPAddress> { IPAddress.Loopback };
            IPAddress lan = IPAddress.Parse(Network.player.ipAddress);
            if (!IPAddress.IsLoopback(lan)) addresses.Add(lan);
            ConcurrentQueue<TcpClient> accepted = s_Accepted = new ConcurrentQueue<TcpClient>();
            foreach (IPAddress address in addresses)
            {
                TcpListener listener = new TcpListener(address, serverPort);
                try
                {
                    listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    listener.Start();
                }
                catch (SocketException e)
                {
                    Debug.LogError("NetworkServer.Listen(" + address + ":" + serverPort + ") failed: " + e.Message);
                    if (s_Listeners.Count > 0) continue;
                    return false;
                }
                s_Listeners.Add(listener);
                Thread t = new Thread(() =>
                {
                    try
                    {
                        while (true) accepted.Enqueue(listener.AcceptTcpClient());
                    }
                    catch (Exception) { }
                });
                t.IsBackground = true;
                t.Start();
            }
            if (s_Connections.Count == 0) s_Connections.Add(null);   // slot 0 is the host's own client
            active = true;
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            s_Handlers[msgType] = handler;
        }

        public static void UnregisterHandler(short msgType)
        {
            s_Handlers.Remove(msgType);
        }

        public static bool SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            if (connectionId >= 0 && connectionId < s_Connections.Count && s_Connections[connectionId] != null)
            {
                return s_Connections[connectionId].Send(msgType, msg);
            }
            Debug.LogError("SendToClient: no connection " + connectionId);
            return false;
        }

        public static void Spawn(GameObject obj)
        {
            SpawnObject(obj, null, false, false, -1);
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            // No readiness check on conn here, whereas UNet's SpawnWithClientAuthority logs an
            // error and returns false when the connection is not ready.
            return SpawnObject(obj, conn, false, true, -1);
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            return SpawnObject(player, conn, true, false, playerControllerId);
        }

        // Spawns the scene's networked objects (the layout may keep them inactive, as UNet's build
        // step leaves them); each gets its scene id from its place in the scene.
        public static bool SpawnObjects()
        {
            if (!active) return false;
            List<NetworkIdentity> sceneIds = NetworkIdentity.SceneIdentities();
            for (int i = 0; i < sceneIds.Count; i++)
            {
                NetworkIdentity id = sceneIds[i];
                if (!id.netId.IsEmpty()) continue;
                id.sceneId = (uint)(i + 1);
                id.gameObject.SetActive(true);
                SpawnObject(id.gameObject, null, false, false, -1);
            }
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity id = obj ? obj.GetComponent<NetworkIdentity>() : null;
            if (id == null) return;
            Unspawn(id);
            Object.Destroy(obj);
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (NetworkIdentity id in new List<NetworkIdentity>(s_Objects.Values))
            {
                if (id && id.clientAuthorityOwner == conn) Destroy(id.gameObject);
            }
        }

        public static void Shutdown()
        {
            StopListening();
            foreach (NetworkConnection conn in s_Connections)
            {
                if (conn != null && !conn.isLocal) conn.Disconnect();
                if (conn != null && conn.isLocal) conn.closed = true;
            }
            s_Connections.Clear();
            foreach (NetworkIdentity id in s_Objects.Values)
            {
                if (id) id.isServer = false;
            }
            s_Objects.Clear();
            s_Handlers.Clear();
            active = false;
            localClientActive = false;
        }

        static void StopListening()
        {
            foreach (TcpListener listener in s_Listeners) listener.Stop();
            s_Listeners.Clear();
        }

        // The host's own client: connection 0 on the server, paired with the client's connection.
        internal static NetworkConnection AddLocalClient(NetworkConnection clientSide)
        {
            NetworkConnection conn = new NetworkConnection();
            conn.connectionId = 0;
            conn.address = "localClient";
            conn.connected = true;
            conn.peer = clientSide;
            clientSide.peer = conn;
            if (s_Connections.Count == 0) s_Connections.Add(null);
            s_Connections[0] = conn;
            localClientActive = true;
            conn.inbox.Enqueue(new Packet(MsgType.Connect, new byte[0]));
            return conn;
        }

        internal static int Pump()
        {
            int handled = 0;
            TcpClient tcp;
            while (s_Accepted.TryDequeue(out tcp))
            {
                if (!active) { tcp.Close(); continue; }
                int id = 1;
                while (id < s_Connections.Count && s_Connections[id] != null) id++;
                if (id == s_Connections.Count) s_Connections.Add(null);
                NetworkConnection conn = new NetworkConnection(id, tcp);
                s_Connections[id] = conn;
                NetworkWriter info = new NetworkWriter();
                info.WritePackedUInt32((uint)id);
                conn.SendBytes(MsgType.NetworkInfo, info.ToArray());
                conn.inbox.Enqueue(new Packet(MsgType.Connect, new byte[0]));
                conn.StartReading();
            }
            foreach (NetworkConnection conn in s_Connections.ToArray())
            {
                Packet p;
                while (conn != null && !conn.closed && conn.inbox.TryDequeue(out p))
                {
                    handled++;
                    try { Handle(conn, p); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            return handled;
        }

        static void Handle(NetworkConnection conn, Packet p)
        {
            NetworkMessage msg = NetworkLoop.Message(p.msgType, conn, p.data);
            switch (p.msgType)
            {
                case MsgType.Disconnect:
                    if (conn.connectionId < s_Connections.Count && s_Connections[conn.connectionId] == conn)
                    {
                        s_Connections[conn.connectionId] = null;
                    }
                    conn.Disconnect();
                    break;
                case MsgType.Ready:
                    conn.isReady = true;
                    foreach (NetworkIdentity id in new List<NetworkIdentity>(s_Objects.Values))
                    {
                        if (id) ShowTo(id, conn);
                    }
                    return;
                case MsgType.Command:
                    HandleCommand(conn, msg.reader);
                    return;
            }
            NetworkMessageDelegate handler;
            if (s_Handlers.TryGetValue(p.msgType, out handler))
            {
                handler(msg);
            }
            else if (p.msgType != MsgType.Connect && p.msgType != MsgType.Disconnect)
            {
                Debug.LogError("NetworkServer: unknown message type " + p.msgType + " from " + conn);
            }
        }

        static bool SpawnObject(GameObject obj, NetworkConnection owner, bool isPlayer, bool clientAuthority, short controllerId)
        {
            if (!active)
            {
                Debug.LogError("Spawn of " + obj + ": NetworkServer is not active");
                return false;
            }
            NetworkIdentity id = obj ? obj.GetComponent<NetworkIdentity>() : null;
            if (id == null)
            {
                Debug.LogError("Spawn of " + obj + ": it has no NetworkIdentity");
                return false;
            }
            if (!id.netId.IsEmpty()) return true;
            id.netId = new NetworkInstanceId(s_NextNetId++);
            id.isServer = true;
            id.clientAuthorityOwner = owner;
            id.connectionToClient = owner;
            id.isPlayer = isPlayer;
            id.clientAuthority = clientAuthority;
            id.playerControllerId = controllerId;
            s_Objects[id.netId] = id;
            foreach (NetworkBehaviour b in id.behaviours) b.OnStartServer();
            foreach (NetworkBehaviour b in id.behaviours) b.TakeSyncVarSnapshot();
            foreach (NetworkConnection conn in s_Connections.ToArray())
            {
                if (conn != null && conn.isReady) ShowTo(id, conn);
            }
            return true;
        }

        static void ShowTo(NetworkIdentity id, NetworkConnection conn)
        {
            if (conn.isLocal)
            {
                ClientScene.StartLocalObject(id, conn.peer);
                return;
            }
            bool owned = id.clientAuthorityOwner == conn;
            NetworkWriter w = new NetworkWriter();
            w.WritePackedUInt32(id.netId.Value);
            if (id.sceneId != 0) w.WritePackedUInt32(id.sceneId);
            else w.Write(id.assetId);
            w.Write(id.transform.position);
            w.Write(id.transform.rotation);
            // Ownership travels as flag bits in the spawn message itself: 1 is the owner's player,
            // 2 is the owner's authority. UNet sends these as separate owner and client-authority
            // messages instead.
            w.Write((byte)((owned && id.isPlayer ? 1 : 0) | (owned && id.ownerHasAuthority ? 2 : 0)));
            foreach (NetworkBehaviour b in id.behaviours)
            {
                NetworkWriter state = new NetworkWriter();
                b.OnSerialize(state, true);
                byte[] bytes = state.ToArray();
                w.WriteBytesAndSize(bytes, bytes.Length);
            }
            conn.SendBytes(id.sceneId != 0 ? MsgType.ObjectSpawnScene : MsgType.ObjectSpawn, w.ToArray());
        }

        internal static void Unspawn(NetworkIdentity id)
        {
            if (!id.isServer || !s_Objects.Remove(id.netId)) return;
            NetworkWriter w = new NetworkWriter();
            w.WritePackedUInt32(id.netId.Value);
            SendToReady(MsgType.ObjectDestroy, w.ToArray(), false);
            id.NetworkDestroyed();
            ClientScene.Forget(id);
        }

        static void HandleCommand(NetworkConnection conn, NetworkReader reader)
        {
            NetworkInstanceId netId = reader.ReadNetworkId();
            // The command names its target behaviour by index on the object, and that behaviour
            // runs the hash. UNet sends no index and finds the behaviour by trying the hash on
            // each of the object's behaviours.
            int index = (int)reader.ReadPackedUInt32();
            int hash = reader.ReadInt32();
            NetworkIdentity id;
            if (!s_Objects.TryGetValue(netId, out id) || !id)
            {
                Debug.LogWarning("Command for unknown object " + netId);
                return;
            }
            if (id.clientAuthorityOwner != conn)
            {
                Debug.LogWarning("Command for object " + netId + " from a connection without authority: " + conn);
                return;
            }
            NetworkBehaviour.Invoke(true, hash, id.behaviours[index], reader);
        }

        internal static void SendToReady(short msgType, byte[] payload, bool includeLocal)
        {
            foreach (NetworkConnection conn in s_Connections.ToArray())
            {
                if (conn != null && conn.isReady && (includeLocal || !conn.isLocal)) conn.SendBytes(msgType, payload);
            }
        }

        // SyncVars changed on the server go to the remote clients (the host's client shares the objects).
        internal static void SendSyncVars()
        {
            if (!active) return;
            foreach (NetworkIdentity id in new List<NetworkIdentity>(s_Objects.Values))
            {
                if (!id) continue;
                NetworkBehaviour[] behaviours = id.behaviours;
                for (int i = 0; i < behaviours.Length; i++)
                {
                    NetworkBehaviour b = behaviours[i];
                    b.DetectSyncVarChanges();
                    if (b.syncVarDirtyBits == 0) continue;
                    NetworkWriter w = new NetworkWriter();
                    w.WritePackedUInt32(id.netId.Value);
                    w.WritePackedUInt32((uint)i);
                    w.WritePackedUInt32(b.syncVarDirtyBits);
                    b.OnSerialize(w, false);
                    SendToReady(MsgType.UpdateVars, w.ToArray(), false);
                    b.ClearAllDirtyBits();
                    b.TakeSyncVarSnapshot();
                }
            }
        }
    }
}
