/*
 * Explodes around the caster when the effect ends. SetInfo only stores the caster, combat and
 * target, so nothing spawns while the effect lasts. OnRemove plays the explosion at the caster or
 * at combat.buffPos and removes it after one second. It then stuns and damages every enemy actor
 * inside stunRadius.
 */
using UnityEngine;

/// <summary>
/// 隐身爆炸
/// </summary>
public class DebuffEffectStunOnRemove : DeOrBuffEffect
{

	#region Properties

	private float stunRadius;

	#endregion

	#region Public

	internal DebuffEffectStunOnRemove(float stunRadius)
		: base("Effects/BuffAndDebuff/DebuffStunOnRemove", false, false, 0)
	{
		this.stunRadius = stunRadius;
	}

	internal override void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer, float time)
	{
		// Does not call the base, so no particle spawns here and time stays at its default of
		// zero.
		this.fromPlayer = fromPlayer;
		this.combat = combat;
		this.toPlayer = toPlayer;
	}

	#endregion

	#region Private

	internal override void OnRemove()
	{
		base.OnRemove();

		if (!string.IsNullOrEmpty(effectPath))
		{
			UnityEngine.Object effectItem = Resources.Load(effectPath, typeof(GameObject));
			if (effectItem)
			{
				Vector3 effectPos = fromPlayer.trans.position;

				if (combat.buffPos)
				{
					effectPos = combat.buffPos.position;
				}
				particle = (UnityEngine.Object.Instantiate(effectItem, effectPos, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();

				if (combat.buffPos)
				{
					particle.transform.SetParent(combat.buffPos, true);
					particle.transform.localEulerAngles = Vector3.zero;
				}

				particle.transform.localScale = Vector3.one;

				particle.Play(true);
				UnityEngine.Object.Destroy(particle.gameObject, 1f);
			}


			// The sphere is centred on fromPlayer, not on the effect's holder; each collider
			// carrying an Actor of another team counts.
			Collider[] cols = Physics.OverlapSphere(fromPlayer.trans.position, stunRadius);
			if (cols.Length > 0)
			{
				for (int j = 0; j < cols.Length; j++)
				{
					Actor target = cols[j].GetComponent<Actor>();
					if (target && target.GetTeam() != fromPlayer.GetTeam())
					{
						// Each enemy gets a fresh one-second stun buff plus a fixed 120 physical
						// damage, tagged with skillNum 0 and the Attack state.
						float stunTime = 1;
						DeOrBuff stunBuff = new DeOrBuff(new DeOrBuffEffect[] { new DebuffEffectStun(stunTime) }, stunTime);
						stunBuff.SetInfo(fromPlayer, combat, target);

						target.AddBuff(stunBuff);

						HurtData hd = new HurtData();
						hd.stateEnum = StateController.StateEnum.Attack;
						hd.type = HurtData.Type.Physical;
						hd.skillNum = 0;
						hd.damage = 120;
						target.Hurt(fromPlayer, hd);
					}
				}
			}
		}
	}

	#endregion

}
