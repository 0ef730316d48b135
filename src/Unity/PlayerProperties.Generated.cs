// What UNet's weaver generates for PlayerProperties: the senders and invokers of its [Command]s and
// [ClientRpc]s (ExtraData travels through GeneratedNetworkCode).
using UnityEngine;
using UnityEngine.Networking;

public partial class PlayerProperties
{
	/// <summary>
	/// Maps the two command names and three RPC names to their invokers for incoming messages.
	/// </summary>
	static PlayerProperties()
	{
		RegisterCommandDelegate(typeof(PlayerProperties), "CmdInitPropertiesToServer", InvokeCmdCmdInitPropertiesToServer);
		RegisterCommandDelegate(typeof(PlayerProperties), "CmdInitHPMP", InvokeCmdCmdInitHPMP);
		RegisterRpcDelegate(typeof(PlayerProperties), "RpcBroadcastExtraData", InvokeRpcRpcBroadcastExtraData);
		RegisterRpcDelegate(typeof(PlayerProperties), "RpcInitHeadBar", InvokeRpcRpcInitHeadBar);
		RegisterRpcDelegate(typeof(PlayerProperties), "RpcAddOneMedicalBuff", InvokeRpcRpcAddOneMedicalBuff);
	}

	public void CallCmdInitPropertiesToServer(ExtraData extraData)
	{
		// On the server the command gets extraData just as passed, with no write and read in
		// between. When a client calls, the server gets what _ReadExtraData_PlayerProperties reads
		// back from the message.
		if (isServer) { CmdInitPropertiesToServer(extraData); return; }
		NetworkWriter writer = new NetworkWriter();
		// The same GeneratedNetworkCode write and read pair serves this command and
		// RpcBroadcastExtraData, so both messages carry ExtraData in one layout.
		Unity.GeneratedNetworkCode._WriteExtraData_PlayerProperties(writer, extraData);
		SendCommandInternal(writer, "CmdInitPropertiesToServer");
	}

	protected static void InvokeCmdCmdInitPropertiesToServer(NetworkBehaviour obj, NetworkReader reader)
	{
		((PlayerProperties)obj).CmdInitPropertiesToServer(Unity.GeneratedNetworkCode._ReadExtraData_PlayerProperties(reader));
	}

	public void CallCmdInitHPMP()
	{
		// There are no arguments, so a client sends an empty writer.
		if (isServer) { CmdInitHPMP(); return; }
		SendCommandInternal(new NetworkWriter(), "CmdInitHPMP");
	}

	protected static void InvokeCmdCmdInitHPMP(NetworkBehaviour obj, NetworkReader reader)
	{
		((PlayerProperties)obj).CmdInitHPMP();
	}

	public void CallRpcBroadcastExtraData(ExtraData extraData)
	{
		// Only an active server sends RPCs; elsewhere each of these RPC senders logs an error and
		// returns.
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcBroadcastExtraData called on client."); return; }
		NetworkWriter writer = new NetworkWriter();
		Unity.GeneratedNetworkCode._WriteExtraData_PlayerProperties(writer, extraData);
		SendRPCInternal(writer, "RpcBroadcastExtraData");
	}

	protected static void InvokeRpcRpcBroadcastExtraData(NetworkBehaviour obj, NetworkReader reader)
	{
		((PlayerProperties)obj).RpcBroadcastExtraData(Unity.GeneratedNetworkCode._ReadExtraData_PlayerProperties(reader));
	}

	public void CallRpcInitHeadBar(float maxHP, float maxMP)
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcInitHeadBar called on client."); return; }
		NetworkWriter writer = new NetworkWriter();
		// maxHP goes before maxMP, and the invoker reads the two floats in that order; swapping
		// them on one side would swap them on the other.
		writer.Write(maxHP);
		writer.Write(maxMP);
		SendRPCInternal(writer, "RpcInitHeadBar");
	}

	/// <summary>
	/// The two reads match the writer because C# evaluates arguments left to right.
	/// </summary>
	protected static void InvokeRpcRpcInitHeadBar(NetworkBehaviour obj, NetworkReader reader)
	{
		((PlayerProperties)obj).RpcInitHeadBar(reader.ReadSingle(), reader.ReadSingle());
	}

	public void CallRpcAddOneMedicalBuff()
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcAddOneMedicalBuff called on client."); return; }
		// There are no arguments; the name alone selects RpcAddOneMedicalBuff.
		SendRPCInternal(new NetworkWriter(), "RpcAddOneMedicalBuff");
	}

	protected static void InvokeRpcRpcAddOneMedicalBuff(NetworkBehaviour obj, NetworkReader reader)
	{
		((PlayerProperties)obj).RpcAddOneMedicalBuff();
	}
}
