// What UNet's weaver generates for ActorProperties: the [SyncVar]s hp, mp, hasDie (dirty bits 1, 2, 4) and
// the senders and invokers of its [Command]s and [ClientRpc].
using UnityEngine;
using UnityEngine.Networking;

public partial class ActorProperties
{
	/// <summary>
	/// Maps the three command names and the RpcSetDie name to their invokers.
	/// </summary>
	static ActorProperties()
	{
		RegisterCommandDelegate(typeof(ActorProperties), "CmdSetHP", InvokeCmdCmdSetHP);
		RegisterCommandDelegate(typeof(ActorProperties), "CmdSetHPDamage", InvokeCmdCmdSetHPDamage);
		RegisterCommandDelegate(typeof(ActorProperties), "CmdSetMP", InvokeCmdCmdSetMP);
		RegisterRpcDelegate(typeof(ActorProperties), "RpcSetDie", InvokeRpcRpcSetDie);
	}

	/// <summary>
	/// Writes each field whose bit is set, in bit order: hp, mp, hasDie. forceAll sets every bit.
	/// For example, with only mp changed, bits is 2, so only mp is written.
	/// </summary>
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		uint bits = forceAll ? uint.MaxValue : syncVarDirtyBits;
		if ((bits & 1u) != 0u) writer.Write(hp);
		if ((bits & 2u) != 0u) writer.Write(mp);
		if ((bits & 4u) != 0u) writer.Write(hasDie);
		// 7 is 1|2|4, so this is true whenever any of the three fields was written.
		return (bits & 7u) != 0u;
	}

	/// <summary>
	/// Reads the fields in OnSerialize's order, each one where its bit is set; initialState reads
	/// all three.
	/// </summary>
	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		uint bits = initialState ? uint.MaxValue : syncVarDirtyBits;
		if ((bits & 1u) != 0u) hp = reader.ReadSingle();
		if ((bits & 2u) != 0u) mp = reader.ReadSingle();
		if ((bits & 4u) != 0u) hasDie = reader.ReadBoolean();
	}

	public void CallCmdSetHP(float hp)
	{
		// On the server the command runs at once; a client sends the value as a float.
		if (isServer) { CmdSetHP(hp); return; }
		NetworkWriter writer = new NetworkWriter();
		writer.Write(hp);
		SendCommandInternal(writer, "CmdSetHP");
	}

	protected static void InvokeCmdCmdSetHP(NetworkBehaviour obj, NetworkReader reader)
	{
		((ActorProperties)obj).CmdSetHP(reader.ReadSingle());
	}

	public void CallCmdSetHPDamage(float damage)
	{
		if (isServer) { CmdSetHPDamage(damage); return; }
		NetworkWriter writer = new NetworkWriter();
		writer.Write(damage);
		SendCommandInternal(writer, "CmdSetHPDamage");
	}

	protected static void InvokeCmdCmdSetHPDamage(NetworkBehaviour obj, NetworkReader reader)
	{
		((ActorProperties)obj).CmdSetHPDamage(reader.ReadSingle());
	}

	public void CallCmdSetMP(float mp)
	{
		if (isServer) { CmdSetMP(mp); return; }
		NetworkWriter writer = new NetworkWriter();
		writer.Write(mp);
		SendCommandInternal(writer, "CmdSetMP");
	}

	protected static void InvokeCmdCmdSetMP(NetworkBehaviour obj, NetworkReader reader)
	{
		((ActorProperties)obj).CmdSetMP(reader.ReadSingle());
	}

	public void CallRpcSetDie()
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcSetDie called on client."); return; }
		// RpcSetDie has no arguments, so an empty writer is sent, and the name alone picks the
		// method.
		SendRPCInternal(new NetworkWriter(), "RpcSetDie");
	}

	protected static void InvokeRpcRpcSetDie(NetworkBehaviour obj, NetworkReader reader)
	{
		((ActorProperties)obj).RpcSetDie();
	}
}
