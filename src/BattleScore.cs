/*
 * Keeps the two team scores on the server, with team 0 as blue and team 1 as red, and decides when
 * a team reaches the winning score of 3. BattleController increases the killer's score and then
 * asks DoesTeamWin. The scores are SyncVars, but the client score display is updated through
 * RpcUpdateScoreOnClient, sent from each increase. The server-only methods return 0 or false after
 * a warning when no server is active.
 */
using SoltaRen;
using UnityEngine;
using UnityEngine.Networking;

public partial class BattleScore : NetworkBehaviour
{
    private const int kWinScore = 3;

    [SyncVar]
    private int blueScore;

    [SyncVar]
    private int redScore;

    public override void OnStartServer()
	{
		InitScores();
    }

    [Server]
    private void InitScores()
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void BattleScore::InitScores()' called on client");
            return;
        }

        this.blueScore = 0;
        this.redScore = 0;
    }

    [Server]
    public int GetTeamScore(int team)
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Int32 BattleScore::GetTeamScore(System.Int32)' called on client");
            return 0;
        }

        if (team == Team.kBlueTeam)
        {
            return blueScore;
        }
        else if (team == Team.kRedTeam)
        {
            return redScore;
        }
        else
        {
            // Any team other than 0 or 1 reads as 0.
            Debug.LogError("Failed to get team score. Invalid team value: " + team);
            return 0;
        }
    }

    [Server]
    public void IncreseScoreForTeam(int team)
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void BattleScore::IncreseScoreForTeam(System.Int32)' called on client");
            return;
        }

        int score = 0;
        if (team == Team.kBlueTeam)
        {
            score = ++this.blueScore;
        }
        else if (team == Team.kRedTeam)
        {
            score = ++this.redScore;
        }
        else
        {
            Debug.LogError("Failed to increase team score. Invalid team value: " + team);
            return;
        }

        // Hack: There're some bugs abourt the score. Just in case.
        if (score > kWinScore)
        {
            Debug.LogWarning("Something wrong about the score! Ignore this point for team: " + team);
            return;
        }

        CallRpcUpdateScoreOnClient(score, team);
    }

    [Server]
    public bool DoesTeamWin(int team)
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Boolean BattleScore::DoesTeamWin(System.Int32)' called on client");
            return false;
        }

        if (team == Team.kBlueTeam)
        {
            return blueScore >= kWinScore;
        }
        else if (team == Team.kRedTeam)
        {
            return redScore >= kWinScore;
        }
        else
        {
            Debug.LogError("Failed to set team score. Invalid team value: " + team);
            return false;
        }
    }

    [ClientRpc]
    public void RpcUpdateScoreOnClient(int score, int team)
    {
        // Teams other than 0 or 1 change nothing on clients.
        if (team == Team.kBlueTeam)
        {
            UIBattle.instance.SetBlueScore(score);
        }
        else if (team == Team.kRedTeam)
        {
            UIBattle.instance.SetRedScore(score);
        }
    }
}
