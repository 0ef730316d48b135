// Stand-in for UnityEngine.Networking.NetworkIdentity (UNet): the network id of a GameObject and
// its roles on this machine. assetId is the Resources path its prefab was loaded from; a scene object
// gets a scene id (its place among the scene's networked objects, from 1).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    [DisallowMultipleComponent]
    public sealed class NetworkIdentity : MonoBehaviour
    {
        // Players' own client has authority over them (as the game's hero prefabs are set up).
        public bool localPlayerAuthority = true;

        // Runtime state: not copied by Instantiate.
        [NonSerialized] NetworkBehaviour[] m_Behaviours;
        [NonSerialized] bool m_Destroyed;

        [field: NonSerialized] public NetworkInstanceId netId { get; internal set; }
        public string assetId { get { return gameObject.resourcePath; } }
        [field: NonSerialized] public bool isServer { get; internal set; }
        [field: NonSerialized] public bool isClient { get; internal set; }
        [field: NonSerialized] public bool isLocalPlayer { get; internal set; }
        [field: NonSerialized] public short playerControllerId { get; internal set; }
        [field: NonSerialized] public NetworkConnection connectionToServer { get; internal set; }
        [field: NonSerialized] public NetworkConnection connectionToClient { get; internal set; }
        [field: NonSerialized] public NetworkConnection clientAuthorityOwner { get; internal set; }

        [NonSerialized] internal uint sceneId;
        [NonSerialized] internal bool isPlayer;
        [NonSerialized] internal bool clientAuthority;
        [NonSerialized] internal bool clientHasAuthority;

        internal bool ownerHasAuthority { get { return clientAuthority || (isPlayer && localPlayerAuthority); } }

        public bool hasAuthority
        {
            get
            {
                if (isServer)
                {
                    return clientAuthorityOwner == null || clientAuthorityOwner.isLocal || !ownerHasAuthority;
                }
                return clientHasAuthority;
            }
        }

        internal NetworkBehaviour[] behaviours
        {
            get
            {
                if (m_Behaviours == null) m_Behaviours = GetComponents<NetworkBehaviour>();
                return m_Behaviours;
            }
        }

        internal void StartClient()
        {
            foreach (NetworkBehaviour b in behaviours) b.PreStartClient();
            foreach (NetworkBehaviour b in behaviours) b.OnStartClient();
            if (hasAuthority)
            {
                foreach (NetworkBehaviour b in behaviours) b.OnStartAuthority();
            }
            if (isLocalPlayer)
            {
                foreach (NetworkBehaviour b in behaviours) b.OnStartLocalPlayer();
            }
        }

        internal void NetworkDestroyed()
        {
            if (m_Destroyed) return;
            m_Destroyed = true;
            foreach (NetworkBehaviour b in behaviours) b.OnNetworkDestroy();
        }

        // The scene's networked objects in layout order (spawned prefab copies excluded).
        internal static List<NetworkIdentity> SceneIdentities()
        {
            List<NetworkIdentity> list = new List<NetworkIdentity>();
            foreach (GameObject go in PlayerLoop.SceneObjects())
            {
                if (go.resourcePath != null) continue;
                NetworkIdentity id = go.GetComponent<NetworkIdentity>();
                if (id != null) list.Add(id);
            }
            return list;
        }

        void OnDestroy()
        {
            if (isServer && NetworkServer.active) NetworkServer.Unspawn(this);
            else if (isClient) ClientScene.Forget(this);
        }
    }
}
