/*
 * Base class for projectile visuals. SetInfo is called after spawning and stores the shooter,
 * combat data, optional locked target, aim point and hurt data. It also records the shooter's
 * HurtPos as shootPos, the origin that subclasses measure atkRange from. Update turns the object
 * to face its direction of travel, and subclasses move it and pick targets in OnTriggerEnter.
 * CreateHitEffects spawns the hit prefab that deals the damage.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class EffectFly : MonoBehaviour
{

	#region Properties

	public bool createHitOnTrigger = true;
	public float speed = 10;
	public float destroyDelay = 1f;
	public GameObject hitPrefab;
	public Transform hitEffectPos;
	public bool createHitOnEnd;
	public AudioClip[] sounds;

	protected Actor shooter;
	protected Actor target;
	protected ActorCombat.Combat combat;
	protected Transform trans;
	protected Vector3 targetPos;
	protected ParticleSystem[] particles;
	protected HurtData hurtData;
	protected float atkRange;
	protected Vector3 shootPos;

	private Vector3 previousPos;

	#endregion

	private void Awake()
	{
		this.trans = base.transform;

		// Forced to a trigger so projectiles pass through actors and report contact through
		// OnTriggerEnter.
		GetComponent<SphereCollider>().isTrigger = true;

		if (sounds != null && sounds.Length > 0)
		{
			int index = UnityEngine.Random.Range(0, sounds.Length);
			SoundPlayer.PlayClipAtPoint(sounds[index], transform.position);
		}
		particles = GetComponentsInChildren<ParticleSystem>();
	}

	private void Start()
	{
		previousPos = trans.position;

		// Caps the lifetime; subclasses schedule their own Destroy as well, and whichever fires
		// first removes the object.
		Destroy(base.gameObject, 2f);
	}

	internal virtual void SetInfo(Actor shooter, ActorCombat.Combat combat, Actor targetPlayer, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		this.shooter = shooter;
		this.combat = combat;
		this.shootPos = shooter.HurtPos;

		if (targetPlayer)
		{
			target = targetPlayer;
		}
		targetPos = shooterFrontPos;
		this.hurtData = hurtData;
		this.atkRange = atkRange;
	}

	protected virtual void Update()
	{
		// Skipped when the object has not moved, since a zero vector gives no look direction.
		if (previousPos != trans.position)
		{
			trans.rotation = Quaternion.LookRotation((trans.position - previousPos));
			previousPos = trans.position;
		}
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		
	}

	protected void CreateHitEffects(Actor target)
	{
		if (hitPrefab)
		{
			Vector3 pos = trans.position;
			if (hitEffectPos)
			{
				pos = hitEffectPos.position;
			}
			Quaternion quat = Quaternion.identity;
			if (hitEffectPos)
			{
				quat = hitEffectPos.rotation;
			}
			else
			{
				// Without hitEffectPos, the hit effect copies the shooter's rotation.
				quat = shooter.trans.rotation;
			}
			GameObject hitObject = UnityEngine.Object.Instantiate(hitPrefab, pos, quat) as GameObject;

			EffectHit effectHit = hitObject.GetComponent<EffectHit>();
			if (effectHit)
			{
				// target may be null here; EffectHit.Hurt then shows only the visual and deals no
				// damage.
				effectHit.Hurt(shooter, combat, target, hurtData);
			}
		}
	}
}
