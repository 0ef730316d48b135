// Stand-in for UNet's message types: MessageBase, NetworkMessage (+ handler delegate), MsgType ids,
// NetworkInstanceId and NetworkSystem.EmptyMessage.
using System;

namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            return reader.ReadMessage<TMsg>();
        }
    }

    /// <summary>
    /// UNet's MsgType defines many more ids, such as Owner, AddPlayer and NotReady; this stub keeps
    /// only these ten.
    /// </summary>
    public class MsgType
    {
        // Engine messages (objects, calls, state) and connection events.
        public const short ObjectDestroy = 1;
        public const short Rpc = 2;
        public const short ObjectSpawn = 3;
        public const short Command = 5;
        public const short UpdateVars = 8;
        public const short ObjectSpawnScene = 10;
        public const short NetworkInfo = 11;   // server -> new client: its connection id
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Ready = 35;
    }

    /// <summary>
    /// Unlike UNet's NetworkInstanceId, this struct has no == or != operators and no Invalid or
    /// Zero values, so compare ids with Equals.
    /// </summary>
    [Serializable]
    public struct NetworkInstanceId
    {
        readonly uint value;

        public NetworkInstanceId(uint value) { this.value = value; }

        public uint Value { get { return value; } }
        public bool IsEmpty() { return value == 0; }

        public override bool Equals(object obj) { return obj is NetworkInstanceId && ((NetworkInstanceId)obj).value == value; }
        public override int GetHashCode() { return (int)value; }
        public override string ToString() { return value.ToString(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Event)]
    public class SyncEventAttribute : Attribute { }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class EmptyMessage : MessageBase { }
}
