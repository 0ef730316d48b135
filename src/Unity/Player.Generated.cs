// What UNet's weaver generates for Player: the [SyncVar] isShowwing (dirty bit 2, after Actor's uid; hook
// OnShowwingChange) and the senders and invokers of its [Command]s.
using UnityEngine.Networking;

public partial class Player
{
	/// <summary>
	/// Maps each of the six command names to its invoker, so the server runs the method when a
	/// client's message arrives.
	/// </summary>
	static Player()
	{
		RegisterCommandDelegate(typeof(Player), "CmdSetUid", InvokeCmdCmdSetUid);
		RegisterCommandDelegate(typeof(Player), "CmdFirstShow", InvokeCmdCmdFirstShow);
		RegisterCommandDelegate(typeof(Player), "CmdKillPlayerOnServer", InvokeCmdCmdKillPlayerOnServer);
		RegisterCommandDelegate(typeof(Player), "CmdMonsterKillPlayerOnServer", InvokeCmdCmdMonsterKillPlayerOnServer);
		RegisterCommandDelegate(typeof(Player), "CmdRemoveSelf", InvokeCmdCmdRemoveSelf);
		RegisterCommandDelegate(typeof(Player), "CmdPlayerRequestQuit", InvokeCmdCmdPlayerRequestQuit);
	}

	/// <summary>
	/// This is the setter for isShowwing that the network sees: it raises the hook for the host and
	/// marks the change for sending.
	/// </summary>
	public bool NetworkisShowwing
	{
		get { return isShowwing; }
		set
		{
			// The host's own client shares this object: it sees the change through the hook here.
			if (NetworkServer.localClientActive && !syncVarHookGuard)
			{
				// The guard keeps a hook that sets NetworkisShowwing again from re-entering
				// itself.
				syncVarHookGuard = true;
				// This runs before SetSyncVar, so during the hook isShowwing still holds the old
				// value and value holds the new one.
				OnShowwingChange(value);
				syncVarHookGuard = false;
			}
			// Stores the value under dirty bit 2; bit 1 belongs to Actor's uid.
			SetSyncVar(value, ref isShowwing, 2u);
		}
	}

	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		// Actor's part writes uid under bit 1 first and isShowwing follows under bit 2, so
		// OnDeserialize must also call base first. wrote is true if either part wrote.
		bool wrote = base.OnSerialize(writer, forceAll);
		uint bits = forceAll ? uint.MaxValue : syncVarDirtyBits;
		if ((bits & 2u) != 0u) { writer.Write(isShowwing); wrote = true; }
		return wrote;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		base.OnDeserialize(reader, initialState);
		// The first state assigns isShowwing directly and does not call the hook.
		if (initialState)
		{
			isShowwing = reader.ReadBoolean();
		}
		else if ((syncVarDirtyBits & 2u) != 0u)
		{
			// Later updates hand the value to OnShowwingChange; this branch does not assign
			// isShowwing itself.
			OnShowwingChange(reader.ReadBoolean());
		}
	}

	public void CallCmdSetUid(int uid)
	{
		if (isServer) { CmdSetUid(uid); return; }
		NetworkWriter writer = new NetworkWriter();
		// uids go as packed uints, and the (int) cast on reading restores negative values such as
		// -1.
		writer.WritePackedUInt32((uint)uid);
		SendCommandInternal(writer, "CmdSetUid");
	}

	protected static void InvokeCmdCmdSetUid(NetworkBehaviour obj, NetworkReader reader)
	{
		((Player)obj).CmdSetUid((int)reader.ReadPackedUInt32());
	}

	public void CallCmdFirstShow(bool b)
	{
		if (isServer) { CmdFirstShow(b); return; }
		NetworkWriter writer = new NetworkWriter();
		writer.Write(b);
		SendCommandInternal(writer, "CmdFirstShow");
	}

	protected static void InvokeCmdCmdFirstShow(NetworkBehaviour obj, NetworkReader reader)
	{
		((Player)obj).CmdFirstShow(reader.ReadBoolean());
	}

	public void CallCmdKillPlayerOnServer(int killerUid, int deadPlayerUid)
	{
		if (isServer) { CmdKillPlayerOnServer(killerUid, deadPlayerUid); return; }
		NetworkWriter writer = new NetworkWriter();
		// killerUid goes before deadPlayerUid, the order in which the invoker reads them.
		writer.WritePackedUInt32((uint)killerUid);
		writer.WritePackedUInt32((uint)deadPlayerUid);
		SendCommandInternal(writer, "CmdKillPlayerOnServer");
	}

	protected static void InvokeCmdCmdKillPlayerOnServer(NetworkBehaviour obj, NetworkReader reader)
	{
		((Player)obj).CmdKillPlayerOnServer((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
	}

	public void CallCmdMonsterKillPlayerOnServer(int deadPlayerUid)
	{
		if (isServer) { CmdMonsterKillPlayerOnServer(deadPlayerUid); return; }
		NetworkWriter writer = new NetworkWriter();
		writer.WritePackedUInt32((uint)deadPlayerUid);
		SendCommandInternal(writer, "CmdMonsterKillPlayerOnServer");
	}

	protected static void InvokeCmdCmdMonsterKillPlayerOnServer(NetworkBehaviour obj, NetworkReader reader)
	{
		((Player)obj).CmdMonsterKillPlayerOnServer((int)reader.ReadPackedUInt32());
	}

	public void CallCmdRemoveSelf()
	{
		if (isServer) { CmdRemoveSelf(); return; }
		// There are no arguments, so an empty writer is sent.
		SendCommandInternal(new NetworkWriter(), "CmdRemoveSelf");
	}

	protected static void InvokeCmdCmdRemoveSelf(NetworkBehaviour obj, NetworkReader reader)
	{
		((Player)obj).CmdRemoveSelf();
	}

	public void CallCmdPlayerRequestQuit()
	{
		if (isServer) { CmdPlayerRequestQuit(); return; }
		SendCommandInternal(new NetworkWriter(), "CmdPlayerRequestQuit");
	}

	protected static void InvokeCmdCmdPlayerRequestQuit(NetworkBehaviour obj, NetworkReader reader)
	{
		((Player)obj).CmdPlayerRequestQuit();
	}
}
