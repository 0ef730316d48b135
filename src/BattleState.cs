/*
 * Holds the battle phase as an int on the server and announces each change through a SyncEvent as
 * (new, old). The phase starts at -1 and OnStartServer moves it to NotReady. BattleController
 * later sets ReadyToFight and Ended.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleState : NetworkBehaviour
{
	public delegate void StateChangeDelegate(int newState, int oldState);

	public const int kBattleStateUnknown = -1;

	public const int kBattleStateNotReady = 0;

	public const int kBattleStateReadyToFight = 1;

	public const int kBattleStateStarted = 2;

	public const int kBattleStateEnded = 3;

	/// <summary>
	/// Not synced. Only the server's copy is kept current, which is why IsEnded is server-only.
	/// </summary>
	private int currentState = kBattleStateUnknown;

	[SyncEvent]
	public event StateChangeDelegate EventStateChange;

	[Server]
	public void SetBattleState(int state)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void BattleState::SetBattleState(System.Int32)' called on client");
			return;
		}

        // Setting the current state again fires nothing, so listeners see each transition once.
        if (this.currentState != state)
		{
			int oldState = this.currentState;
			this.currentState = state;
            // With no subscriber the event is null, and invoking it would throw.
            if (this.EventStateChange != null)
            {
                EventStateChange(this.currentState, oldState);
            }
        }
	}

    [Server]
    public bool IsEnded()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Boolean BattleState::IsEnded()' called on client");
			return false;
		}
		return this.currentState == BattleState.kBattleStateEnded;
	}

	public override void OnStartServer()
	{
		this.SetBattleState(BattleState.kBattleStateNotReady);
	}
}
