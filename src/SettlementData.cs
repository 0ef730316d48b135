/*
 * Keeps the end-of-match summary for a one-versus-one game. It holds one record per team, filled
 * from the room's synced players, and adds up damage dealt and taken by player uid. It also stores
 * the winning team and both scores. The object survives scene loads, so a result screen can read
 * it after battle. Players must be loaded before damage is reported; a uid that matches neither
 * record is only logged.
 */
using UnityEngine;
using SoltaRen;

public class SettlementData : MonoBehaviour
{
	static public SettlementData instance = null;

	public struct PlayerData
	{
		public int playerUid;
		public string name;
		public string heroID;
		public float totalOutput;
		public float totalGetHurt;
		public bool isMe;
	}

	private int _blueScore;
	private int _redScore;
	private int _winTeam = Team.kUnknownTeam;
	
	private PlayerData bluePlayer;
	private PlayerData redPlayer;
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogError("SettlementData already exists!");
		}

		DontDestroyOnLoad(this.gameObject);
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Every synced player in the room goes through AddPlayer, which files it by team, so
	/// NetRoom.instance must exist when this is called.
	/// </summary>
	public void LoadPlayers()
	{
		foreach (var playerInfo in NetRoom.instance.playerSyncInfos.Values)
		{
			AddPlayer(playerInfo);
		}
	}

	public void SetWinTeam(int team, int blueScore, int redScore)
	{
		_winTeam = team;
		_blueScore = blueScore;
		_redScore = redScore;
	}
	
	public void AddPlayer(PlayerSyncInfo info)
	{
		// A second player on the same team overwrites the earlier record, because each team has
		// only one slot.
		int team = info.team;
		if (team == Team.kBlueTeam)
		{
			Debug.Log("Settle blue player");
			bluePlayer = GetDataFromPlayerInfo(info);
		}
		else if (team == Team.kRedTeam)
		{
			Debug.Log("Settle red player");
			redPlayer = GetDataFromPlayerInfo(info);
		}
		else
		{
			Debug.LogError("Unknown team when adding a player in SettlementData. Team: " + team);
		}
	}
	
	public void PlayerDidOutput(int playerUid, float output)
	{
		// Before any player is added, both records hold uid 0, so a report for uid 0 lands on the
		// blue record.
		if (bluePlayer.playerUid == playerUid)
		{
			bluePlayer.totalOutput += output;
		}
		else if (redPlayer.playerUid == playerUid)
		{
			redPlayer.totalOutput += output;
		}
		else
		{
			Debug.LogError("Unhandled player uid: " + playerUid + " Blue: " + bluePlayer.playerUid + " Red: " + redPlayer.playerUid);
		}
	}
	
	public void PlayerDidGetHurt(int playerUid, float hurt)
	{
		if (bluePlayer.playerUid == playerUid)
		{
			bluePlayer.totalGetHurt += hurt;
		}
		else if (redPlayer.playerUid == playerUid)
		{
			redPlayer.totalGetHurt += hurt;
		}
		else
		{
			Debug.LogError("Unhandled player uid: " + playerUid + " blue: " + bluePlayer.playerUid + " red: " + redPlayer.playerUid);
		}
	}
	
	public bool DidIWin()
	{
		// When neither record is the local player, the result for the red team is returned.
		if (bluePlayer.isMe)
		{
			return (_winTeam == Team.kBlueTeam);
		}
		else
		{
			return (_winTeam == Team.kRedTeam);
		}
	}

	private PlayerData GetDataFromPlayerInfo(PlayerSyncInfo playerInfo)
	{
		// Totals start at zero, so adding a player again discards their earlier output and damage.
		PlayerData data = new PlayerData();
		data.playerUid = playerInfo.playerUid;
		data.name = playerInfo.userName;
		data.heroID = playerInfo.heroId;
		data.totalOutput = 0;
		data.totalGetHurt = 0;
		data.isMe = playerInfo.isMine;
		Debug.Log("Create settle player: " + data.name + " Uid: " + data.playerUid + " heroID: " + data.heroID);
		return data;
	}

	public PlayerData GetBluePlayer()
	{
		return bluePlayer;
	}

	public PlayerData GetRedPlayer()
	{
		return redPlayer;
	}

	public int GetBlueScore()
	{
		return _blueScore;
	}

	public int GetRedScore()
	{
		return _redScore;
	}

	/// <summary>
	/// Both sums are used to compare each player's share of the match total.
	/// </summary>
	public float GetAllPlayersTotalOutput()
	{
		return bluePlayer.totalOutput + redPlayer.totalOutput;
	}

	public float GetAllPlayersTotalGetHurt()
	{
		return bluePlayer.totalGetHurt + redPlayer.totalGetHurt;
	}
}
