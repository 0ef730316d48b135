/*
 * Update on the machine with authority spots a pose change and calls CallRpcSync on the server or
 * CallCmdSync on a client. Each sender writes position then rotation into the message, and the
 * static invokers read them back in that order. lastPos and lastRot are shared by Update and
 * Apply, so a pose applied from the network is not later taken for a local change.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 同步位置和朝向：启用时，拥有权威的一方在本地位置或旋转变化后发给其他主机，其他主机照着设置。
/// Keeps a networked object's local position and rotation in step on the other machines while enabled:
/// the machine with authority sends them when they change (a client through a command the server
/// passes on), the others take them.
/// </summary>
public class SyncTransform : NetworkBehaviour
{
	private Vector3 lastPos;
	private Quaternion lastRot;

	/// <summary>
	/// Maps each message name to its invoker, so incoming CmdSync and RpcSync messages reach this
	/// type.
	/// </summary>
	static SyncTransform()
	{
		RegisterCommandDelegate(typeof(SyncTransform), "CmdSync", InvokeCmdCmdSync);
		RegisterRpcDelegate(typeof(SyncTransform), "RpcSync", InvokeRpcRpcSync);
	}

	void Update()
	{
		if (!hasAuthority)
		{
			return;
		}
		Vector3 pos = transform.localPosition;
		Quaternion rot = transform.localRotation;
		// The pose is compared with the one last sent or applied, so an object that does not move
		// sends nothing.
		if (pos != lastPos || rot != lastRot)
		{
			lastPos = pos;
			lastRot = rot;
			if (isServer)
			{
				CallRpcSync(pos, rot);
			}
			else
			{
				CallCmdSync(pos, rot);
			}
		}
	}

	[Command]
	void CmdSync(Vector3 pos, Quaternion rot)
	{
		Apply(pos, rot);
		// The server applies the client's pose and then relays it to the clients.
		CallRpcSync(pos, rot);
	}

	[ClientRpc]
	void RpcSync(Vector3 pos, Quaternion rot)
	{
		// The machine with authority is the source of this pose, so it ignores the relay.
		if (!hasAuthority)
		{
			Apply(pos, rot);
		}
	}

	private void Apply(Vector3 pos, Quaternion rot)
	{
		transform.localPosition = lastPos = pos;
		transform.localRotation = lastRot = rot;
	}

	#region weaver output (UNet's build step does not run here)
	public void CallCmdSync(Vector3 pos, Quaternion rot)
	{
		if (isServer) { CmdSync(pos, rot); return; }
		NetworkWriter writer = new NetworkWriter();
		writer.Write(pos);
		writer.Write(rot);
		SendCommandInternal(writer, "CmdSync");
	}

	protected static void InvokeCmdCmdSync(NetworkBehaviour obj, NetworkReader reader)
	{
		((SyncTransform)obj).CmdSync(reader.ReadVector3(), reader.ReadQuaternion());
	}

	public void CallRpcSync(Vector3 pos, Quaternion rot)
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcSync called on client."); return; }
		NetworkWriter writer = new NetworkWriter();
		writer.Write(pos);
		writer.Write(rot);
		SendRPCInternal(writer, "RpcSync");
	}

	protected static void InvokeRpcRpcSync(NetworkBehaviour obj, NetworkReader reader)
	{
		((SyncTransform)obj).RpcSync(reader.ReadVector3(), reader.ReadQuaternion());
	}
	#endregion
}
