// What UNet's weaver generates for BattleScore: the [SyncVar]s blueScore and redScore (dirty bits 1, 2) and
// the sender and invoker of its [ClientRpc].
using UnityEngine;
using UnityEngine.Networking;

public partial class BattleScore
{
	static BattleScore()
	{
		// Maps RpcUpdateScoreOnClient to its invoker for incoming messages.
		RegisterRpcDelegate(typeof(BattleScore), "RpcUpdateScoreOnClient", InvokeRpcRpcUpdateScoreOnClient);
	}

	/// <summary>
	/// Writes blueScore under bit 1 and redScore under bit 2 as packed uints; forceAll writes both.
	/// It returns true if either was written, since 3 is 1|2.
	/// </summary>
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		uint bits = forceAll ? uint.MaxValue : syncVarDirtyBits;
		if ((bits & 1u) != 0u) writer.WritePackedUInt32((uint)blueScore);
		if ((bits & 2u) != 0u) writer.WritePackedUInt32((uint)redScore);
		return (bits & 3u) != 0u;
	}

	/// <summary>
	/// Reads in the same order as OnSerialize, each field where its bit is set; initialState reads
	/// both.
	/// </summary>
	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		uint bits = initialState ? uint.MaxValue : syncVarDirtyBits;
		if ((bits & 1u) != 0u) blueScore = (int)reader.ReadPackedUInt32();
		if ((bits & 2u) != 0u) redScore = (int)reader.ReadPackedUInt32();
	}

	public void CallRpcUpdateScoreOnClient(int score, int team)
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcUpdateScoreOnClient called on client."); return; }
		NetworkWriter writer = new NetworkWriter();
		// score goes before team, the order in which the invoker reads them.
		writer.WritePackedUInt32((uint)score);
		writer.WritePackedUInt32((uint)team);
		SendRPCInternal(writer, "RpcUpdateScoreOnClient");
	}

	protected static void InvokeRpcRpcUpdateScoreOnClient(NetworkBehaviour obj, NetworkReader reader)
	{
		((BattleScore)obj).RpcUpdateScoreOnClient((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
	}
}
