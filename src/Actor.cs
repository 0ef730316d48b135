/*
 * Base class for networked fighters. Awake caches the required components. Update keeps the actor
 * at a fixed height, stands it upright and ticks its buffs. Hurt cuts incoming damage by the
 * actor's resistances, applies it through ActorProperties and reports it to SettlementData. State
 * changes such as idle, walk, stun and die go through StateController. CheckTargetAndForward finds
 * enemy actors in range for the owning client and turns toward the nearest one.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

[RequireComponent(typeof(SyncTransform))]
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(ActorProperties))]
[RequireComponent(typeof(ActorCombat))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(StateController))]
public partial class Actor : NetworkBehaviour
{
    internal Transform trans;
    internal Animator animator;
    internal CapsuleCollider capsuleCollider;
    internal ActorCombat actorCombat;
    internal Rigidbody rigibd;
    internal StateController stateController;
    internal ActorProperties actorProperties;
    internal Actor nearestTarget;
    internal Actor moveToTarget;
    internal Actor currShooter;
    /// <summary>
    /// Update writes this value into the local Y position every frame.
    /// </summary>
    protected float lockPosY;
    /// <summary>
    /// Die sets this for two seconds; while it is true, Respawn returns early.
    /// </summary>
    protected bool respawnLock = false;
    /// <summary>
    /// CheckTargetAndForward clears this on each call that has authority, then fills it with every
    /// enemy actor inside the attack sphere.
    /// </summary>
    internal List<Actor> atkTargets = new List<Actor>();
    internal List<DeOrBuff> buffs = new List<DeOrBuff>();
    [SyncVar]
    internal int uid;
    internal PlayerHeadBar playerHeadBar;
    internal bool hasShootEffect = true;
    internal string shootRandomStr = string.Empty;

    /// <summary>
    /// The head bar is its own object, so it is destroyed with the actor instead of being left
    /// behind.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (playerHeadBar)
        {
            Destroy(playerHeadBar.gameObject);
            playerHeadBar = null;
        }
    }

    protected virtual void OnEnable()
    {

    }

    protected virtual void OnDisable()
    {

    }

    protected virtual void Awake()
    {
        trans = transform;
        animator = GetComponentInChildren<Animator>();
        capsuleCollider = GetComponent<CapsuleCollider>();
        capsuleCollider.isTrigger = false;

        rigibd = GetComponent<Rigidbody>();
        // Gravity is off because Update holds the height at lockPosY instead.
        rigibd.useGravity = false;
        actorCombat = GetComponent<ActorCombat>();
        stateController = GetComponent<StateController>();
        actorProperties = GetComponent<ActorProperties>();
    }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {
        // Pinning Y to lockPosY and zeroing X and Z rotation means physics pushes can neither lift
        // nor tilt the actor; only yaw is kept.
        Vector3 pos = trans.localPosition;
        pos.y = lockPosY;
        trans.localPosition = pos;
        Vector3 euler = trans.localEulerAngles;
        euler.x = 0;
        euler.z = 0;
        trans.localEulerAngles = euler;

        // At most one expired buff is removed per frame. The break leaves the loop right after
        // Remove, so the shifted list is never indexed, and buffs after it skip their Update this
        // frame.
        for (int i = 0; i < buffs.Count; i++)
        {
            var buff = buffs[i];
            buff.Update();
            if (buff.canRemove)
            {
                buffs.Remove(buff);
                buff.OnRemove();
                buff = null;
                break;
            }
        }
    }

    internal virtual void Idle()
    {
        if (stateController)
        {
            stateController.ChangeState(StateController.StateEnum.Idle);
        }
    }

    internal virtual void Walk()
    {
        stateController.ChangeState(StateController.StateEnum.WalkJoystick);
    }

    /// <summary>
    /// Nothing happens when hurtData is null or the actor is already dead. Attack-state hits are
    /// also dropped while any buff holds a BuffEffectIgnoreNorAtk effect.
    /// </summary>
    internal virtual void Hurt(Actor shooter, HurtData hurtData)
    {
        if(hurtData != null)
        {
            if (actorProperties.hasDie) return;

            if(hurtData.stateEnum == StateController.StateEnum.Attack)
            {
                if (HaveBuffEffectIgnore()) return;
            }

            currShooter = shooter;
            // Example: 100 physical damage with physicalCut 0.25 gives 75. A cut above 1 would
            // make the damage negative, so it is clamped to 0. Types other than Physical and
            // Magical pass through unchanged.
            float trueDamage = hurtData.damage;
            if (hurtData.type == HurtData.Type.Physical)
            {
                trueDamage = hurtData.damage * (1 - actorProperties.physicalCut);
                if (trueDamage < 0) trueDamage = 0;
            }
            else if (hurtData.type == HurtData.Type.Magical)
            {
                trueDamage = hurtData.damage * (1 - actorProperties.magicalCut);
                if (trueDamage < 0) trueDamage = 0;
            }

            actorProperties.SetHPDamage(trueDamage);

            // The shooter's uid is credited with the damage dealt, and this actor's uid with the
            // damage taken.
            if (SettlementData.instance)
            {
                SettlementData.instance.PlayerDidOutput(shooter.uid, trueDamage);

                SettlementData.instance.PlayerDidGetHurt(this.uid, trueDamage);
            }

            // The floating damage number shows only on the shooter's local client.
            if (shooter.isLocalPlayer)
            {
                DropHP.Drop(trans.position + Vector3.up * 2, (int)trueDamage, false);
            }
        }
    }

    private bool HaveBuffEffectIgnore()
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            foreach (DeOrBuffEffect effect in buffs[i].effects)
            {
                // This is an exact type match, so subclasses of BuffEffectIgnoreNorAtk do not
                // count.
                if (effect.GetType() == typeof(BuffEffectIgnoreNorAtk))
                {
                    return true;
                }
            }
        }
        return false;
    }

    internal void Stun(float time)
    {
        stateController.ChangeState(StateController.StateEnum.Stun, time);
    }

    internal virtual void Die()
    {
        if (!actorProperties.hasDie)
        {
            respawnLock = true;
            // Invoke calls the method by name, so renaming RespawnUnlock would keep respawnLock
            // set for good.
            Invoke("RespawnUnlock", 2);
            stateController.ChangeState(StateController.StateEnum.Die);
        }
    }

    private void RespawnUnlock()
    {
        respawnLock = false;
    }

    internal virtual void OnDie(Actor killer)
    {
        if (playerHeadBar)
        {
            playerHeadBar.gameObject.SetActive(false);
        }
    }

    internal virtual void Respawn()
    {
        if (respawnLock) return;
        hasShootEffect = true;
    }

    internal virtual void OnRespawn()
    {
    }

    internal void CheckTargetAndForward(StateController.StateEnum stateEnum, ActorCombat.Type combatType)
    {
        CheckTargetAndForward(stateEnum, combatType, 0f);
    }

    /// <summary>
    /// Runs only with authority and only while alive. An atkRadius of 0 means the radius comes from
    /// actorProperties.AttackRadius for the given state.
    /// </summary>
    internal void CheckTargetAndForward(StateController.StateEnum stateEnum, ActorCombat.Type combatType, float atkRadius)
    {
        if (hasAuthority)
        {
            if (actorProperties.hasDie) return;

            nearestTarget = null;
            atkTargets.Clear();
            var centerPos = trans.position;
            //if position related to skill, use offset play to attack positon.
            if (this.GetType() == typeof(Player))
            {
                var player = this as Player;
                if (combatType == ActorCombat.Type.SkillFreeRange)
                {
                    if (player.skillRange)
                    {
                        centerPos = player.skillRange.transform.position;
                    }
                }
            }
            float radius = atkRadius == 0 ? actorProperties.AttackRadius(stateEnum) : atkRadius;
            var colliders = Physics.OverlapSphere(centerPos, radius);
            if (colliders.Length > 0)
            {
                var minValue = float.MaxValue;
                for (int i = 0; i < colliders.Length; i++)
                {
                    var target = colliders[i].GetComponent<Actor>();
                    if (target && target.GetTeam() != GetTeam())
                    {
                        atkTargets.Add(target);
                        // Distance is measured from the actor, not from centerPos, so a moved
                        // skill centre still picks the enemy nearest the caster.
                        var dist = Vector3.Distance(trans.position, target.trans.position);
                        if (dist < minValue)
                        {
                            nearestTarget = target;
                            minValue = dist;
                        }
                    }
                }
            }

            // Arrow, fan and free-range skills keep their own aim; every other combat type turns
            // to face the nearest target.
            if (combatType != ActorCombat.Type.SkillArrow
                && combatType != ActorCombat.Type.SkillFan
                && combatType != ActorCombat.Type.SkillFreeRange)
            {
                if (nearestTarget)
                {
                    trans.LookAt(nearestTarget.trans);
                }
            }
        }
    }

    internal virtual int GetTeam() { return 0; }

    internal virtual Vector3 HurtPos
    {
        get { return transform.position + new Vector3(0, 1.4f, 0); }
    }

    #region Physical Methods

    internal virtual void OnCollisionExit(Collision collisionInfo)
    {
        // Putting the body to sleep when contact ends stops any leftover velocity from drifting
        // the actor.
        rigibd.Sleep();        
    }

    #endregion

    internal void AddBuff(DeOrBuff buff)
    {
        if (buff != null)
        {
            buffs.Add(buff);
        }
    }
}
