// Stand-in for UnityEngine.Networking.NetworkBehaviour (UNet). The engine's build step (the weaver)
// does not exist here; the members it would generate are written in the game's classes and call:
//   SendCommandInternal / SendRPCInternal  (a [Command] / [ClientRpc] call, arguments in a NetworkWriter)
//   RegisterCommandDelegate / RegisterRpcDelegate  (static constructor: how to invoke them by name)
//   SetSyncVar, syncVarDirtyBits, syncVarHookGuard, OnSerialize / OnDeserialize  ([SyncVar] fields)
// The weaver also turns every store to a [SyncVar] field into its setter; in its place the server
// compares the [SyncVar] fields with their last sent values each frame and marks changed ones dirty.
// Dirty bits number the [SyncVar] fields base class first, in declaration order (1, 2, 4, ...).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        protected delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        struct Invoker
        {
            public Type type;
            public string name;
            public CmdDelegate call;
        }

        static readonly Dictionary<int, Invoker> s_Commands = new Dictionary<int, Invoker>();
        static readonly Dictionary<int, Invoker> s_Rpcs = new Dictionary<int, Invoker>();
        static readonly Dictionary<Type, FieldInfo[]> s_SyncFields = new Dictionary<Type, FieldInfo[]>();

        [NonSerialized] NetworkIdentity m_Identity;
        [NonSerialized] object[] m_SyncSnapshot;

        NetworkIdentity identity
        {
            get
            {
                if (m_Identity == null) m_Identity = GetComponent<NetworkIdentity>();
                return m_Identity;
            }
        }

        public bool isServer { get { return identity.isServer && NetworkServer.active; } }
        public bool isLocalPlayer { get { return identity.isLocalPlayer; } }
        public bool hasAuthority { get { return identity.hasAuthority; } }
        public bool localPlayerAuthority { get { return identity.localPlayerAuthority; } }
        public NetworkInstanceId netId { get { return identity.netId; } }
        public NetworkConnection connectionToServer { get { return identity.connectionToServer; } }

        [field: NonSerialized] public uint syncVarDirtyBits { get; internal set; }
        [field: NonSerialized] protected bool syncVarHookGuard { get; set; }

        public virtual void OnStartServer() { }
        public virtual void PreStartClient() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnNetworkDestroy() { }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        public void SetDirtyBit(uint dirtyBit) { syncVarDirtyBits |= dirtyBit; }
        public void ClearAllDirtyBits() { syncVarDirtyBits = 0; }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            // UNet's SetSyncVar sets the bit whenever the value changes, on client or server
            // alike; here the bit is set only on the server, and the field is always stored.
            if (!Equals(value, fieldValue) && isServer) SetDirtyBit(dirtyBit);
            fieldValue = value;
        }

        protected static void RegisterCommandDelegate(Type invokeClass, string cmdName, CmdDelegate func)
        {
            s_Commands[Hash(cmdName)] = new Invoker { type = invokeClass, name = cmdName, call = func };
        }

        protected static void RegisterRpcDelegate(Type invokeClass, string rpcName, CmdDelegate func)
        {
            s_Rpcs[Hash(rpcName)] = new Invoker { type = invokeClass, name = rpcName, call = func };
        }

        // A [Command] from this client: runs on the server's copy of this object.
        protected void SendCommandInternal(NetworkWriter writer, string cmdName)
        {
            // UNet's SendCommandInternal also takes a channel id and expects the writer to hold
            // the header, hash and netId already; here the writer holds only the arguments, and
            // Frame adds the rest.
            if (!isLocalPlayer && !hasAuthority)
            {
                Debug.LogWarning("Trying to send command " + cmdName + " for object without authority.");
                return;
            }
            NetworkConnection conn = connectionToServer ?? ClientScene.readyConnection;
            if (conn == null)
            {
                Debug.LogError("Send command " + cmdName + " attempted with no client running.");
                return;
            }
            conn.SendBytes(MsgType.Command, Frame(Hash(cmdName), writer));
        }

        // A [ClientRpc] from the server: runs on every ready client's copy, the host's own included.
        protected void SendRPCInternal(NetworkWriter writer, string rpcName)
        {
            // UNet's version takes a channel id and sends only to ready observers of this object;
            // this one has no channel argument.
            if (!isServer)
            {
                Debug.LogWarning("ClientRpc " + rpcName + " called on un-spawned object or off the server.");
                return;
            }
            NetworkServer.SendToReady(MsgType.Rpc, Frame(Hash(rpcName), writer), true);
        }

        /// <summary>
        /// The layout is packed netId, packed index of this behaviour, int32 name hash, then the
        /// argument bytes; UNet puts the hash before the netId and sends no behaviour index.
        /// </summary>
        byte[] Frame(int hash, NetworkWriter args)
        {
            NetworkWriter w = new NetworkWriter();
            w.WritePackedUInt32(netId.Value);
            w.WritePackedUInt32((uint)Array.IndexOf(identity.behaviours, this));
            w.Write(hash);
            byte[] bytes = args.ToArray();
            for (int i = 0; i < bytes.Length; i++) w.Write(bytes[i]);
            return w.ToArray();
        }

        internal static void Invoke(bool command, int hash, NetworkBehaviour target, NetworkReader reader)
        {
            Invoker invoker;
            if (!(command ? s_Commands : s_Rpcs).TryGetValue(hash, out invoker) || !invoker.type.IsInstanceOfType(target))
            {
                Debug.LogError("Found no " + (command ? "command" : "ClientRpc") + " " + hash + " for " + target);
                return;
            }
            invoker.call(target, reader);
        }

        static int Hash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        FieldInfo[] SyncFields()
        {
            FieldInfo[] fields;
            Type type = GetType();
            if (!s_SyncFields.TryGetValue(type, out fields))
            {
                List<Type> chain = new List<Type>();
                for (Type t = type; t != typeof(NetworkBehaviour); t = t.BaseType) chain.Insert(0, t);
                List<FieldInfo> list = new List<FieldInfo>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(SyncVarAttribute), false)) list.Add(f);
                    }
                }
                s_SyncFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        internal void TakeSyncVarSnapshot()
        {
            FieldInfo[] fields = SyncFields();
            if (m_SyncSnapshot == null) m_SyncSnapshot = new object[fields.Length];
            for (int i = 0; i < fields.Length; i++) m_SyncSnapshot[i] = fields[i].GetValue(this);
        }

        internal void DetectSyncVarChanges()
        {
            if (m_SyncSnapshot == null) return;
            FieldInfo[] fields = SyncFields();
            for (int i = 0; i < fields.Length; i++)
            {
                if (!Equals(fields[i].GetValue(this), m_SyncSnapshot[i])) SetDirtyBit(1u << i);
            }
        }
    }
}
