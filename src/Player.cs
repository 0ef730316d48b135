/*
 * Drives a networked hero actor: it binds the local hero to the on-screen joystick, and it
 * switches the model, collider, transform sync and head bar on or off together from a synced
 * visibility flag. Each frame it clamps the hero to a square area sized in Awake by game mode, and
 * keeps the attack and skill indicators on the hero. A client-side countdown gates attacks and
 * repeats them while targets remain. Death, removal, quit and readiness are sent to the server as
 * commands, and the create pose captured at start is restored on respawn.
 */
using SoltaRen;
using UnityEngine;
using UnityEngine.Networking;

[RequireComponent(typeof(PlayerProperties))]
public partial class Player : Actor
{
	/// <summary>
	/// The one static local hero. Assigning it through MyHero also rebinds the joystick callback.
	/// </summary>
	private static Player myHero;
	internal PlayerProperties playerProperties;

	internal float joystickRadian;

	internal GameObject atkRange;
	internal GameObject skillArrow;
	internal GameObject skillFan;
	internal GameObject skillRange;

	/// <summary>
	/// Yaw in degrees for skill indicators. float.MinValue marks it unset, and Update replaces any
	/// value below -360 with the hero's current facing.
	/// </summary>
	internal float skillDirectionAngle = float.MinValue;
	/// <summary>
	/// Distance from the hero to the center of the skillRange marker. Update uses it together with
	/// skillDirectionAngle.
	/// </summary>
	internal float skillDirectionDistance;

	[SyncVar(hook = "OnShowwingChange")]
	internal bool isShowwing = true;
	/// <summary>
	/// Makes BattleShow play the team spawn effect only on the first time the hero is shown.
	/// </summary>
	private bool firstShowSpawnEffect = true;

	/// <summary>
	/// While true, OnJoystickDrag ignores input. Respawn clears it for the local player.
	/// </summary>
	internal bool lockJoystickForSkill;

	internal static Player MyHero
	{
		get
		{
			return myHero;
		}
		set
		{
			// Setting a hero registers its OnJoystickDrag as the joystick callback, and null
			// unregisters it. OnStartLocalPlayer and Respawn set it, and OnDestroy clears it for
			// the local player only.
			myHero = value;
			if (myHero != null)
			{
				UGUIJoystick.RegisterEvent(new UGUIJoystick.UGUIJoystickDelegate(myHero.OnJoystickDrag));
			}
			else
			{
				UGUIJoystick.RegisterEvent(null);
			}
		}
	}

	/// <summary>
	/// Captured in OnStartClient; Respawn and OnRespawn move the hero back here.
	/// </summary>
	private Vector3 myCreatePos;
	private Vector3 myCreateAngle;

