/*
 * Drives an actor's attack and skill presentation over the network: it holds six Combat slots,
 * plays voice and prop sounds, and turns a hit report into hurt or flying effects on every client.
 * CmdCreateHurtEffect runs on the server and forwards its arguments unchanged to
 * RpcCreateHurtEffect. On each client that RPC stores currCombatNum, resolves the slot, applies a
 * self buff for exact Player actors and spawns EffectHit or EffectFly prefabs for the targets
 * found by net id. CmdSecondShoot is relayed the same way but reuses the stored currCombatNum, so
 * it depends on an earlier hurt-effect RPC on that client.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public partial class ActorCombat : NetworkBehaviour {
	/// <summary>
	/// Per-attack settings; hurtEffPrefab needs an EffectHit component for the hit path and an
	/// EffectFly component for the miss path and second shots.
	/// </summary>
	[System.Serializable]
	public class Combat{
		public Type type;
		public ParticleSystem propEffect;
		public AudioClip[] propSounds;
		public float fanAngle = 60f;

		public GameObject hurtEffPrefab;
		public Transform hurtEffPos;
		public bool hurtEffFollowPos;
		/// <summary>
		/// True spawns one shared effect for all hit targets and allows CheckJump; false spawns one
		/// effect per target.
		/// </summary>
		public bool hurtEffSpawnAlways = false;

		public bool jumpToTarget = false;
		/// <summary>
		/// Distance CheckJump leaves between the actor and the point it jumps toward.
		/// </summary>
		public float jumpToTargetOffset;

		public Transform buffPos;

		public bool playAnim = true;
		public float hurtNormalizedTime = 0.4f;

		public AudioClip[] words;
	}
	public enum Type{
		NorAtkSingle, NorAtkMulti, SkillNormal, SkillArrow, SkillFan, SkillFreeRange, SkillBodyRange
	}

	public Combat attack1;
	public Combat attack2;
	public Combat attack3;
	public Combat skill1;
	public Combat skill2;
	public Combat skill3;

	public AudioClip[] enterSounds;
	public AudioClip[] randomSounds;
	public AudioClip[] getHitSounds;
	public AudioClip[] dieSounds;

	private AudioSource audioSource;

	internal Combat currCombat;
	/// <summary>
	/// Set by RpcCreateHurtEffect and read later by RpcSecondShoot to find the same slot.
	/// </summary>
	internal int currCombatNum;

	protected Actor actor;

	void Awake()
	{
		actor = GetComponent<Actor> ();
	}

	internal void PlayEnterSound()
	{
		PlaySound (enterSounds);
	}
	internal void PlayRandomSound()
	{
		PlaySound (randomSounds);
	}
	internal void PlayGetHitSound()
	{
		PlaySound (getHitSounds);
	}
	internal void PlayDieSound()
	{
		PlaySound (dieSounds);
	}
	internal void PlayCombatWord(Combat combat)
	{
		if (combat.words != null && combat.words.Length > 0) {
			PlaySound (combat.words);
		}
	}
	/// <summary>
	/// Finds or adds an AudioSource once and caches it. A new clip is skipped while one is still
	/// playing, so voices never overlap. Range(int, int) excludes the upper bound: with 3 clips the
	/// index is 0, 1 or 2.
	/// </summary>
	private void PlaySound(AudioClip[] clips)
	{
		if (clips != null && clips.Length > 0) {
			if (!audioSource) {
				audioSource = GetComponent<AudioSource> ();
				if (!audioSource) {
					audioSource = gameObject.AddComponent<AudioSource> ();
				}
			}
			if (!audioSource.isPlaying) {
				int clipNum = UnityEngine.Random.Range (0, clips.Length);
				audioSource.clip = clips [clipNum];
				audioSource.Play ();
			}
		}
	}

	/// <summary>
	/// Each of these handlers plays the prop effect of one fixed slot.
	/// </summary>
	void Attack1PropEffect()
	{
		DoCombat (attack1);
	}
	void Attack2PropEffect()
	{
		DoCombat (attack2);
	}
	void Attack3PropEffect()
	{
		DoCombat (attack3);
	}
	void Skill1PropEffect()
	{
		DoCombat (skill1);
	}
	void Skill2PropEffect()
	{
		DoCombat (skill2);
	}
	void Skill3PropEffect()
	{
		DoCombat (skill3);
	}
	/// <summary>
	/// Plays the slot's particle effect and one random prop sound at the actor's position; both
	/// parts are optional.
	/// </summary>
	internal void DoCombat(Combat combat)
	{
		if (combat.propEffect) {
			combat.propEffect.Play ();
		}
		if (combat.propSounds != null && combat.propSounds.Length > 0) {
			int clipNum = UnityEngine.Random.Range (0, combat.propSounds.Length);
			SoundPlayer.PlayClipAtPoint (combat.propSounds[clipNum], this.transform.position);
		}
	}

	#region Hurt Effect
	[Command]
	internal void CmdCreateHurtEffect(bool isHit, int combatNum, uint[] targetNetIds, 
		Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		CallRpcCreateHurtEffect (isHit, combatNum, targetNetIds, shooterFrontPos, hurtData, atkRange);
	}
	[ClientRpc]
	private void RpcCreateHurtEffect(bool isHit, int combatNum, uint[] targetNetIds, 
		Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		// Stored before anything else so that a later RpcSecondShoot resolves the same slot.
		currCombatNum = combatNum;
		Combat combat = GetCombat (combatNum);
		// Exact type comparison, so an object of a class derived from Player takes no buff here.
		if (actor.GetType () == typeof(Player)) {
			Player player = actor as Player;
			//创建buff效果
			CreateBuff(player, player, hurtData);
		}

		CreateHurtEff (isHit, combat, targetNetIds, shooterFrontPos, hurtData, atkRange);
	}

	/// <summary>
	/// Only entries flagged isBuff are applied; called with the same player as shooter and target,
	/// so the buff lands on the caster.
	/// </summary>
	private void CreateBuff(Player shooter, Player target, HurtData hurtData)
	{
		DeOrBuff buff = shooter.playerProperties.GetDeOrBuffBySkillNum (hurtData.skillNum);
		if (buff != null && buff.isBuff) {
			buff.SetInfo (shooter, shooter.actorCombat.currCombat, target);
			target.AddBuff (buff);
		}
	}

	private void CreateHurtEff(bool isHit, Combat combat, uint[] targetNetIds, 
		Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		if (isHit) {
			Actor[] targets = GetTargetsById (targetNetIds);
			if (combat.hurtEffSpawnAlways) {
				CheckJump (combat, targets, shooterFrontPos);
				Vector3 pos = shooterFrontPos;
				if (combat.hurtEffPos) {
					pos = combat.hurtEffPos.position;
				}
				GameObject effect = Instantiate (combat.hurtEffPrefab, pos, Quaternion.identity) as GameObject;
				// SetParent with false keeps local values, and zeroing localPosition then pins the
				// effect exactly on hurtEffPos.
				if (combat.hurtEffFollowPos) {
					//特效的位置跟随角色
					effect.transform.SetParent (combat.hurtEffPos, false);
					effect.transform.localPosition = Vector3.zero;
				}
				// One effect instance receives Hurt once per target.
				for (int i = 0; i < targets.Length; i++) {
					effect.GetComponent<EffectHit> ().Hurt (actor, combat, targets [i], hurtData);
				}
			} else {
				Vector3 pos = Vector3.zero;
				bool hasPosValue = false;
				if (combat.hurtEffPos) {
					hasPosValue = true;
					pos = combat.hurtEffPos.position;
				}
				for (int i = 0; i < targets.Length; i++) {
					// Without hurtEffPos, each target's effect spawns at that target's HurtPos.
					if (!hasPosValue) {
						pos = targets[i].HurtPos;
					}
					GameObject effect = Instantiate (combat.hurtEffPrefab, pos, Quaternion.identity) as GameObject;
					if (combat.hurtEffFollowPos) {
						//特效的位置跟随角色
						effect.transform.SetParent (combat.hurtEffPos, false);
						effect.transform.localPosition = Vector3.zero;
					}
					effect.GetComponent<EffectHit> ().Hurt (actor, combat, targets [i], hurtData);
				}
			}
		} else {
			if (combat.hurtEffPrefab) {
				Actor[] targets = GetTargetsById (targetNetIds);
				// The miss path places the effect at hurtEffPos, so that transform must be set.
				GameObject ef = Instantiate (combat.hurtEffPrefab, combat.hurtEffPos.position, Quaternion.identity) as GameObject;
				if (combat.hurtEffFollowPos) {
					ef.transform.SetParent (combat.hurtEffPos, false);
					ef.transform.localPosition = Vector3.zero;
				}
				// Only the first resolved target is aimed at; null when no id matched.
				Actor targetActor = targets.Length > 0 ? targets[0] : null;
				ef.GetComponent<EffectFly> ().SetInfo (actor, combat, targetActor, shooterFrontPos, hurtData, atkRange);
			}
		}
	}

	//检查位移攻击(移动到目标附近)
	private void CheckJump(Combat combat, Actor[] targets, Vector3 shooterFrontPos)
	{
		//位移到目标附近
		if (combat.jumpToTarget) {
			Vector3 actorPos = actor.trans.position;
			// SkillFreeRange aims at shooterFrontPos even with no targets; other types aim at the
			// first target and need at least one.
			if (combat.type == Type.SkillFreeRange || targets.Length > 0) {
				if (combat.type != Type.SkillFreeRange && targets.Length > 0) {
					shooterFrontPos = targets[0].trans.position;
				}
				// Example: actor at (0,0,0), aim point (10,y,0), offset 2 gives angle 0 and a new
				// position of (8,y,0), so the actor stops short along the XZ direction and takes
				// the aim point's height.
				float angle = Mathf.Atan2 (shooterFrontPos.z - actor.trans.position.z,
					shooterFrontPos.x - actor.trans.position.x);
				actorPos = shooterFrontPos - new Vector3 (
					Mathf.Cos (angle) * combat.jumpToTargetOffset, 0f,
					Mathf.Sin (angle) * combat.jumpToTargetOffset
				);
			}
			// When no aim point applies, this writes back the current position and the actor does
			// not move.
			actor.trans.position = actorPos;
		}
	}
	//通过目标的ID获取目标
	private Actor[] GetTargetsById(uint[] targetNetIds)
	{
		List<Actor> targetList = new List<Actor>();
		if (targetNetIds != null && targetNetIds.Length > 0) {
			// Scans every spawned client object, so results follow the dictionary's order, not the
			// id array's. Unknown ids are skipped, and each object is added at most once.
			foreach (var identity in ClientScene.objects.Values) {
				if (identity) {
					for (int j = 0; j < targetNetIds.Length; j++) {
						if (identity.netId.Value == targetNetIds [j]) {
							targetList.Add (identity.GetComponent<Actor> ());
							break;
						}
					}
				}
			}
		}
		return targetList.ToArray ();
	}
	//通过技能编号获取攻击配置
	private Combat GetCombat(int combatNum)
	{
		Combat combat = null;
		// 1 to 3 map to the attacks and 4 to 6 to the skills; any other number gives null.
		switch (combatNum) {
		case 1: combat = attack1;
			break;
		case 2: combat = attack2;
			break;
		case 3: combat = attack3;
			break;
		case 4: combat = skill1;
			break;
		case 5: combat = skill2;
			break;
		case 6: combat = skill3;
			break;
		}
		return combat;
	}

	#endregion Hurt Effect

	#region Second Shoot
	//二次飞行
	[Command]
	internal void CmdSecondShoot(Vector3 createPos, uint[] targetNetIds, HurtData hurtData, float atkRange)
	{
		CallRpcSecondShoot (createPos, targetNetIds, hurtData, atkRange);
	}
	[ClientRpc]
	private void RpcSecondShoot(Vector3 createPos, uint[] targetNetIds, HurtData hurtData, float atkRange)
	{
		Combat combat = GetCombat(currCombatNum);

		Actor[] targets = GetTargetsById (targetNetIds);
		for (int j = 0; j < targets.Length; j++) {
			//开始飞行技能
			EffectFly effFly = combat.hurtEffPrefab.GetComponent<EffectFly> ();
			GameObject ef = Instantiate (effFly.hitPrefab, createPos, Quaternion.identity) 
				as GameObject;
			ef.GetComponent<EffectFly> ().SetInfo (actor, combat,
				targets [j], Vector3.zero, hurtData, atkRange);

		}
	}
	#endregion Second Shoot
}
