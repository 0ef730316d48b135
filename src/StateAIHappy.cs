/*
 * Victory state: on entry it cross-fades to one of two happy clips and puts the rigidbody to
 * sleep.
 */
using UnityEngine;

/// <summary>
/// AI玩家胜利
/// </summary>
class StateAIHappy : State
{
	private string[] animNames = new string[] { "Happy1", "Happy2" };

	internal StateAIHappy (Actor actor) : base(actor)
	{
	}

	internal override void Enter (float time)
	{
		base.Enter (time);
		// The integer Random.Range(0, 2) returns 0 or 1.
		AnimCrossFade (animNames[Random.Range(0,2)], 0.5f);
		actor.rigibd.Sleep ();
	}
}
