/*
 * Coordinates one battle across server and clients. On the server it gathers ready players, moves
 * BattleState from ready to ended, hands each kill to BattleScore and picks the winning team. Its
 * client RPCs start the match UI, respawn countdowns and the end screen. PreStartClient must run
 * first: it registers the static instance and fetches the BattleScore, BattleState and BattleTimer
 * components on the same object, which every later step uses. Server entry points return after a
 * warning when called where no server is active.
 */
using System.Collections.Generic;
using SoltaRen;
using UnityEngine;
using UnityEngine.Networking;

public partial class BattleController : NetworkBehaviour
{
	/// <summary>
	/// Set by the first controller to reach PreStartClient and cleared in OnNetworkDestroy; a
	/// second controller only logs an error and does not replace it.
	/// </summary>
	public static BattleController instance;

	private bool shouldCountDownToStart = true;

	private BattleState battleState;

    private BattleScore battleScore;

    private BattleTimer battleTimer;

    /// <summary>
    /// Holds only players who reported ready. Both the ready count and every server-side player
    /// lookup use this list, not all connected players.
    /// </summary>
    private List<Player> allPlayers = new List<Player>();

    /// <summary>
    /// -1 means no winner yet. It becomes 0 or 1 when a kill reaches the winning score or a player
    /// quits.
    /// </summary>
    private int winTeam = Team.kUnknownTeam;

    internal static bool hasGameOver;

    internal static bool hasPlayerReadToFight;

    /// <summary>
    /// Cleared for Tower Defense and VR, so SetPlayerReadyToFight sends RpcStartBattleImmediately
    /// instead of RpcStartBattle.
    /// </summary>
    private bool startWithCountingDown = true;

	public override void OnStartServer()
	{
        hasPlayerReadToFight = false;

        if (GlobalVars.GetGameMode() == GameMode.TowerDefense || GlobalVars.GetGameMode() == GameMode.VR)
        {
            // No count-down for Tower Defense
            this.startWithCountingDown = false;
        }
    }

