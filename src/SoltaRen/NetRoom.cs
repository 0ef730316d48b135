/*
 * Defines the per-player record sent across the network, and a room that holds those records keyed
 * by int. PlayerSyncInfo writes and reads its fields in one fixed order, so Serialize and
 * Deserialize must change together. DestroyRoom disconnects if a connection exists, drops the
 * player records, detaches three networking callbacks and clears the static instance. After that
 * call, the room object cannot be used again.
 */
using UnityEngine;
using System.Collections.Generic;
using SoltaRen;

namespace SoltaRen
{
	public class PlayerSyncInfo : UnityEngine.Networking.MessageBase
	{
		public int connectionId;
		public string userName;
		public string heroId;
		public string heroName;
		public bool hasReady;
		public bool isRoomCreater;
		public bool isRemove;
		public int team;
		public int playerUid;

		public PlayerSyncInfo()
		{
		}

		/// <summary>
		/// True only when a client exists and this record's connection id equals that client's own
		/// connection id.
		/// </summary>
		public bool isMine
		{
			get {
				if (BUNetManager.Instance.client != null)
				{
					return connectionId == BUNetManager.Instance.client.connection.connectionId;
				}
				return false;
			}
		}

		override public void Serialize(UnityEngine.Networking.NetworkWriter writer)
		{
			// Ints are sent as packed unsigned values; a negative int goes out as a large unsigned
			// value, and the cast back on read restores it.
			writer.WritePackedUInt32((uint)connectionId);
			writer.Write(userName);
			writer.Write(heroId);
			writer.Write(heroName);
			writer.Write(hasReady);
			writer.Write(isRoomCreater);
			writer.Write(isRemove);
			writer.WritePackedUInt32((uint)team);
			writer.WritePackedUInt32((uint)playerUid);
		}

		override public void Deserialize(UnityEngine.Networking.NetworkReader reader)
		{
			// Reads must follow the exact field order of Serialize, or every later field is
			// misread.
			connectionId = (int)reader.ReadPackedUInt32();
            userName = reader.ReadString();
			heroId = reader.ReadString();
			heroName = reader.ReadString();
			hasReady = reader.ReadBoolean();
			isRoomCreater = reader.ReadBoolean();
			isRemove = reader.ReadBoolean();
			team = (int)reader.ReadPackedUInt32();
			playerUid = (int)reader.ReadPackedUInt32();
		}
	}

	class NetRoom
	{
		internal HeroInfo currHeroInfo;
		internal int currHeroUid;
		internal Dictionary<int, PlayerSyncInfo> playerSyncInfos;
		internal PlayerSyncInfo localPlayerSyncInfo;

		internal string roomName;
		internal int playerUid;

		internal NetRoom()
		{
			playerSyncInfos = new Dictionary<int, PlayerSyncInfo>();
			localPlayerSyncInfo = new PlayerSyncInfo();
			playerUid = 0;
		}

		static internal NetRoom instance = null;

		internal void DestroyRoom()
		{
			if (BUNetManager.Instance.IsConnected)
			{
				BUNetManager.Instance.Disconnect();
			}
			// The collections are nulled after clearing, so any later access through this room
			// throws.
			playerSyncInfos.Clear();
			playerSyncInfos = null;
			localPlayerSyncInfo = null;

			Net.Networking.instance.OnPlayerSyncInfoUpdate = null;
			Net.Networking.instance.OnDisconnectedCallback = null;
			Net.Networking.instance.OnServerLostClient = null;

			instance = null;
		}
	}
}
