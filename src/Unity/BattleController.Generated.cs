// What UNet's weaver generates for BattleController: the senders and invokers of its [ClientRpc]s.
using UnityEngine;
using UnityEngine.Networking;

public partial class BattleController
{
	/// <summary>
	/// Maps the four RPC names to their invokers so clients can run them from incoming messages.
	/// </summary>
	static BattleController()
	{
		RegisterRpcDelegate(typeof(BattleController), "RpcStartRespawnCountDown", InvokeRpcRpcStartRespawnCountDown);
		RegisterRpcDelegate(typeof(BattleController), "RpcStartBattle", InvokeRpcRpcStartBattle);
		RegisterRpcDelegate(typeof(BattleController), "RpcStartBattleImmediately", InvokeRpcRpcStartBattleImmediately);
		RegisterRpcDelegate(typeof(BattleController), "RpcEndBattle", InvokeRpcRpcEndBattle);
	}

	public void CallRpcStartRespawnCountDown(int playerUid)
	{
		// Only an active server sends these RPCs; elsewhere each one logs an error and returns.
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcStartRespawnCountDown called on client."); return; }
		NetworkWriter writer = new NetworkWriter();
		// A negative uid survives the trip: -1 is sent as 4294967295, and the (int) cast when
		// reading gives -1 again.
		writer.WritePackedUInt32((uint)playerUid);
		SendRPCInternal(writer, "RpcStartRespawnCountDown");
	}

	protected static void InvokeRpcRpcStartRespawnCountDown(NetworkBehaviour obj, NetworkReader reader)
	{
		((BattleController)obj).RpcStartRespawnCountDown((int)reader.ReadPackedUInt32());
	}

	public void CallRpcStartBattle()
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcStartBattle called on client."); return; }
		// There are no arguments, so the writer is empty, and the message name alone selects
		// RpcStartBattle.
		SendRPCInternal(new NetworkWriter(), "RpcStartBattle");
	}

	protected static void InvokeRpcRpcStartBattle(NetworkBehaviour obj, NetworkReader reader)
	{
		((BattleController)obj).RpcStartBattle();
	}

	public void CallRpcStartBattleImmediately()
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcStartBattleImmediately called on client."); return; }
		// Like CallRpcStartBattle, this is a message with no arguments.
		SendRPCInternal(new NetworkWriter(), "RpcStartBattleImmediately");
	}

	protected static void InvokeRpcRpcStartBattleImmediately(NetworkBehaviour obj, NetworkReader reader)
	{
		((BattleController)obj).RpcStartBattleImmediately();
	}

	public void CallRpcEndBattle(int winTeam, int blueScore, int redScore)
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcEndBattle called on client."); return; }
		NetworkWriter writer = new NetworkWriter();
		// The fields are written as winTeam, blueScore, redScore, and the invoker reads them in
		// the same order; swapping two on one side would swap the values on the other.
		writer.WritePackedUInt32((uint)winTeam);
		writer.WritePackedUInt32((uint)blueScore);
		writer.WritePackedUInt32((uint)redScore);
		SendRPCInternal(writer, "RpcEndBattle");
	}

	/// <summary>
	/// The three reads follow the writer because C# evaluates arguments left to right.
	/// </summary>
	protected static void InvokeRpcRpcEndBattle(NetworkBehaviour obj, NetworkReader reader)
	{
		((BattleController)obj).RpcEndBattle((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
	}
}
