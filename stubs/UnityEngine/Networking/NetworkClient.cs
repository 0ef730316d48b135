// Stand-in for UnityEngine.Networking.NetworkClient (UNet): a TCP client (or the host's in-process
// client) with its message handlers. Its connection id is the one the server gave it (NetworkInfo
// frame), so it equals the id the server knows it by; the host's own client has id 0.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        internal static readonly List<NetworkClient> allClients = new List<NetworkClient>();

        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        NetworkConnection m_Connection;

        public static bool active { get { return allClients.Count > 0; } }

        public NetworkClient()
        {
            NetworkLoop.Hook();
        }

        public NetworkConnection connection { get { return m_Connection; } }
        public bool isConnected { get { return m_Connection != null && m_Connection.isConnected; } }

        public void Connect(string serverIp, int serverPort)
        {
            m_Connection = new NetworkConnection();
            if (!allClients.Contains(this)) allClients.Add(this);
            m_Connection.ConnectAsync(serverIp, serverPort);
        }

        internal void ConnectLocal()
        {
            m_Connection = new NetworkConnection();
            m_Connection.connectionId = 0;
            m_Connection.address = "localServer";
            m_Connection.connected = true;
            NetworkServer.AddLocalClient(m_Connection);
            m_Connection.inbox.Enqueue(new Packet(MsgType.Connect, new byte[0]));
            if (!allClients.Contains(this)) allClients.Add(this);
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return false;
            }
            return m_Connection.Send(msgType, msg);
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public void UnregisterHandler(short msgType)
        {
            handlers.Remove(msgType);
        }

        public void Disconnect()
        {
            if (m_Connection == null) return;
            m_Connection.Disconnect();
            ClientScene.ConnectionLost(m_Connection);
        }

        public void Shutdown()
        {
            // Unlike UNet, where Shutdown also closes the client's connection, this only removes
            // the client from allClients; its connection stays open, but NetworkLoop.Pump no
            // longer handles its frames.
            allClients.Remove(this);
        }

        internal int Pump()
        {
            int handled = 0;
            Packet p;
            while (m_Connection != null && !m_Connection.closed && m_Connection.inbox.TryDequeue(out p))
            {
                handled++;
                try { Handle(p); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
            return handled;
        }

        void Handle(Packet p)
        {
            NetworkMessage msg = NetworkLoop.Message(p.msgType, m_Connection, p.data);
            switch (p.msgType)
            {
                case MsgType.NetworkInfo:
                    m_Connection.connectionId = (int)msg.reader.ReadPackedUInt32();
                    m_Connection.connected = true;
                    msg.msgType = MsgType.Connect;
                    break;
                case MsgType.Disconnect:
                    m_Connection.Disconnect();
                    ClientScene.ConnectionLost(m_Connection);
                    break;
                case MsgType.ObjectSpawn:
                case MsgType.ObjectSpawnScene:
                case MsgType.ObjectDestroy:
                case MsgType.UpdateVars:
                case MsgType.Rpc:
                    ClientScene.Handle(msg);
                    return;
            }
            NetworkMessageDelegate handler;
            if (handlers.TryGetValue(msg.msgType, out handler))
            {
                handler(msg);
            }
            else if (msg.msgType != MsgType.Connect && msg.msgType != MsgType.Disconnect)
            {
                Debug.LogError("NetworkClient: unknown message type " + msg.msgType);
            }
        }
    }
}
