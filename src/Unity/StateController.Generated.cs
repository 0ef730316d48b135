// What UNet's weaver generates for StateController: the senders and invokers of its [Command]s and
// [ClientRpc]s.
using UnityEngine;
using UnityEngine.Networking;

public partial class StateController
{
	/// <summary>
	/// Registers each static invoker under its method name, so an incoming Command or ClientRpc
	/// message with that name reaches the matching Invoke method; these names must equal the
	/// strings the senders pass.
	/// </summary>
	static StateController()
	{
		RegisterCommandDelegate(typeof(StateController), "CmdChangeToIdleInState", InvokeCmdCmdChangeToIdleInState);
		RegisterCommandDelegate(typeof(StateController), "CmdChangeState", InvokeCmdCmdChangeState);
		RegisterRpcDelegate(typeof(StateController), "RpcChangeToIdleInState", InvokeRpcRpcChangeToIdleInState);
		RegisterRpcDelegate(typeof(StateController), "RpcChangeState", InvokeRpcRpcChangeState);
	}

	public void CallCmdChangeToIdleInState()
	{
		// On the server or host the command runs at once, with no message; a client sends it with
		// an empty payload.
		if (isServer) { CmdChangeToIdleInState(); return; }
		SendCommandInternal(new NetworkWriter(), "CmdChangeToIdleInState");
	}

	protected static void InvokeCmdCmdChangeToIdleInState(NetworkBehaviour obj, NetworkReader reader)
	{
		((StateController)obj).CmdChangeToIdleInState();
	}

	public void CallCmdChangeState(StateEnum toStateEnum, float time)
	{
		if (isServer) { CmdChangeState(toStateEnum, time); return; }
		NetworkWriter writer = new NetworkWriter();
		// The payload is the state as an Int32 and then the time as a float;
		// InvokeCmdCmdChangeState reads them in this same order, so changing either side breaks
		// decoding.
		writer.Write((int)toStateEnum);
		writer.Write(time);
		SendCommandInternal(writer, "CmdChangeState");
	}

	/// <summary>
	/// Reads the enum back from its Int32 and the time as a single, in the order CallCmdChangeState
	/// wrote them.
	/// </summary>
	protected static void InvokeCmdCmdChangeState(NetworkBehaviour obj, NetworkReader reader)
	{
		((StateController)obj).CmdChangeState((StateEnum)reader.ReadInt32(), reader.ReadSingle());
	}

	public void CallRpcChangeToIdleInState()
	{
		// Only an active server can send an Rpc; anywhere else the call is logged as an error and
		// dropped.
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcChangeToIdleInState called on client."); return; }
		SendRPCInternal(new NetworkWriter(), "RpcChangeToIdleInState");
	}

	protected static void InvokeRpcRpcChangeToIdleInState(NetworkBehaviour obj, NetworkReader reader)
	{
		((StateController)obj).RpcChangeToIdleInState();
	}

	public void CallRpcChangeState(StateEnum toStateEnum, float time)
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcChangeState called on client."); return; }
		NetworkWriter writer = new NetworkWriter();
		// Same layout as the command: Int32 state, then float time, matching
		// InvokeRpcRpcChangeState.
		writer.Write((int)toStateEnum);
		writer.Write(time);
		SendRPCInternal(writer, "RpcChangeState");
	}

	protected static void InvokeRpcRpcChangeState(NetworkBehaviour obj, NetworkReader reader)
	{
		((StateController)obj).RpcChangeState((StateEnum)reader.ReadInt32(), reader.ReadSingle());
	}
}
