/*
 * Holds an actor's synced HP, MP and death flag. The base class returns zero or None for every
 * stat and leaves the percent-add hooks empty, so subclasses supply real values. Damage to HP is
 * applied on the server. MP is reduced locally by the owning client and then pushed to the server.
 */
using UnityEngine;
using UnityEngine.Networking;

//角色属性
public partial class ActorProperties : NetworkBehaviour {
	[SyncVar]
	protected float hp;
	[SyncVar]
	protected float mp;
	[SyncVar]
	internal bool hasDie;

	protected Actor actor;

	//Progress Bar Position
	public float headBarHeight = 3.25f;

	internal float HP
	{
		get { return hp; }
	}
	internal float MP
	{
		get { return mp; }
	}
	/// <summary>
	/// These stats return 0 here; subclasses override them.
	/// </summary>
	internal virtual float AttackInterval
	{
		get{ return 0;}
	}
	internal virtual float MoveSpeedNormal
	{
		get{ return 0;}
	}
	internal virtual float MoveSpeed
	{
		get{ return 0; }
	}
	internal virtual float AttackRadius(StateController.StateEnum stateEnum)
	{
		return 0f;
	}
	internal virtual HurtData.Type HurtType(StateController.StateEnum stateEnum)
	{
		return HurtData.Type.None;
	}
	internal virtual float OutputHurt(StateController.StateEnum stateEnum, HurtData.Type type)
	{
		return 0f;
	}
	internal virtual float physicalCut
	{
		get{ return 0f;}
	}
	internal virtual float magicalCut
	{
		get{ return 0f;}
	}
	internal virtual float NeedMP(int skillNum)
	{
		return 0f;
	}

	protected virtual void Awake()
	{
		actor = GetComponent<Actor> ();
	}
	
	protected virtual void Start () 
	{
	}
	protected virtual void Update()
	{}
	internal virtual void AddHPPercent(float percentValue)
	{
	}
	internal virtual void AddMPPercent(float percentValue)
	{
	}

	internal void SetHPDamage(float damage)
	{
		// Only the owning client may send damage; calls from other clients do nothing.
		if (hasAuthority) {
            CallCmdSetHPDamage(damage);
		}
	}
	[Command]
	protected void CmdSetHP(float hp)
	{
		this.hp = hp;
	}
	[Command]
	private void CmdSetHPDamage(float damage)
	{
		// Clamped at zero: hp 30 minus damage 50 stores 0.
		float value = hp;
		value -= damage;
		if (value < 0) {
			value = 0;
		}
		hp = value;	
	
		// The hasDie check keeps repeated lethal hits from sending the death RPC again.
		if (hp <= 0f && !hasDie) 
		{
			CallRpcSetDie ();
		}
	}
	[ClientRpc]
	private void RpcSetDie()
	{
		actor.Die ();

		hasDie = true;
	}
	
    internal void SetMPDamage(int skillNum)
    {
		if (hasAuthority) {
			float needMP = NeedMP (skillNum);
			// A negative cost skips the deduction. At 0 or below, MP is clamped and that skill's
			// UI button at index skillNum is locked.
			if (needMP >= 0) {
				mp = mp - needMP;
				if (mp <= 0) {
					mp = 0f;
					UIBattle.instance.heroCtrlUI.skills [skillNum].Lock (true);
				}
				CallCmdSetMP (mp);
			}
		}
    }
	[Command]
	protected void CmdSetMP(float mp)
	{
		this.mp = mp;
	}
}
