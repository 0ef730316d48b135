/*
 * Turns a sphere collider on a monster's child object into a trigger. On the server only, it
 * reports each player entering or leaving to the parent Monster's OnCombatTrigger.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class CombatTrigger : MonoBehaviour
{
	internal SphereCollider sphereCollider;
	private Monster monster;

	void Awake()
	{
		monster=transform.parent.GetComponent<Monster>();
		sphereCollider=GetComponent<SphereCollider>();
		sphereCollider.isTrigger=true;
		// Layer 0 is Unity's Default layer.
		gameObject.layer=0;
	}

	void OnTriggerEnter(Collider other)
	{
		if(monster.isServer)
		{
			Player player=other.GetComponent<Player>();
			if(player)
			{
				monster.OnCombatTrigger(player, true);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(monster.isServer)
		{
			Player player=other.GetComponent<Player>();
			if(player)
			{
				monster.OnCombatTrigger(player, false);
			}
		}
	}
}
