/*
 * Spawns monster waves on the server. After StartMonsterIn, Update counts a timer down, and each
 * time it runs out Update advances the group number and picks that group's config entry in a
 * cycle. It then sets the delay before the next group and starts a coroutine that spawns the
 * group's monsters around one of four entry points. Listeners on OnMonsterGroupIn receive each new
 * group number, and OnDestroy clears that callback along with the static instance.
 */
using UnityEngine;
using System.Collections;
using SoltaRen;

public class MonsterSpawnManager : MonoBehaviour
{
	static internal MonsterSpawnManager instance;

	public Transform monsterHolder;

	internal int currGroupNum;

	internal delegate void MonsterGroupIn(int gropNum);
	internal MonsterGroupIn OnMonsterGroupIn;

	private Vector3 currCreatePos;
	private bool canMonsterIn = false;
	private float groupTimer;

	private Vector3[] createPoses = new Vector3[4];

	void Awake()
	{
		instance = this;

		// The four entry points sit 12 units from the origin along the negative and positive x and
		// z axes.
		float t = 12;

		createPoses[0] = new Vector3(-t, 0, 0);
		createPoses[1] = new Vector3(0, 0, t);
		createPoses[2] = new Vector3(t, 0, 0);
		createPoses[3] = new Vector3(0, 0, -t);
	}

	void OnDestroy()
	{
		instance = null;
		OnMonsterGroupIn = null;
	}

	internal void StartMonsterIn()
	{
		canMonsterIn = true;
	}

	void Update()
	{
		// Spawning runs only on an active server, before game over and after StartMonsterIn.
		if (UnityEngine.Networking.NetworkServer.active && BattleController.hasGameOver == false && canMonsterIn)
		{
			groupTimer -= Time.deltaTime;
			if (groupTimer <= 0)
			{
				// groupTimer starts at 0, so the first group comes on the first frame where
				// spawning is allowed.
				currGroupNum += 1;

				TowerDefenseConfig config = TowerDefenseConfig.Instance;
				
				int maxGroupCount = config.GetMaxMonsterGroupCount();
				// The index wraps past the last configured group: with 5 groups, group 6 uses
				// index 0 again.
				int index = (currGroupNum - 1) % maxGroupCount;
				MonsterGroupInfo groupInfo = config.GetMonsterGroupInfo(index);
				groupTimer = groupInfo.nextGroupTimeInSeconds;
				StartCoroutine(Spawn(groupInfo));

				if (OnMonsterGroupIn != null)
				{
					OnMonsterGroupIn(currGroupNum);
				}
			}
		}
	}

	IEnumerator Spawn(MonsterGroupInfo groupInfo)
	{
		currCreatePos = GetNextCreatePos();
		foreach (MonsterSpawnInfo spawnInfo in groupInfo.spawnInfos)
		{
			for (int i = 0; i < spawnInfo.monsterCount; i++)
			{
				CreateMonster(spawnInfo.monsterType, currCreatePos + new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f)));
				// Monsters appear one second apart, and the spacing carries across the group's
				// different spawn entries.
				yield return new WaitForSeconds(1);
			}
		}
	}

	void CreateMonster(TDType type, Vector3 pos)
	{
		switch (type)
		{
		case TDType.Monster1:
			BUNetManager.Instance.CreateServerObject("Prefabs/Monsters/Monster1", pos, Quaternion.Euler(0, Random.Range(0, 360), 0));
			break;
			
		case TDType.Monster2:
			BUNetManager.Instance.CreateServerObject("Prefabs/Monsters/Monster2", pos, Quaternion.Euler(0, Random.Range(0, 360), 0));
			break;

		case TDType.TouShiChe:
			BUNetManager.Instance.CreateServerObject("Prefabs/Monsters/TouShiChe", pos, Quaternion.Euler(0, Random.Range(0, 360), 0));
			break;

		case TDType.MonsterBoss:
			BUNetManager.Instance.CreateServerObject("Prefabs/Monsters/MonsterBoss", pos, Quaternion.Euler(0, Random.Range(0, 360), 0));
			break;
		}
	}

	Vector3 GetNextCreatePos()
	{
		Vector3 pos = createPoses[Random.Range(0, 4)];
		// Rerolls until the point differs from the previous group's, so two groups in a row never
		// use the same entry point.
		while (pos == currCreatePos)
		{
			pos = createPoses[Random.Range(0, 4)];
		}
		return pos;
	}
}
