/*
 * Runs one attack swing for an actor and sends its damage over the network. Enter picks the combat
 * config, caps the hit moment and calls CheckPlayAnimtion, which either starts the clip or fires
 * at once. Update then waits for the clip to reach the hit moment and calls
 * LocalPlayerCreateHurtEff on the authority side. That method gathers target net ids by combat
 * type, and StartCommad packs a HurtData and sends the create-hurt-effect command.
 * actor.hasShootEffect stays false from Enter until the hit is produced, and Exit sets it back to
 * true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 攻击行为
/// </summary>
class StateAttack : State
{
    /// <summary>
    /// Enter sets 1 to 3 for the normal attacks, and StateSkill sets 4 to 6 for skills. Update and
    /// StartCommad both branch on this value.
    /// </summary>
    protected int combatNum;								// 伤害配置表ID
    /// <summary>
    /// Capped at 0.8 in Enter.
    /// </summary>
    protected float hitNormalizedTime;						// 受击时间（大于此值命中）
    protected string[] animNames = new string[] { "Attack1", "Attack2", "Attack3" };
    /// <summary>
    /// Keeps its value between entries because StateController caches one instance per state, so
    /// successive attacks cycle through the clips.
    /// </summary>
    private int animIndex;									// 动画下标
    protected bool canPlayAnim;								// 能否播放攻击动画
    /// <summary>
    /// Used only when there is no animation. It starts at 0.01 seconds, and Update returns to Idle
    /// when it runs out.
    /// </summary>
    private float timer;
    /// <summary>
    /// Makes the animated path fire its hit once per swing.
    /// </summary>
    protected bool hasCreateHitEffect;						//是否已经创建伤害特效

	internal StateAttack (Actor actor) : base(actor)
	{
	}

	internal override void Enter (float time)
	{
        // 贴地会受到地面的阻力，将受力设为０
        actor.hasShootEffect = false;
		hasCreateHitEffect = false;

        // Stops any leftover motion before the swing starts.
        InitRigibody();
        // The index advances before use and wraps at the clip count, so a fresh instance starts on
        // the second clip: 0 becomes 1 (Attack2), then 2, then 0.
        animIndex++;
		if (animIndex > animNames.Length - 1) {
			animIndex = 0;
		}

        switch (animIndex)
        {
            case 0:
                actor.actorCombat.currCombat = actor.actorCombat.attack1;
                hitNormalizedTime = actor.actorCombat.attack1.hurtNormalizedTime;
                canPlayAnim = actor.actorCombat.attack1.playAnim;
                break;
            case 1:
                actor.actorCombat.currCombat = actor.actorCombat.attack2;
                hitNormalizedTime = actor.actorCombat.attack2.hurtNormalizedTime;
                canPlayAnim = actor.actorCombat.attack2.playAnim;
                break;
            case 2:
                actor.actorCombat.currCombat = actor.actorCombat.attack3;
                hitNormalizedTime = actor.actorCombat.attack3.hurtNormalizedTime;
                canPlayAnim = actor.actorCombat.attack3.playAnim;
                break;
        }
        // Capped because Update leaves the state once normalized time reaches 0.8, and a later hit
        // moment would never be reached. At exactly 0.8 both checks pass in the same frame, and
        // the hit check runs first.
        if(hitNormalizedTime > 0.8f)
        {
            hitNormalizedTime = 0.8f;
        }
        // StartCommad later sends skillNum as combatNum - 3, so normal attacks send -2 to 0.
        combatNum = animIndex + 1;

        // Must run after currCombat is set, because both the immediate hit path and the combat
        // word read it.
        CheckPlayAnimtion();
    }

    /// <summary>
    /// 初始化刚体
    /// </summary>
    protected void InitRigibody()
    {
        actor.rigibd.velocity = Vector3.zero;
        actor.rigibd.angularVelocity = Vector3.zero;
    }

    /// <summary>
    /// 检查是否要播放动画
    /// </summary>
    protected virtual void CheckPlayAnimtion()
    {
        // With an animation, the hit waits for Update. Without one, the combat runs and the hit is
        // sent at once, and the short timer lets Update return to Idle about one frame later.
        if (canPlayAnim)
        {
            AnimCrossFade(animNames[animIndex], 0.1f);
        }
        else
        {
            timer = 0.01f;
            actor.actorCombat.DoCombat(actor.actorCombat.currCombat);
            LocalPlayerCreateHurtEff();         //本机玩家自己产生特效
        }

        // Random.Range(0, 100) returns 0 to 99, so the normal Attack state plays the combat word
        // on half its swings. Every other state using this class, such as skills and AIAttack,
        // plays it every time.
        if (actor.stateController.currStateEnum == StateController.StateEnum.Attack)
        {
            if (Random.Range(0, 100) < 50)
            {
                actor.actorCombat.PlayCombatWord(actor.actorCombat.currCombat);
            }
        }
        else
        {
            actor.actorCombat.PlayCombatWord(actor.actorCombat.currCombat);
        }
    }

    /// <summary>
    /// 更新当前状态
    /// </summary>
    internal override void Update ()
	{
        base.Update();

        if (canPlayAnim)
        {
            // Nothing is checked until the animator reports this clip as its current state. This
            // keeps the previous clip's normalized time from triggering the hit or the exit.
            if (actor.animator.GetCurrentAnimatorStateInfo(0).IsName(animNames[animIndex]))
            {
                // Speed matching applies only to normal attacks. Skills, with combatNum 4 to 6,
                // play at their own speed.
                if (combatNum <= 3)
                {
                    CheckAndSetAnimatorSpeed();
                }

                // Only the authority side gathers targets and sends the damage command. Other
                // clients just play the clip.
                if (isAuthorityPlayer)
                {
                    if (!hasCreateHitEffect)
                    {
                        if (actor.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= hitNormalizedTime)
                        {
                            LocalPlayerCreateHurtEff();         //本机玩家自己产生特效
							hasCreateHitEffect = true;
                        }
                    }
                }

                if (actor.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.8f)
                {
					// Each client leaves locally instead of by command, since each one entered
					// this state from the same RPC. The return skips the facing update for this
					// frame.
					ChangeToIdleInState (false);
                    return;
                }
            }
        }
        else
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
					ChangeToIdleInState (false);
				}
            }
        }

        // Normal attack types keep facing the nearest target every frame on every client. Skill
        // types keep their current facing.
        if (actor.actorCombat.currCombat.type == ActorCombat.Type.NorAtkSingle
            || actor.actorCombat.currCombat.type == ActorCombat.Type.NorAtkMulti)
        {
            if (actor.nearestTarget)
            {
                actor.trans.LookAt(actor.nearestTarget.trans);
            }
        }
    }

    /// <summary>
    /// Speeds the clip up so one swing fits in the attack interval: a 1.5 s clip with a 1.0 s
    /// interval plays at speed 1.5. A clip shorter than the interval keeps its current speed.
    /// </summary>
    private void CheckAndSetAnimatorSpeed()
    {
        if (actor.animator.GetCurrentAnimatorStateInfo(0).length >= actor.actorProperties.AttackInterval)
        {
            float speed = actor.animator.GetCurrentAnimatorStateInfo(0).length / actor.actorProperties.AttackInterval;
            if (actor.animator.speed != speed)
            {
                actor.animator.speed = speed;
            }
        }

    }

    internal override void Exit()
    {
        base.Exit();
        if(actor.GetType() == typeof(Player))
        {
            (actor as Player).lockJoystickForSkill = false;
        }
        // Undoes any speed set by CheckAndSetAnimatorSpeed.
        actor.animator.speed = 1;
        // Set even if the swing was cut off before its hit, so StateController stops blocking
        // ordinary state changes after the attack ends.
        actor.hasShootEffect = true;
    }

    /// <summary>
    /// 本机玩家创建伤害特效
    /// </summary>
    protected virtual void LocalPlayerCreateHurtEff()
    {
        // This runs on every client, so from here on StateController allows any change, not only
        // skills, stun and death.
        actor.hasShootEffect = true;
        if (isAuthorityPlayer)
        {
            uint[] targetNetIds = null;
            GameObject hurtEffPrefab = actor.actorCombat.currCombat.hurtEffPrefab;
            bool isHit = hurtEffPrefab ? (hurtEffPrefab.GetComponent<EffectHit>() ? true : false) : false;
            // Every case below ends in StartCommad, and when no target qualifies targetNetIds
            // stays null and the command is still sent. Combat types without a case send nothing.
            switch (actor.actorCombat.currCombat.type)
            {
                case ActorCombat.Type.NorAtkSingle:

                    // Single-target types use the nearest target only, and no team check is made
                    // here.
                    if (actor.nearestTarget)
                    {
                        targetNetIds = new uint[] 
                        { 
                            actor.nearestTarget.GetComponent<NetworkIdentity>().netId.Value, 
                        };
                    }

                    StartCommad(isHit, targetNetIds);
                    break;
                case ActorCombat.Type.NorAtkMulti:
                    List<uint> netIds = new List<uint>();
                    int count = actor.atkTargets.Count;
                    if (count > 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            Actor target = actor.atkTargets[i];
                            if(target && target.GetTeam() != actor.GetTeam())
                            {
                                Vector3 forward = actor.trans.TransformDirection(Vector3.forward);
                                Vector3 targetDir = target.trans.position - actor.trans.position;
                                // A target counts when it is on another team and within half the
                                // fan angle of the actor's forward. With fanAngle 90, that means
                                // less than 45 degrees to either side.
                                if(Vector3.Angle(forward, targetDir) < actor.actorCombat.currCombat.fanAngle * 0.5f)
                                {
                                    netIds.Add(target.GetComponent<NetworkIdentity>().netId.Value);
                                }
                            }
                        }
                    }
                    // An empty result is sent as null rather than as an empty array.
                    if (netIds.Count > 0)
                    {
                        targetNetIds = netIds.ToArray();
                    }

                    StartCommad(isHit, targetNetIds);
                    break;
                case ActorCombat.Type.SkillNormal:
                    if (actor.nearestTarget)
                    {
                        targetNetIds = new uint[] 
                        { 
                            actor.nearestTarget.GetComponent<NetworkIdentity>().netId.Value, 
                        };
                    }
                    StartCommad(isHit, targetNetIds);
                    break;
                case ActorCombat.Type.SkillArrow:
                    if (actor.nearestTarget)
                    {
                        targetNetIds = new uint[] 
                        { 
                            actor.nearestTarget.GetComponent<NetworkIdentity>().netId.Value, 
                        };
                    }
                    StartCommad(isHit, targetNetIds);
                    break;
                case ActorCombat.Type.SkillFan:
                    netIds = new List<uint>();
                    count = actor.atkTargets.Count;
                    if (count > 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            Actor target = actor.atkTargets[i];
                            if(target && target.GetTeam() != actor.GetTeam())
                            {
                                Vector3 forward = actor.trans.TransformDirection(Vector3.forward);
                                Vector3 targetDir = target.trans.position - actor.trans.position;
                                if(Vector3.Angle(forward, targetDir) < actor.actorCombat.currCombat.fanAngle * 0.5f)
                                {
                                    netIds.Add(target.GetComponent<NetworkIdentity>().netId.Value);
                                }
                            }
                        }
                    }
                    if (netIds.Count > 0)
                    {
                        targetNetIds = netIds.ToArray();
                    }

                    StartCommad(isHit, targetNetIds);
                    break;
                case ActorCombat.Type.SkillFreeRange:
                    // Free-range skills search with half the attack radius. CheckTargetAndForward
                    // refreshes atkTargets before they are read, and this list is not filtered by
                    // team here.
                    float targetRadius = actor.actorProperties.AttackRadius(actor.stateController.currStateEnum)*0.5f;
                    actor.CheckTargetAndForward(actor.stateController.currStateEnum, actor.actorCombat.currCombat.type,targetRadius);
                    count = actor.atkTargets.Count;				// 目标数量
                    if (count > 0)
                    {
                        targetNetIds = new uint[count];
                        for (int i = 0; i < count; i++)
                        {
                            targetNetIds[i] = actor.atkTargets[i].GetComponent<NetworkIdentity>().netId.Value;
                        }
                    }

					StartCommad(isHit, targetNetIds);
                    break;
                case ActorCombat.Type.SkillBodyRange:
                    // Body-range skills search with the full attack radius.
                    targetRadius = actor.actorProperties.AttackRadius(actor.stateController.currStateEnum);
                    actor.CheckTargetAndForward(actor.stateController.currStateEnum, actor.actorCombat.currCombat.type, targetRadius);
                    count = actor.atkTargets.Count;				// 目标数量
                    if (count > 0)
                    {

                        targetNetIds = new uint[count];
                        for (int i = 0; i < count; i++)
                        {
                            targetNetIds[i] = actor.atkTargets[i].GetComponent<NetworkIdentity>().netId.Value;
                        }
                    }

					StartCommad(isHit, targetNetIds);

                    break;
            }
        }
    }

	/// <summary>
	///  创建攻击与伤害命令
	/// </summary>
	protected void StartCommad(bool isHit, uint[] targetNetIds){
		//产生伤害命令（NetId对应的目标，是否产生命中特效,使用第几个伤害配置,产生特效的位置,产生特效的旋转角度）
		Vector3 hurtEffPos = actor.HurtPos;
		// Converts Unity's yaw, which is clockwise from +z, into a math angle from +x, so cos
		// gives the x offset and sin the z offset. Yaw 0 gives 90 degrees, so the point moves
		// along +z by atkRadius + 0.5, which is 2.5 units for a radius of 2.
		float facingH = (90 - actor.trans.eulerAngles.y) * Mathf.PI / 180;
		float atkRadius = actor.actorProperties.AttackRadius(actor.stateController.currStateEnum);
		hurtEffPos.x += Mathf.Cos (facingH) * (atkRadius+0.5f);         //设置特效目标点位置
		hurtEffPos.z += Mathf.Sin (facingH) * (atkRadius+0.5f);

		if (actor.GetType () == typeof(Player)) {	//仅玩家
			Player player = actor as Player;
			// float.MinValue marks that no skill direction is pending. Once applied, it is reset
			// so the next attack keeps the current facing.
			if (player.skillDirectionAngle != float.MinValue) {
				actor.trans.localEulerAngles = new Vector3 (0, player.skillDirectionAngle, 0);
				player.skillDirectionAngle = float.MinValue;
			}
			if(actor.actorCombat.currCombat.type == ActorCombat.Type.SkillFreeRange){  //自由范围技能的命中特效落点是技能施放范围的框体
				hurtEffPos  = player.skillRange.transform.position;
			}
		}

		HurtData hurtData = new HurtData ();
		hurtData.stateEnum = actor.stateController.currStateEnum;
		hurtData.type = actor.actorProperties.HurtType(hurtData.stateEnum);
		hurtData.skillNum = combatNum - 3;
		hurtData.damage = actor.actorProperties.OutputHurt(hurtData.stateEnum,hurtData.type);
		hurtData.penetration = 0;
		//根据自己的buff情况对伤害进行额外加成
		ExtraHurtFromBuff(ref hurtData);

		// The same atkRadius places the effect point and is also sent with the command.
		actor.actorCombat.CallCmdCreateHurtEffect (
			isHit,
			combatNum,
			targetNetIds,
			hurtEffPos,
			hurtData,
			atkRadius);
	}

	//根据自己的buff情况对伤害进行额外加成
	private void ExtraHurtFromBuff(ref HurtData hurtData){
		// Only effects whose exact type is BuffEffectNorAtkExtraPHurt count, because subclasses
		// fail the GetType test. Effects apply in buff order, and percentages compound on what
		// came before. 100 damage with +0.2 percent then +10 flat gives 130, while the reverse
		// order gives 132. This runs for every command this class sends, skills included.
		for (int i = 0; i < actor.buffs.Count; i++) {		//遍历所有buff
			DeOrBuffEffect[] effs = actor.buffs [i].effects;		//对此buff下所有效果
			foreach (var item in effs) {				
				if (item.GetType () == typeof(BuffEffectNorAtkExtraPHurt)) {			//遍历matk buff效果类型
					if (item.usePercent) {		//matk buff效果为百分比类型
						hurtData.damage += hurtData.damage * item.value;				//匹配到互补的buff后对伤害进行额外的加成
					} else {					//matk buff效果为数值
						hurtData.damage += item.value;				//匹配到互补的buff后对伤害进行额外的加成
					}
				}
			}
		}
	}
}