	public override void PreStartClient()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogError("Battle controller singleton instance is NOT null!");
		}
        // Every later use of battleScore, battleState and battleTimer depends on these lookups
        // having run.
        this.battleScore = GetComponent<BattleScore>();
		this.battleState = GetComponent<BattleState>();
        this.battleTimer = base.GetComponent<BattleTimer>();
        BattleController.hasGameOver = false;
    }

	public override void OnNetworkDestroy()
	{
		// Clearing the static reference lets the next battle's controller register without
		// reaching the error branch.
		instance = null;
	}

    public int GetWinTeam()
    {
        return this.winTeam;
    }

    [Server]
	private Player GetPlayerOnServerById(int id)
	{
		// Off the server this returns null, just as it does for a uid that is not among the ready
		// players.
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'Player BattleController::GetPlayerOnServerById(System.Int32)' called on client");
			return null;
		}
		foreach (Player player in this.allPlayers)
		{
			if (player.uid == id)
			{
				return player;
			}
		}
		return null;
	}

	private int GetPlayerTotalCountOfCurrentMode()
	{
		// OneVOne waits for two ready players; every other mode starts once one is ready.
		if (GlobalVars.GetGameMode() == GameMode.OneVOne)
		{
			return 2;
		}
		return 1;
	}

	[Server]
	private void PlayerDidKillPlayer(Player killer, Player deadPlayer)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void BattleController::PlayerDidKillPlayer(Player,Player)' called on client");
			return;
		}

        // With a winning score of 3, team 0 at 2 scoring again reaches 3, so DoesTeamWin(0) is
        // true and the battle ends with winTeam 0. At 1 it would reach 2, and only the dead
        // player's respawn countdown starts.
        int killerTeam = killer.GetTeam();
        this.battleScore.IncreseScoreForTeam(killerTeam);

        if (this.battleScore.DoesTeamWin(killerTeam))
        {
            // Kills after the end change neither winTeam nor send a second end RPC.
            if (this.battleState.IsEnded() == false)
            {
                this.battleState.SetBattleState(BattleState.kBattleStateEnded);
                this.winTeam = killerTeam;
                CallRpcEndBattle(killerTeam, this.battleScore.GetTeamScore(Team.kBlueTeam), this.battleScore.GetTeamScore(Team.kRedTeam));
            }
        }
        else
        {
            CallRpcStartRespawnCountDown(deadPlayer.uid);
        }
    }

	[Server]
	public void SetPlayerReadyToFight(int playerUid)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void BattleController::SetPlayerReadyToFight(System.Int32)' called on client");
			return;
		}
		Debug.Log("Set player ready: " + playerUid);

        hasPlayerReadToFight = true;

        // A uid already in allPlayers only gets a warning, so no player is counted twice.
        Player player = this.GetPlayerOnServerById(playerUid);
		if (player == null)
		{
			// If this lookup fails nothing is added, but the count check below still runs.
			player = Player.GetPlayerByUid(playerUid);
			if (player ){
				this.allPlayers.Add(player);
            }
			else{
				Debug.LogError("Failed to get player: " + playerUid);
            }
			Debug.Log("Ready count: " + this.allPlayers.Count);

			// The equality test makes the start fire once. In OneVOne the first report gives 1 of
			// 2 and waits, and the second gives 2 and starts.
			if (this.allPlayers.Count == this.GetPlayerTotalCountOfCurrentMode())
			{
				Debug.Log("Should start battle now");
                this.battleState.SetBattleState(BattleState.kBattleStateReadyToFight);
				if (this.shouldCountDownToStart)
				{
                    if (this.startWithCountingDown)
                    {
                        this.CallRpcStartBattle();
                    }
                    else
                    {
                        this.CallRpcStartBattleImmediately();
                    }
				}
			}
		}
		else
		{
			Debug.LogWarning("The player has been ready before!");
		}
	}

    [Server]
    public void PlayerRequestQuit(int playerUid)
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void BattleController::PlayerRequestQuit(System.Int32)' called on client");
            return;
        }

        Debug.Log("Player request quitting the game uid: " + playerUid);

        // The quitter's opponent wins: a quitter on team 0 gives winTeam 1, and any other team
        // gives 0. An unknown uid leaves -1, which is still sent to clients.
        Player player = this.GetPlayerOnServerById(playerUid);
        if (player != null)
        {
            if (player.GetTeam() == Team.kBlueTeam)
            {
                this.winTeam = Team.kRedTeam;
            }
            else
            {
                this.winTeam = Team.kBlueTeam;
            }
        }
        else
        {
            Debug.LogWarning("Player not found on server, uid: " + playerUid);
            this.winTeam = Team.kUnknownTeam;
        }

        // Scores are sent as they stand, so a quit can end a match below the winning score.
        if (this.battleState.IsEnded() == false)
        {
            this.battleState.SetBattleState(BattleState.kBattleStateEnded);
            CallRpcEndBattle(this.winTeam, this.battleScore.GetTeamScore(Team.kBlueTeam), this.battleScore.GetTeamScore(Team.kRedTeam));
        }
    }

	[ClientRpc]
	public void RpcStartRespawnCountDown(int playerUid)
	{
		// Every client receives this. Only the client whose own hero has the uid starts a
		// countdown.
		if (Player.MyHero.uid == playerUid)
		{
			this.battleTimer.TriggerRespawnCountDown(playerUid);
		}
    }

	[ClientRpc]
	public void RpcStartBattle()
	{
        UIBattle.instance.TriggerGameStart();
    }

    [ClientRpc]
    public void RpcStartBattleImmediately()
    {
        UIBattle.instance.StartCountDownDidFinish();
    }

    [Client]
	public void BattleDidStart()
	{
		if (!NetworkClient.active)
		{
			Debug.LogWarning("[Client] function 'System.Void BattleController::BattleDidStart()' called on server");
			return;
		}

		this.battleTimer.StartTimer();

		switch (GlobalVars.GetGameMode())
		{
			case GameMode.OneVOne:
				ARMap.instance.RemoveBarriers();
				break;
			case GameMode.TowerDefense:
			case GameMode.VR:
				MonsterSpawnManager.instance.StartMonsterIn();
				break;
			default:
				break;
		}
	}

	[ClientRpc]
	public void RpcEndBattle(int winTeam, int blueScore, int redScore)
	{
		if (!Player.MyHero.playerProperties.hasDie)
		{
			Player.MyHero.CancelAutoAttack();
			Player.MyHero.Idle();
		}
		hasGameOver = true;
        // Stopping the timer also cancels a running respawn countdown, so a dead hero does not
        // respawn after the end.
        this.battleTimer.StopTimer();

		bool heroWin = Player.MyHero.GetTeam() == winTeam;
        UIBattle.instance.TriggerGameEnd(heroWin);

		if (SettlementData.instance)
		{
			SettlementData.instance.SetWinTeam(winTeam, blueScore, redScore);
		}
	}

	[Server]
	public void KillPlayerOnServer(int killerUid, int deadPlayerUid)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void BattleController::KillPlayerOnServer(System.Int32,System.Int32)' called on client");
			return;
		}

		// Both players are looked up among ready players only. A kill that involves someone who
		// never reported ready is logged and dropped without scoring.
		Player killer = this.GetPlayerOnServerById(killerUid);
		Player deadPlayer = this.GetPlayerOnServerById(deadPlayerUid);
		if (killer == null || deadPlayer == null)
		{
			Debug.LogError("Failed to find players on server! Killer: " + killer + "; dead: " + deadPlayer);
		}
		else
		{
			this.PlayerDidKillPlayer(killer, deadPlayer);
		}
    }

	[Server]
	public void MonsterKillPlayerOnServer(int deadPlayerUid)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void BattleController::MonsterKillPlayerOnServer(System.Int32)' called on client");
			return;
		}
		Player deadPlayer = this.GetPlayerOnServerById(deadPlayerUid);
		if (deadPlayer == null)
		{
			Debug.LogError("Failed to find players on server! Dead: " + deadPlayer);
		}
		else
		{
			// A monster kill scores for neither team; it only starts the victim's respawn
			// countdown.
			this.CallRpcStartRespawnCountDown(deadPlayerUid);
		}
	}
}
