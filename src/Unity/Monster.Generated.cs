// What UNet's weaver generates for Monster: the [SyncVar] canFadeOutAndDestroy (dirty bit 2, after Actor's uid).
using UnityEngine.Networking;

public partial class Monster
{
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		bool wrote = base.OnSerialize(writer, forceAll);
		uint bits = forceAll ? uint.MaxValue : syncVarDirtyBits;
		if ((bits & 2u) != 0u) { writer.Write(canFadeOutAndDestroy); wrote = true; }
		return wrote;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		base.OnDeserialize(reader, initialState);
		uint bits = initialState ? uint.MaxValue : syncVarDirtyBits;
		if ((bits & 2u) != 0u) canFadeOutAndDestroy = reader.ReadBoolean();
	}
}