	/// <summary>
	/// Half-width of the square the hero is clamped to. Modes not listed in Awake keep 8.
	/// </summary>
	private float moveLimit = 8f;
	private bool canAutoAtk;
	/// <summary>
	/// Seconds left before Attack is allowed again. Update also fires the auto-attack when it runs
	/// out.
	/// </summary>
	private float attackCliTimer;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The indicators are instantiated without a parent, so they must be destroyed here or they
		// outlive the hero.
		if (atkRange)
		{
			Destroy(atkRange.gameObject);
			atkRange = null;
		}
		if (skillArrow)
		{
			Destroy(skillArrow.gameObject);
			skillArrow = null;
		}
		if (skillFan)
		{
			Destroy(skillFan.gameObject);
			skillFan = null;
		}
		if (skillRange)
		{
			Destroy(skillRange.gameObject);
			skillRange = null;
		}
		if (isLocalPlayer)
		{
			MyHero = null;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (playerHeadBar)
		{
			playerHeadBar.gameObject.SetActive(true);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (playerHeadBar)
		{
			playerHeadBar.gameObject.SetActive(false);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		playerProperties = GetComponent<PlayerProperties>();

		// Overwritten in OnStartClient by the UI's default angle.
		myCreateAngle = trans.eulerAngles;
		// Starts hidden; the isShowwing hook or CmdFirstShow makes it visible.
		BattleShow(false);

		switch (GlobalVars.GetGameMode())
		{
			case GameMode.OneVOne:
				moveLimit = 8f;
				break;
			case GameMode.TowerDefense:
				moveLimit = 12f;
				break;
			case GameMode.VR:
				moveLimit = 12f;
				break;
		}
	}

	public override void OnStartClient()
	{
		// Applies the current synced value at client start so visibility and control UI match it.
		OnShowwingChange(isShowwing);

		myCreatePos = trans.position;
		// The chained assignment sets both the live rotation and the angle restored on respawn.
		trans.eulerAngles = myCreateAngle = UIBattle.instance.myHeroDefaultAngle;
	}

	public override void OnStartLocalPlayer()
	{
		MyHero = this;

		// Sends the uid of each entry marked isMine to the server.
		foreach (PlayerSyncInfo playerSyncInfo in NetRoom.instance.playerSyncInfos.Values)
		{
			if (playerSyncInfo.isMine)
			{
				Debug.Log("playerUid: " + playerSyncInfo.playerUid);
				CallCmdSetUid(playerSyncInfo.playerUid);
			}
		}

		Idle();
	}
	#region ----Network Message----
	[Command]
	private void CmdSetUid(int uid)
	{
		Networkuid = uid;
	}
	#endregion

	protected override void Start()
	{
		base.Start();
		if (UIBattle.instance)
		{
			// The local hero and other players use different head bar prefabs.
			string strPrefabName = isLocalPlayer ? "PlayerHeadBar" : "PlayerHeadBarEnemy";
			playerHeadBar = Instantiate(Resources.Load<GameObject>("Prefabs/UI/" + strPrefabName)).GetComponent<PlayerHeadBar>();
			playerHeadBar.transform.SetParent(UIBattle.instance.playerHeadBarHoder, false);
			playerHeadBar.SetPlayer(this);
			// A disabled collider means the hero is currently hidden by BattleShow(false), so the
			// new head bar starts hidden too.
			if (!capsuleCollider.enabled)
			{
				playerHeadBar.gameObject.SetActive(false);
			}
		}
	}

	#region ----Show&Hide----
	[Command]
	internal void CmdFirstShow(bool b)
	{
		// Runs on the server: it shows the hero and then marks this uid ready to fight.
		NetworkisShowwing = b;

		BattleController.instance.SetPlayerReadyToFight(uid);
	}

	private void OnShowwingChange(bool b)
	{
		// Besides applying visibility, it shows or hides the control UI for the local player.
		NetworkisShowwing = b;
		BattleShow(b);
		if (isLocalPlayer)
		{
			UIBattle.instance.ShowCtrlUI(b);
		}
	}

	/// <summary>
	/// 房间显示
	/// </summary>
	/// <param name="canPlaySpawnEffect">If set to <c>true</c> play the spawn effect.</param>
	internal void RoomShow(bool canPlaySpawnEffect)
	{
		Renderer[] rens = GetComponentsInChildren<Renderer>();
		foreach (var ren in rens)
		{
			ren.enabled = true;
		}
		capsuleCollider.enabled = true;
		// Unlike BattleShow, it leaves SyncTransform off and does not change isShowwing.
		GetComponent<SyncTransform>().enabled = false;

		if (canPlaySpawnEffect)
		{
			PlaySpawnEffect(0);
		}
	}

	/// <summary>
	/// 战斗中显示
	/// </summary>
	/// <param name="showOrHide">If set to <c>true</c> show or hide.</param>
	internal void BattleShow(bool showOrHide)
	{
		// Renderers, collider, SyncTransform and head bar are switched together, so a hidden hero
		// neither draws, collides nor syncs.
		NetworkisShowwing = showOrHide;

		Renderer[] rens = GetComponentsInChildren<Renderer>();
		foreach (var ren in rens)
		{
			ren.enabled = showOrHide;
		}
		capsuleCollider.enabled = showOrHide;
		GetComponent<SyncTransform>().enabled = showOrHide;
		if (playerHeadBar)
		{
			playerHeadBar.gameObject.SetActive(showOrHide);
		}
		if (showOrHide)
		{
			// The first battle show uses the team's colour, whereas RoomShow always passes team 0.
			if (firstShowSpawnEffect)
			{
				PlaySpawnEffect(GetTeam());
				firstShowSpawnEffect = false;
			}
			if (isLocalPlayer)
			{
				actorCombat.PlayEnterSound();
			}
		}
	}
	#endregion

	protected override void Update()
	{
		base.Update();

		// Clamps only x and z, for example with moveLimit 8 a local position (9.5, 0, -3) becomes
		// (8, 0, -3).
		Vector3 pos = trans.localPosition;
		if (pos.x < -moveLimit)
		{
			pos.x = -moveLimit;
		}
		if (pos.x > moveLimit)
		{
			pos.x = moveLimit;
		}
		if (pos.z < -moveLimit)
		{
			pos.z = -moveLimit;
		}
		if (pos.z > moveLimit)
		{
			pos.z = moveLimit;
		}
		trans.localPosition = pos;


		// Indicators are unparented, so they are moved onto the hero each frame and raised
		// slightly above its position.
		if (atkRange && atkRange.activeInHierarchy)
		{
			atkRange.transform.position = trans.position + new Vector3(0, 0.01f, 0);
		}
		if (skillArrow && skillArrow.activeInHierarchy)
		{
			skillArrow.transform.position = trans.position + new Vector3(0, 0.02f, 0);
		}
		if (skillFan && skillFan.activeInHierarchy)
		{
			skillFan.transform.position = trans.position + new Vector3(0, 0.02f, 0);
		}
		if (skillRange && skillRange.activeInHierarchy)
		{
			if (skillDirectionAngle < -360)
			{
				skillDirectionAngle = trans.eulerAngles.y;
			}
			// Degrees become radians. Sin gives x and cos gives z, so 0° points along +z. For
			// example, angle 90 and distance 3 place the marker at offset (3, 0.02, 0).
			float raidan = skillDirectionAngle * Mathf.PI / 180f;
			float x = Mathf.Sin(raidan) * skillDirectionDistance;
			float z = Mathf.Cos(raidan) * skillDirectionDistance;
			skillRange.transform.position = trans.position + new Vector3(x, 0.02f, z);
		}

		if (!BattleController.hasGameOver)
		{
			// The timer only counts down while the game is running. When it expires with
			// auto-attack armed, the next attack fires without input.
			if (attackCliTimer > 0)
			{
				attackCliTimer -= Time.deltaTime;
				if (attackCliTimer <= 0)
				{
					if (canAutoAtk)
					{
						AutoAttack();
					}
				}
			}
		}
	}

	internal void Attack()
	{
		// Starts the countdown from AttackInterval and arms auto-repeat.
		if (attackCliTimer <= 0)
		{
			CheckTargetAndForward(StateController.StateEnum.Attack, actorCombat.attack1.type);
			stateController.ChangeState(StateController.StateEnum.Attack);
			attackCliTimer = actorProperties.AttackInterval;
			canAutoAtk = true;
		}
	}

	private void AutoAttack()
	{
		CheckTargetAndForward(StateController.StateEnum.Attack, actorCombat.attack1.type);
		// Repeats while targets are found. Otherwise it disarms, leaving the timer expired so the
		// next Attack runs immediately.
		if (atkTargets.Count > 0)
		{
			stateController.ChangeState(StateController.StateEnum.Attack);
			attackCliTimer = actorProperties.AttackInterval;
		}
		else
		{
			canAutoAtk = false;
		}
	}

	internal void CancelAutoAttack()
	{
		canAutoAtk = false;
	}

	/// <summary>
	/// 释放技能
	/// </summary>
	/// <returns><c>true</c>, if was skilled, <c>false</c> otherwise.</returns>
	/// <param name="skillNum">Number.</param>
	internal bool Skill(int skillNum)
	{
		// A skill is refused while its info panel is shown. Only slots 1–3 are valid, and the
		// result is whether the state change succeeded.
		if (HasShowInstrution(skillNum))
		{
			return false;
		}
		switch (skillNum)
		{
			case 1: return stateController.ChangeState(StateController.StateEnum.Skill1);
			case 2: return stateController.ChangeState(StateController.StateEnum.Skill2);
			case 3: return stateController.ChangeState(StateController.StateEnum.Skill3);
			default: return false;
		}
	}

	internal override void Walk()
	{
		// Moving cancels auto-attack repeats.
		CancelAutoAttack();
		base.Walk();
	}

	private bool HasShowInstrution(int skillNum)
	{
		// Returns the slot's skillInfoPanel converted to bool; Skill treats true as blocking.
		return UIBattle.instance.heroCtrlUI.skills[skillNum].skillInfoPanel;
	}

	internal override void OnDie(Actor killer)
	{
		base.OnDie(killer);

		canAutoAtk = false;

		// Only the local hero hides its UI and reports the death. In 1v1 every kill is reported,
		// while in TowerDefense and VR only kills by a Monster are reported.
		if (isLocalPlayer)
		{
			UIBattle.instance.heroCtrlUI.HideAllInfoPanel();
			UIBattle.instance.ShowCtrlUI(false);

			if (GlobalVars.GetGameMode() == GameMode.OneVOne)
			{
				CallCmdKillPlayerOnServer(killer.uid, uid);
			}
			else if (GlobalVars.GetGameMode() == GameMode.TowerDefense || GlobalVars.GetGameMode() == GameMode.VR)
			{
				// An exact type comparison, so subclasses of Monster do not match.
				if (killer.GetType() == typeof(Monster))
				{
					CallCmdMonsterKillPlayerOnServer(uid);
				}
			}
		}

		if (atkRange)
		{
			atkRange.SetActive(false);
		}
		if (skillArrow)
		{
			skillArrow.SetActive(false);
		}
		if (skillFan)
		{
			skillFan.SetActive(false);
		}
		if (skillRange)
		{
			skillRange.SetActive(false);
		}

		actorCombat.PlayDieSound();
	}

	[Command]
	private void CmdKillPlayerOnServer(int killerUid, int deadPlayerUid)
	{
		BattleController.instance.KillPlayerOnServer(killerUid, deadPlayerUid);
	}

	[Command]
	private void CmdMonsterKillPlayerOnServer(int deadPlayerUid)
	{
		BattleController.instance.MonsterKillPlayerOnServer(deadPlayerUid);
	}

	internal override void Respawn()
	{
		// A set respawnLock skips the whole respawn, including base.Respawn.
		if (respawnLock)
		{
			return;
		}
		base.Respawn();

		// After game over, the base respawn still runs but the local reset is skipped.
		if (BattleController.hasGameOver)
			return;

		if (isLocalPlayer)
		{
			lockJoystickForSkill = false;
			stateController.Respawn();
			// Reassigning re-registers the joystick callback for the respawned hero.
			MyHero = this;
			trans.position = myCreatePos;
			trans.eulerAngles = myCreateAngle;

		}
	}

	internal override void OnRespawn()
	{
		base.OnRespawn();

		if (BattleController.hasGameOver)
			return;

		// Restores a solid collider, and puts the hero back on its create pose.
		capsuleCollider.isTrigger = false;
		capsuleCollider.enabled = true;
		if (playerHeadBar)
		{
			playerHeadBar.gameObject.SetActive(true);
			playerHeadBar.InitAllSlider();
		}
		trans.position = myCreatePos;
		trans.eulerAngles = myCreateAngle;

		PlaySpawnEffect(GetTeam());
		actorCombat.PlayEnterSound();

		if (isLocalPlayer)
		{
			UIBattle.instance.ShowCtrlUI(true);
			// The local player asks the server to reset HP and MP.
			playerProperties.CallCmdInitHPMP();
		}
	}

	internal void PlaySpawnEffect(int team)
	{
		// Blue team gets the blue effect, and any other team value gets red. The effect follows
		// the hero and is destroyed after 1.5 seconds.
		GameObject effectPrefab = Resources.Load<GameObject>("Effects/" + (team == Team.kBlueTeam ? "RespawnEffectBlue" : "RespawnEffectRed"));
		if (effectPrefab)
		{
			GameObject eff = Instantiate(effectPrefab, trans.position, Quaternion.identity) as GameObject;
			eff.transform.SetParent(trans, true);
			Destroy(eff, 1.5f);
		}
	}

	internal void OnJoystickDrag(bool isActive, float radian)
	{
		// Input is dropped while the hero is hidden, locked for a skill, moving to a target or
		// stunned. Otherwise the joystick walks or idles the hero.
		if (!isShowwing) return;

		if (lockJoystickForSkill)
		{
			return;
		}

		if (moveToTarget)
		{
			return;
		}

		if (HaveBuffEffectStun())
		{
			return;
		}

		if (isActive)
		{
			// Stored negated; Walk reads joystickRadian for direction.
			joystickRadian = -radian;
			Walk();
		}
		else
		{
			Idle();
		}
	}

	internal void RemoveSelf()
	{
		if (isLocalPlayer)
		{
			CallCmdRemoveSelf();
		}
	}

	[Command]
	private void CmdRemoveSelf()
	{
		// Destroyed through the server so the hero is removed for every client.
		NetworkServer.Destroy(gameObject);
	}

	/// <summary>
	/// Creates the indicator on first use and reuses it afterwards. Scale is the diameter, so
	/// radius 3 gives scale 6.
	/// </summary>
	internal void ShowAtkRange(bool show, float radius)
	{
		if (show)
		{
			if (!atkRange)
			{
				atkRange = Instantiate(Resources.Load<GameObject>("Effects/AtkRange"));
			}
			else
			{
				if (!atkRange.activeInHierarchy)
				{
					atkRange.SetActive(true);
				}
			}
			atkRange.transform.localScale = Vector3.one * radius * 2;
		}
		else
		{
			if (atkRange)
			{
				if (atkRange.activeInHierarchy)
				{
					atkRange.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// The arrow is scaled by range, and its radian direction is turned into a yaw, for example π/2
	/// becomes 90°. That yaw is also stored for Update.
	/// </summary>
	internal void ShowSkillArrow(bool show, float range, float raidan)
	{
		if (show)
		{
			if (!skillArrow)
			{
				skillArrow = Instantiate(Resources.Load<GameObject>("Effects/SkillArrow"));
			}
			else
			{
				if (!skillArrow.activeInHierarchy)
				{
					skillArrow.SetActive(true);
				}
			}
			skillArrow.transform.localScale = Vector3.one * range;
			float angle = raidan * 180 / Mathf.PI;
			skillArrow.transform.eulerAngles = new Vector3(0, angle, 0);
			skillDirectionAngle = angle;
		}
		else
		{
			if (skillArrow)
			{
				if (skillArrow.activeInHierarchy)
				{
					skillArrow.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Works like ShowSkillArrow with the fan prefab, and also records the yaw.
	/// </summary>
	internal void ShowSkillFan(bool show, float range, float raidan)
	{
		if (show)
		{
			if (!skillFan)
			{
				skillFan = Instantiate(Resources.Load<GameObject>("Effects/SkillFan"));
			}
			else
			{
				if (!skillFan.activeInHierarchy)
				{
					skillFan.SetActive(true);
				}
			}
			skillFan.transform.localScale = Vector3.one * range;
			float angle = raidan * 180 / Mathf.PI;
			skillFan.transform.eulerAngles = new Vector3(0, angle, 0);
			skillDirectionAngle = angle;
		}
		else
		{
			if (skillFan)
			{
				if (skillFan.activeInHierarchy)
				{
					skillFan.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Only the scale is set here (atkRadius, not doubled). Its position comes from Update using
	/// the stored angle and distance.
	/// </summary>
	internal void ShowSkillRange(bool show, float atkRadius, float skillRangePosDis, float raidan)
	{
		if (show)
		{
			if (!skillRange)
			{
				skillRange = Instantiate(Resources.Load<GameObject>("Effects/SkillRange"));
			}
			else
			{
				if (!skillRange.activeInHierarchy)
				{
					skillRange.SetActive(true);
				}
			}
			skillRange.transform.localScale = Vector3.one * atkRadius;
			float angle = raidan * 180 / Mathf.PI;
			skillDirectionAngle = angle;
			skillDirectionDistance = skillRangePosDis;
		}
		else
		{
			if (skillRange)
			{
				if (skillRange.activeInHierarchy)
				{
					skillRange.SetActive(false);
				}
			}
		}
	}

	internal override int GetTeam()
	{
		// Reads the team from playerProperties.extraData, so the component must exist from Awake
		// onward.
		return playerProperties.extraData.team;
	}

	private bool HaveBuffEffectStun()
	{
		// Scans every effect of every buff for an exact DebuffEffectStun type.
		for (int i = 0; i < buffs.Count; i++)
		{
			foreach (var effect in buffs[i].effects)
			{
				if (effect.GetType() == typeof(DebuffEffectStun))
				{
					return true;
				}
			}
		}
		return false;
	}

	internal uint NetIdValue
	{
		get
		{
			return netId.Value;
		}
	}

	internal static Player GetPlayerByUid(int uid)
	{
		// A linear scan over all Player objects in the scene. It returns the first match, or null
		// if none has the uid.
		Player[] players = FindObjectsOfType<Player>();
		foreach (var p in players)
		{
			if (p.uid == uid)
			{
				return p;
			}
		}
		return null;
	}

	[Command]
	internal void CmdPlayerRequestQuit()
	{
		// The server side handles the quit for this uid.
		BattleController.instance.PlayerRequestQuit(uid);
	}

	internal override Vector3 HurtPos
	{
		get
		{
			// The point 1.4 units above the hero's position.
			return transform.position + new Vector3(0, 1.4f, 0);
		}
	}
}
