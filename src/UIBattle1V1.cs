/*
 * Adds 1v1 rules to the battle screen. Start spawns the local hero at one of two points, host or
 * client, and loads settlement players. Hero controls stay hidden until the start countdown
 * finishes, even when something asks to show them earlier.
 */
using UnityEngine;
using UnityEngine.Networking;


public class UIBattle1V1 : UIBattle {

	[SerializeField]
	Transform[] spawnPoints;

	// 标记是否可以显示技能区域
	bool canShowCtrlUI;

	// ==================public methods===================
	protected override void Start() {
		base.Start();

		if (SoltaRen.NetRoom.instance != null) {
			// The host (server active) uses point 0 and a client uses point 1, so the two players
			// never share a spawn point.
			Transform point = NetworkServer.active ? spawnPoints[0] : spawnPoints[1];
			Vector3 pos = point.position;
			myHeroDefaultAngle = point.eulerAngles;

			// The prefab path is built from the room's chosen hero ID, and the spawn rotation is
			// stored in myHeroDefaultAngle.
			BUNetManager.Instance.CreateLocalPlayer(
				"Prefabs/Heroes/" + SoltaRen.NetRoom.instance.currHeroInfo.heroID, pos, Quaternion.Euler(myHeroDefaultAngle));
		}

		if (SettlementData.instance) {
			SettlementData.instance.LoadPlayers();
		}
	}

	internal override void ShowCtrlUI(bool b) {
		if (b) {
			// A request to show the controls is ignored until the countdown has finished and set
			// canShowCtrlUI.
			if (canShowCtrlUI) {
				heroCtrlUI.gameObject.SetActive(true);
			}
		} else {
			heroCtrlUI.gameObject.SetActive(false);

		}
	}

	public override void StartCountDownDidFinish() {
		base.StartCountDownDidFinish();

		// The flag is set after the base has destroyed the start panel, then the controls are
		// shown.
		canShowCtrlUI = true;
		ShowCtrlUI(true);
	}

	public override void TriggerGameEnd(bool imWinner) {
		// Hiding always works, since only showing is gated.
		ShowCtrlUI(false);

		base.TriggerGameEnd(imWinner);

		panelTop.SetCountDownVisible(false);
		panelTop.ShowEndView(imWinner);
	}

}
