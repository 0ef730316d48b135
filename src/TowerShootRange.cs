/*
 * Makes its sphere collider a trigger. On the server only, it tells the parent Tower when a
 * Monster enters or leaves, which feeds the tower's list of monsters in range.
 */
using UnityEngine;

public class TowerShootRange : MonoBehaviour
{
	private Tower tower;

	void Awake()
	{
		tower=transform.parent.GetComponent<Tower>();
		GetComponent<SphereCollider>().isTrigger=true;
	}

	void OnTriggerEnter(Collider other)
	{
		if(tower.isServer)
		{
			Monster monster=other.GetComponent<Monster>();
			if(monster)
			{
				tower.OnCombatTrigger(monster, true);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(tower.isServer)
		{
			Monster monster=other.GetComponent<Monster>();
			if(monster)
			{
				tower.OnCombatTrigger(monster, false);
			}
		}
	}
}
