// Stand-in for UnityEngine.Networking.NetworkConnection (UNet) over TCP (System.Net.Sockets).
// A frame on the wire is: int32 length of the rest, int16 message type, payload. A reader thread per
// socket queues whole frames; everything else happens on the main thread, in NetworkLoop.Pump, which
// runs at the start of every frame (PlayerLoop.BeforeUpdate). The host's own client is a pair of
// in-process connections (id 0 on both sides) that hand frames over through the same queues.
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    internal struct Packet
    {
        public short msgType;
        public byte[] data;
        public Packet(short msgType, byte[] data) { this.msgType = msgType; this.data = data; }
    }

    public class NetworkConnection
    {
        public int connectionId = -1;
        public string address;
        public bool isReady;

        internal bool connected;
        internal bool closed;
        internal NetworkConnection peer;   // the other end of the host's in-process pair
        internal readonly ConcurrentQueue<Packet> inbox = new ConcurrentQueue<Packet>();
        TcpClient tcp;
        NetworkStream stream;

        public bool isConnected { get { return connected && !closed; } }
        internal bool isLocal { get { return peer != null; } }

        internal NetworkConnection() { }

        internal NetworkConnection(int id, TcpClient client)
        {
            connectionId = id;
            Attach(client);
            connected = true;
        }

        public virtual bool Send(short msgType, MessageBase msg)
        {
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            return SendBytes(msgType, writer.ToArray());
        }

        internal bool SendBytes(short msgType, byte[] payload)
        {
            if (closed) return false;
            if (peer != null)
            {
                peer.inbox.Enqueue(new Packet(msgType, payload));
                return true;
            }
            if (stream == null) return false;
            byte[] frame = new byte[6 + payload.Length];
            BitConverter.GetBytes(2 + payload.Length).CopyTo(frame, 0);
            BitConverter.GetBytes(msgType).CopyTo(frame, 4);
            payload.CopyTo(frame, 6);
            try
            {
                lock (stream) stream.Write(frame, 0, frame.Length);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("NetworkConnection " + connectionId + " send failed: " + e.Message);
                return false;
            }
        }

        public void Disconnect()
        {
            closed = true;
            isReady = false;
            if (tcp != null) tcp.Close();
        }

        // Client side: connects on a worker thread; the server's NetworkInfo frame (our id) or a
        // Disconnect marker (failure) arrives through the inbox.
        internal void ConnectAsync(string ip, int port)
        {
            address = ip;
            Thread t = new Thread(() =>
            {
                TcpClient client = new TcpClient();
                try
                {
                    client.Connect(ip, port);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("NetworkClient: connect to " + ip + ":" + port + " failed: " + e.Message);
                    inbox.Enqueue(new Packet(MsgType.Disconnect, new byte[0]));
                    return;
                }
                if (closed) { client.Close(); return; }
                Attach(client);
                ReadLoop();
            });
            t.IsBackground = true;
            t.Start();
        }

        internal void StartReading()
        {
            Thread t = new Thread(ReadLoop);
            t.IsBackground = true;
            t.Start();
        }

        void Attach(TcpClient client)
        {
            tcp = client;
            tcp.NoDelay = true;
            stream = tcp.GetStream();
            if (address == null) address = tcp.Client.RemoteEndPoint.ToString();
        }

        void ReadLoop()
        {
            try
            {
                byte[] header = new byte[4];
                while (ReadExact(header))
                {
                    byte[] body = new byte[BitConverter.ToInt32(header, 0)];
                    if (body.Length < 2 || !ReadExact(body)) break;
                    byte[] payload = new byte[body.Length - 2];
                    Array.Copy(body, 2, payload, 0, payload.Length);
                    inbox.Enqueue(new Packet(BitConverter.ToInt16(body, 0), payload));
                }
            }
            catch (Exception) { }
            inbox.Enqueue(new Packet(MsgType.Disconnect, new byte[0]));
        }

        bool ReadExact(byte[] buffer)
        {
            int done = 0;
            while (done < buffer.Length)
            {
                int n = stream.Read(buffer, done, buffer.Length - done);
                if (n <= 0) return false;
                done += n;
            }
            return true;
        }

        public override string ToString()
        {
            return "connectionId: " + connectionId + " address: " + address;
        }
    }

    // Runs the networking on the main thread: queued frames of the server and of every client,
    // then the server's SyncVar changes. Subscribed once to PlayerLoop.BeforeUpdate.
    internal static class NetworkLoop
    {
        static bool hooked;

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            PlayerLoop.BeforeUpdate += Pump;
        }

        internal static void Pump()
        {
            // Host-local frames can answer each other within one frame; a few passes settle them.
            for (int pass = 0; pass < 8; pass++)
            {
                int handled = NetworkServer.Pump();
                foreach (NetworkClient client in NetworkClient.allClients.ToArray())
                {
                    handled += client.Pump();
                }
                if (handled == 0) break;
            }
            NetworkServer.SendSyncVars();
        }

        internal static NetworkMessage Message(short msgType, NetworkConnection conn, byte[] data)
        {
            NetworkMessage msg = new NetworkMessage();
            msg.msgType = msgType;
            msg.conn = conn;
            msg.reader = new NetworkReader(data);
            return msg;
        }
    }
}
