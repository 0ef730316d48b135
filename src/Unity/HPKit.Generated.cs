// What UNet's weaver generates for HPKit: the sender and invoker of its [ClientRpc].
using UnityEngine;
using UnityEngine.Networking;

public partial class HPKit
{
	static HPKit()
	{
		RegisterRpcDelegate(typeof(HPKit), "RpcShow", InvokeRpcRpcShow);
	}

	public void CallRpcShow(bool b, Vector3 pos)
	{
		if (!NetworkServer.active) { Debug.LogError("RPC Function RpcShow called on client."); return; }
		NetworkWriter writer = new NetworkWriter();
		writer.Write(b);
		writer.Write(pos);
		SendRPCInternal(writer, "RpcShow");
	}

	protected static void InvokeRpcRpcShow(NetworkBehaviour obj, NetworkReader reader)
	{
		((HPKit)obj).RpcShow(reader.ReadBoolean(), reader.ReadVector3());
	}
}
