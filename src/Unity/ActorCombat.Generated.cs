// What UNet's weaver generates for ActorCombat: the senders and invokers of its [Command]s and
// [ClientRpc]s (uint[] and HurtData travel through GeneratedNetworkCode).
using UnityEngine;
using UnityEngine.Networking;
using Unity;

public partial class ActorCombat
{
	/// <summary>
	/// Maps each command and RPC name to its static invoker, so incoming messages for this type run
	/// the matching method.
	/// </summary>
	static ActorCombat()
	{
		RegisterCommandDelegate(typeof(ActorCombat), "CmdCreateHurtEffect", InvokeCmdCmdCreateHurtEffect);
		RegisterCommandDelegate(typeof(ActorCombat), "CmdSecondShoot", InvokeCmdCmdSecondShoot);
		RegisterRpcDelegate(typeof(ActorCombat), "RpcCreateHurtEffect", InvokeRpcRpcCreateHurtEffect);
		RegisterRpcDelegate(typeof(ActorCombat), "RpcSecondShoot", InvokeRpcRpcSecondShoot);
	}

	/// <summary>
	/// The hurt-effect command and RPC share one layout: isHit, combatNum, target net ids, shooter
	/// position, hurtData, atkRange. Both invokers read in exactly this order, so changing the
	/// order on one side only would misread every later field.
	/// </summary>
	static NetworkWriter WriteHurtEffect(bool isHit, int combatNum, uint[] targetNetIds, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		NetworkWriter writer = new NetworkWriter();
		writer.Write(isHit);
		// A negative combatNum becomes a large uint (for example, -1 becomes 4294967295), and the
		// (int) cast when reading gives -1 back, in the longest packed form.
		writer.WritePackedUInt32((uint)combatNum);
		GeneratedNetworkCode._WriteArrayUInt32_None(writer, targetNetIds);
		writer.Write(shooterFrontPos);
		GeneratedNetworkCode._WriteHurtData_None(writer, hurtData);
		writer.Write(atkRange);
		return writer;
	}

	/// <summary>
	/// The second-shot command and RPC share this layout the same way: createPos, targets,
	/// hurtData, atkRange.
	/// </summary>
	static NetworkWriter WriteSecondShoot(Vector3 createPos, uint[] targetNetIds, HurtData hurtData, float atkRange)
	{
		NetworkWriter writer = new NetworkWriter();
		writer.Write(createPos);
		GeneratedNetworkCode._WriteArrayUInt32_None(writer, targetNetIds);
		GeneratedNetworkCode._WriteHurtData_None(writer, hurtData);
		writer.Write(atkRange);
		return writer;
	}

	public void CallCmdCreateHurtEffect(bool isHit, int combatNum, uint[] targetNetIds, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		// On the server the command body runs at once with the same arguments and no message; only
		// a client serializes the arguments and sends them.
		if (isServer) { CmdCreateHurtEffect(isHit, combatNum, targetNetIds, shooterFrontPos, hurtData, atkRange); return; }
		SendCommandInternal(WriteHurtEffect(isHit, combatNum, targetNetIds, shooterFrontPos, hurtData, atkRange), "CmdCreateHurtEffect");
	}

	/// <summary>
	/// This single expression stays in step with the writer because C# evaluates arguments left to
	/// right.
	/// </summary>
	protected static void InvokeCmdCmdCreateHurtEffect(NetworkBehaviour obj, NetworkReader reader)
	{
		((ActorCombat)obj).CmdCreateHurtEffect(reader.ReadBoolean(), (int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadArrayUInt32_None(reader),
			reader.ReadVector3(), GeneratedNetworkCode._ReadHurtData_None(reader), reader.ReadSingle());
	}

	public void CallRpcCreateHurtEffect(bool isHit, int combatNum, uint[] targetNetIds, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		// Only an active server sends RPCs; anywhere else this logs an error and sends nothing.
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcCreateHurtEffect called on client."); return; }
		SendRPCInternal(WriteHurtEffect(isHit, combatNum, targetNetIds, shooterFrontPos, hurtData, atkRange), "RpcCreateHurtEffect");
	}

	protected static void InvokeRpcRpcCreateHurtEffect(NetworkBehaviour obj, NetworkReader reader)
	{
		((ActorCombat)obj).RpcCreateHurtEffect(reader.ReadBoolean(), (int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadArrayUInt32_None(reader),
			reader.ReadVector3(), GeneratedNetworkCode._ReadHurtData_None(reader), reader.ReadSingle());
	}

	public void CallCmdSecondShoot(Vector3 createPos, uint[] targetNetIds, HurtData hurtData, float atkRange)
	{
		if (isServer) { CmdSecondShoot(createPos, targetNetIds, hurtData, atkRange); return; }
		SendCommandInternal(WriteSecondShoot(createPos, targetNetIds, hurtData, atkRange), "CmdSecondShoot");
	}

	/// <summary>
	/// Reads createPos, targets, hurtData and atkRange, in the order WriteSecondShoot writes them.
	/// </summary>
	protected static void InvokeCmdCmdSecondShoot(NetworkBehaviour obj, NetworkReader reader)
	{
		((ActorCombat)obj).CmdSecondShoot(reader.ReadVector3(), GeneratedNetworkCode._ReadArrayUInt32_None(reader),
			GeneratedNetworkCode._ReadHurtData_None(reader), reader.ReadSingle());
	}

	public void CallRpcSecondShoot(Vector3 createPos, uint[] targetNetIds, HurtData hurtData, float atkRange)
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcSecondShoot called on client."); return; }
		// Goes to the clients with the same four fields as CmdSecondShoot.
		SendRPCInternal(WriteSecondShoot(createPos, targetNetIds, hurtData, atkRange), "RpcSecondShoot");
	}

	protected static void InvokeRpcRpcSecondShoot(NetworkBehaviour obj, NetworkReader reader)
	{
		((ActorCombat)obj).RpcSecondShoot(reader.ReadVector3(), GeneratedNetworkCode._ReadArrayUInt32_None(reader),
			GeneratedNetworkCode._ReadHurtData_None(reader), reader.ReadSingle());
	}
}
