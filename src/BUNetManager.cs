/*
 * Runs one UNET LAN session, either as a host that listens on port and connects its own local
 * client, or as a client that connects to a host's address. A client asks the server to spawn
 * something by sending a prefab path, position and rotation in a NetPrefabPathMsg under a custom
 * message id. The matching host handler loads the prefab from Resources and spawns it as a player,
 * a client-authority object or a server object. Caller callbacks sit in single delegate fields and
 * are invoked from the connect, disconnect and kick handlers. CreateLanHost or ConnectToLanHost
 * must run before the Create* methods, which send over client.connection; Disconnect tears both
 * sides down.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class BUNetManager : MonoBehaviour
{
    public string ip = "127.0.0.1";
    /// <summary>
    /// Shared by NetworkServer.Listen on the host and client.Connect on the client, so both ends
    /// must use the same value.
    /// </summary>
    public int port = 9999;

    /// <summary>
    /// Set by CreateLanHost to the local client or by ConnectToLanHost to a remote one; null again
    /// after StopClient.
    /// </summary>
    public NetworkClient client;

    /// <summary>
    /// Stored by CreateLanHost and read by HostBroadcast when it fills each broadcast packet.
    /// </summary>
    public string hostName;
    public string mapId;

    /// <summary>
    /// Each CreateLocalPlayer call takes the current value and increments it, so local players get
    /// controller ids 0, 1, 2 and so on; Disconnect does not reset it.
    /// </summary>
    short localPlayerControlId = 0;

    public void SetClientSceneReady()
    {
        if (!ClientScene.ready)
        {
            ClientScene.Ready(client.connection);
        }
    }

    /// <summary>
    /// Needs a connected client, since it reads client.connection.
    /// </summary>
    public void CreateLocalPlayer(string prefabPath, Vector3 pos, Quaternion rotation)
    {
        NetPrefabPathMsg ppm = new NetPrefabPathMsg();
        ppm.prefabPath = prefabPath;
        ppm.pos = pos;
        ppm.rotation = rotation;
        ppm.controllerId = localPlayerControlId;
        localPlayerControlId++;
        ppm.connId = client.connection.connectionId;
        client.connection.Send(CustomMsgType.CreateLocalPlayer, ppm);
    }

    /// <summary>
    /// Server handler: loads the prefab by its Resources path, instantiates it at the sent pose and
    /// makes it the sending connection's player under the sent controller id.
    /// </summary>
    void HostCreateLocalPlayer(NetworkMessage netMsg)
    {
        NetPrefabPathMsg ppm = netMsg.ReadMessage<NetPrefabPathMsg>();
        GameObject go = Instantiate(Resources.Load(ppm.prefabPath), ppm.pos, ppm.rotation) as GameObject;
        NetworkConnection conn = netMsg.conn;
        if (conn != null)
        {
            NetworkServer.AddPlayerForConnection(conn, go, ppm.controllerId);
        }
    }

    /// <summary>
    /// Unlike CreateLocalPlayer, this consumes no controller id.
    /// </summary>
    public void CreateClientAuthorityObject(string prefabPath, Vector3 pos, Quaternion rotation)
    {
        NetPrefabPathMsg ppm = new NetPrefabPathMsg();
        ppm.prefabPath = prefabPath;
        ppm.pos = pos;
        ppm.rotation = rotation;
        ppm.connId = client.connection.connectionId;
        client.connection.Send(CustomMsgType.CreateClientAuthorityObject, ppm);
    }

    void HostCreateClientAuthorityObject(NetworkMessage netMsg)
    {
        NetPrefabPathMsg ppm = netMsg.ReadMessage<NetPrefabPathMsg>();
        GameObject go = Instantiate(Resources.Load(ppm.prefabPath), ppm.pos, ppm.rotation) as GameObject;
        NetworkConnection conn = netMsg.conn;
        if (conn != null)
        {
            // Gives the sending client authority over the new object.
            NetworkServer.SpawnWithClientAuthority(go, conn);
        }
    }

    public void CreateServerObject(string prefabPath, Vector3 pos, Quaternion rotation)
    {
        NetPrefabPathMsg ppm = new NetPrefabPathMsg();
        ppm.prefabPath = prefabPath;
        ppm.pos = pos;
        ppm.rotation = rotation;
        client.connection.Send(CustomMsgType.CreateServerObject, ppm);
    }

    void HostCreateServerObject(NetworkMessage netMsg)
    {
        NetPrefabPathMsg ppm = netMsg.ReadMessage<NetPrefabPathMsg>();
        GameObject go = Instantiate(Resources.Load(ppm.prefabPath), ppm.pos, ppm.rotation) as GameObject;
        // Spawned with the server keeping authority; the sender is not looked at.
        NetworkServer.Spawn(go);
    }


    static public string GetHostIP()
    {
        // HostBroadcast advertises this address as the host's ip.
        return Network.player.ipAddress;
    }

    public bool IsConnected
    {
        get
        {
            if (client == null)
            {
                return false;
            }
            else
            {
                return client.isConnected;
            }
        }
    }

    /// <summary>
    /// Only sends the kick message; the connection stays open and the client reacts through
    /// OnClientBeKickOut.
    /// </summary>
    public void HostKickOutClient(int clientConnId)
    {
        NetworkServer.SendToClient(clientConnId, CustomMsgType.KickOutClient, new EmptyMessage());
    }

    void ClientBeKickOut(NetworkMessage netMsg)
    {
        if (OnClientBeKickOut != null)
        {
            OnClientBeKickOut();
        }
    }

    /// <summary>
    /// Skips null slots in NetworkServer.connections, e.g. [conn, null, conn] gives 2; used for the
    /// room limit here and for playerCount in HostBroadcast.
    /// </summary>
    public int ConnectionCountOnServer()
    {
        int connectionCount = 0;
        for (int i = 0; i < NetworkServer.connections.Count; i++)
        {
            NetworkConnection c = NetworkServer.connections[i];
            if (c != null)
            {
                connectionCount++;
            }
        }
        return connectionCount;
    }

    /// <summary>
    /// Sender and handler must use the same ids, and they must not collide with built-in MsgType
    /// ids.
    /// </summary>
    public class CustomMsgType
    {
        public const short CreateLocalPlayer = 100;
        public const short CreateClientAuthorityObject = 101;
        public const short CreateServerObject = 102;
        public const short KickOutClient = 103;
    }

    class NetPrefabPathMsg : MessageBase
    {
        public string prefabPath;
        public Vector3 pos = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
        public short controllerId;
        public int connId;

        /// <summary>
        /// Deserialize must read the fields in exactly this order.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(prefabPath);
            writer.Write(pos);
            writer.Write(rotation);
            writer.WritePackedUInt32((uint)controllerId);
            writer.WritePackedUInt32((uint)connId);
        }

        public override void Deserialize(NetworkReader reader)
        {
            prefabPath = reader.ReadString();
            pos = reader.ReadVector3();
            rotation = reader.ReadQuaternion();
            controllerId = (short)reader.ReadPackedUInt32();
            connId = (int)reader.ReadPackedUInt32();
        }
    }

    static BUNetManager instance;

    public static BUNetManager Instance
    {
        get
        {
            // Unity's bool test treats a destroyed component as missing, so a new persistent
            // GameObject is created then too.
            if (!instance)
            {
                GameObject go = new GameObject("BUNetManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<BUNetManager>();
            }
            return instance;
        }
    }

    public delegate void DelegateEmpty();

    /// <summary>
    /// Each slot holds one delegate, assigned rather than added, so a later CreateLanHost or
    /// ConnectToLanHost replaces earlier callbacks.
    /// </summary>
    DelegateEmpty OnClientConnected;
    DelegateEmpty OnClientDisconnected;
    DelegateEmpty OnClientBeKickOut;
    DelegateEmpty OnServerLostClient;

    /// <summary>
    /// OnServerConnectClient kicks connections beyond this count, and HostBroadcast marks the host
    /// inactive once it is reached.
    /// </summary>
    public int currRoomMaxPlayerCount;

    public void CreateLanHost(string hostName, string mapId, int maxPlayerCount, DelegateEmpty ConnectedCallback, DelegateEmpty DisconnectedCallback, DelegateEmpty OnServerLostClient)
    {
        this.hostName = hostName;
        this.mapId = mapId;
        currRoomMaxPlayerCount = maxPlayerCount;

        OnClientConnected = ConnectedCallback;
        OnClientDisconnected = DisconnectedCallback;
        this.OnServerLostClient = OnServerLostClient;

        // The server must be listening before ConnectLocalServer creates the local client, and
        // RegisterClientHandlers must follow it because it does nothing while client is null.
        NetworkServer.Listen(port);
        client = ClientScene.ConnectLocalServer();

        RegisterHostHandlers(true);
        RegisterClientHandlers(true);

        Application.runInBackground = true;
    }

    public void RegisterHostHandlers(bool b)
    {
        if (b)
        {
            NetworkServer.RegisterHandler(MsgType.Connect, OnServerConnectClient);
            NetworkServer.RegisterHandler(MsgType.Disconnect, OnServerDisconnectClient);
            NetworkServer.RegisterHandler(CustomMsgType.CreateLocalPlayer, HostCreateLocalPlayer);
            NetworkServer.RegisterHandler(CustomMsgType.CreateClientAuthorityObject, HostCreateClientAuthorityObject);
            NetworkServer.RegisterHandler(CustomMsgType.CreateServerObject, HostCreateServerObject);
        }
        else
        {
            NetworkServer.UnregisterHandler(MsgType.Connect);
            NetworkServer.UnregisterHandler(MsgType.Disconnect);
            NetworkServer.UnregisterHandler(CustomMsgType.CreateLocalPlayer);
            NetworkServer.UnregisterHandler(CustomMsgType.CreateClientAuthorityObject);
            NetworkServer.UnregisterHandler(CustomMsgType.CreateServerObject);
        }
    }

    /// <summary>
    /// Does nothing while client is null, so it must run after client is assigned.
    /// </summary>
    void RegisterClientHandlers(bool b)
    {
        if (client != null)
        {
            if (b)
            {
                client.RegisterHandler(MsgType.Connect, OnConnected);
                client.RegisterHandler(MsgType.Disconnect, OnDisconnected);
                client.RegisterHandler(CustomMsgType.KickOutClient, ClientBeKickOut);
            }
            else
            {
                client.UnregisterHandler(MsgType.Connect);
                client.UnregisterHandler(MsgType.Disconnect);
                client.UnregisterHandler(CustomMsgType.KickOutClient);
            }
        }
    }

    void OnConnected(NetworkMessage netMsg)
    {
        Debug.Log("OnConnected: " + OnClientConnected);
        if (OnClientConnected != null)
        {
            OnClientConnected();
        }
    }

    void OnDisconnected(NetworkMessage netMsg)
    {
        Debug.Log("OnDisconnected: " + OnClientDisconnected);
        if (OnClientDisconnected != null)
        {
            OnClientDisconnected();
        }
    }

    void OnServerConnectClient(NetworkMessage netMsg)
    {
        int cTotal = ConnectionCountOnServer();
        Debug.Log("OnServerConnectClient: " + cTotal + " / " + currRoomMaxPlayerCount);
        // e.g. with a limit of 4, a fifth counted connection gives 5 > 4 and that connection is
        // sent the kick message.
        if (cTotal > currRoomMaxPlayerCount)
        {
            HostKickOutClient(netMsg.conn.connectionId);
        }
    }

    void OnServerDisconnectClient(NetworkMessage netMsg)
    {
        Debug.Log("OnServerDisconnectClient");
        // Removes the leaving connection's player objects before the caller is notified.
        NetworkServer.DestroyPlayersForConnection(netMsg.conn);
        if (OnServerLostClient != null)
        {
            OnServerLostClient();
        }
    }

    public void ConnectToLanHost(string ip, DelegateEmpty ConnectedCallback, DelegateEmpty DisconnectedCallback, DelegateEmpty BeKickOutCallback)
    {
        OnClientConnected = ConnectedCallback;
        OnClientDisconnected = DisconnectedCallback;
        OnClientBeKickOut = BeKickOutCallback;

        this.ip = ip.Trim();

        client = new NetworkClient();

        // Registered before Connect so the Connect and Disconnect messages reach OnConnected and
        // OnDisconnected.
        RegisterClientHandlers(true);

        client.Connect(this.ip, port);

        Application.runInBackground = true;
    }

    public void Disconnect()
    {
        // Callbacks and handlers are cleared before shutdown, so events raised while stopping
        // reach no caller code.
        OnClientConnected = null;
        OnClientDisconnected = null;
        OnClientBeKickOut = null;

        RegisterHostHandlers(false);
        RegisterClientHandlers(false);

        StopServer();
        StopClient();
    }

    void StopServer()
    {
        if (NetworkServer.active)
        {
            NetworkServer.Shutdown();
        }
    }

    void StopClient()
    {
        if (client != null)
        {
            client.Disconnect();
            client.Shutdown();
            client = null;
        }
        // Runs even without a client, removing client-side objects still in the scene.
        ClientScene.DestroyAllClientObjects();
    }
}
