/*
 * Relays player sync info through a lazily created singleton. A client sends its PlayerSyncInfo to
 * the server under message type 2001. The server stamps it with the sender's connection id and a
 * fresh uid, stores it in NetRoom's dictionary, and sends every stored entry to every connection
 * under type 2002. Clients merge what they receive into their own NetRoom dictionary, drop entries
 * marked for removal and raise OnPlayerSyncInfoUpdate. The host and client handler registrations
 * must run before those messages can be handled, and disconnect events are simply forwarded to
 * optional delegates.
 */
using UnityEngine;
using UnityEngine.Networking;
using SoltaRen;
using System.Collections.Generic;

namespace Net {
	public class Networking
	{
		static private Networking _instance;
		internal static Networking instance {
			get
			{
				if (_instance == null)
				{
					_instance = new Networking ();
				}
				return _instance;
			}
		}

		// Custom message type
		class CustomMsgType
		{
			internal const short SendToServer = 2001;
			internal const short SendToAllClient = 2002;
		};
		
		// events
		public delegate void DeleOnPlayerSyncInfo ();
		public DeleOnPlayerSyncInfo OnPlayerSyncInfoUpdate;
		
		public BUNetManager.DelegateEmpty OnDisconnectedCallback;
		public BUNetManager.DelegateEmpty OnServerLostClient;

		internal void DisconnectedCallback() {
			if (OnDisconnectedCallback != null) {
				OnDisconnectedCallback ();
			}
		}
		
		internal void ServerLostClient() {
			if (OnServerLostClient != null) {
				OnServerLostClient();
			}
		}
		
		internal void RegisterHostHandlers()
		{
			NetworkServer.RegisterHandler(CustomMsgType.SendToServer, SendPlayerSyncInfoResponceOnServer);
		}
		
		internal void RegisterClientHandlers()
		{
			BUNetManager.Instance.client.RegisterHandler(CustomMsgType.SendToAllClient, SendPlayerSyncInfoResponceOnClient);
		}
		
		internal void SendPlayerSyncInfoToAll(PlayerSyncInfo playerSyncInfo) {
			// Sending is skipped without any message when there is no client or it is not
			// connected.
			if (BUNetManager.Instance.client != null && BUNetManager.Instance.IsConnected) {
				BUNetManager.Instance.client.Send (CustomMsgType.SendToServer, playerSyncInfo);
			}
		}
		
		// Send Player info of other players(on Server)
		private void SendPlayerSyncInfoResponceOnServer(NetworkMessage message)
		{
			PlayerSyncInfo info = message.ReadMessage<PlayerSyncInfo> ();
			// The sender's entry is keyed by the connection the message arrived on
			info.connectionId = message.conn.connectionId;
			// The uid counter advances on every received message, so a player who sends twice gets
			// a new uid each time.
			info.playerUid = NetRoom.instance.playerUid ++;
			// Add or update player sync info
			if (NetRoom.instance.playerSyncInfos.ContainsKey (info.connectionId)) {
				NetRoom.instance.playerSyncInfos[info.connectionId] = info;
			} else {
				NetRoom.instance.playerSyncInfos.Add (info.connectionId, info);
			}
			// Forward this message to all players
			for (int i = 0; i < NetworkServer.connections.Count; i++) {
				if (NetworkServer.connections[i] != null) {
					int connID = NetworkServer.connections[i].connectionId;
					foreach (PlayerSyncInfo syncInfo in NetRoom.instance.playerSyncInfos.Values) {
						NetworkServer.SendToClient(connID, 
		                                           CustomMsgType.SendToAllClient, syncInfo);
					}
				}
			}
		}
		
		// Send Player info of other players(on Client)
		private void SendPlayerSyncInfoResponceOnClient(NetworkMessage message)
		{
			PlayerSyncInfo info = message.ReadMessage<PlayerSyncInfo>();
			if (NetRoom.instance != null)
			{
				// Add or update the info
				if (NetRoom.instance.playerSyncInfos.ContainsKey (info.connectionId)){
					NetRoom.instance.playerSyncInfos[info.connectionId] = info;
				} else {
					NetRoom.instance.playerSyncInfos.Add (info.connectionId, info);
				}
				// Remove logged out player
				var tmpDict = new Dictionary<int, PlayerSyncInfo>(NetRoom.instance.playerSyncInfos);
				foreach (PlayerSyncInfo pi in tmpDict.Values) {
					if (pi.isRemove) {
						NetRoom.instance.playerSyncInfos.Remove(pi.connectionId);
					}
				}
				tmpDict = null;				
			}

			if (OnPlayerSyncInfoUpdate != null) {
				OnPlayerSyncInfoUpdate ();
			}			
		}

	}
}
