// What UNet's weaver generates for Actor (the build step does not run here): the [SyncVar] uid (dirty bit 1).
using UnityEngine.Networking;

public partial class Actor
{
	public int Networkuid
	{
		get { return uid; }
		set { SetSyncVar(value, ref uid, 1u); }
	}

	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		uint bits = forceAll ? uint.MaxValue : syncVarDirtyBits;
		if ((bits & 1u) != 0u) writer.WritePackedUInt32((uint)uid);
		return (bits & 1u) != 0u;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		uint bits = initialState ? uint.MaxValue : syncVarDirtyBits;
		if ((bits & 1u) != 0u) uid = (int)reader.ReadPackedUInt32();
	}
}
