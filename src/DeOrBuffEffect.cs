/*
 * Holds one status effect that one actor puts on another, along with its particle visual. SetInfo
 * records the caster, combat data, target and duration, then spawns the prefab at effectPath and
 * parents it to the target or to combat.buffPos so it follows. OnRemove destroys that particle.
 * Subclasses call base.SetInfo first, and Update is an empty per-frame hook for them.
 */
using UnityEngine;

/// <summary>
/// 减益效果
/// </summary>
public class DeOrBuffEffect
{

	#region Properties

	protected Actor fromPlayer;
	protected Actor toPlayer;
	protected ActorCombat.Combat combat;

	protected string effectPath;
	internal bool usePercent;
	internal readonly bool isBuff;
	internal float value;

	internal ParticleSystem particle;
	internal float time;

	#endregion

	#region Public

	internal DeOrBuffEffect(string effectPath, bool isBuff, bool usePercent, float value)
	{
		this.effectPath = effectPath;
		this.isBuff = isBuff;
		this.usePercent = usePercent;
		this.value = value;
	}

	/// <summary>
	/// This entry always passes useBuffPos false, so effects set up through it sit on the target's
	/// transform.
	/// </summary>
	internal virtual void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer, float time)
	{
		SetInfo(fromPlayer, combat, toPlayer, time, false);
	}

	#endregion

	protected virtual void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer, float time, bool useBuffPos)
	{
		this.fromPlayer = fromPlayer;
		this.combat = combat;
		this.toPlayer = toPlayer;
		this.time = time;

		if (!string.IsNullOrEmpty(effectPath))
		{
			UnityEngine.Object effectItem = Resources.Load(effectPath, typeof(GameObject));
			if (effectItem)
			{
				Vector3 effectPos = toPlayer.trans.position;

				// buffPos is used only when requested and present; otherwise the visual spawns at
				// the target's position.
				if (useBuffPos && combat != null && combat.buffPos)
				{
					effectPos = combat.buffPos.position;
				}
				particle = (UnityEngine.Object.Instantiate(effectItem, effectPos, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();

				if (useBuffPos && combat != null && combat.buffPos)
				{
					particle.transform.SetParent(combat.buffPos, true);
				}
				else
				{
					particle.transform.SetParent(toPlayer.trans, true);
				}

				// Reset after parenting so the visual takes the parent's rotation and keeps unit
				// scale.
				particle.transform.localEulerAngles = Vector3.zero;
				particle.transform.localScale = Vector3.one;

				particle.Play(true);
			}
		}
	}

	internal virtual void Update()
	{

	}

	internal virtual void OnRemove()
	{
		if (particle)
		{
			UnityEngine.Object.Destroy(particle.gameObject);
		}
	}
}
