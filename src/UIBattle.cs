/*
 * Runs the battle screen. It keeps a static instance for other scripts, takes the camera from the
 * Vuforia object, and, when networked, marks the client scene ready and hooks the disconnect
 * callbacks. It also lazily creates a settings panel whose quit button leads into RequestExitGame.
 * Quitting goes directly to ExitGame only when no other player needs to confirm. Otherwise the
 * hero's quit command is sent and the other side must confirm. Countdown, score, time and respawn
 * display calls are forwarded to the start panel and the top panel, and subclasses override the
 * start, end and control-UI hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using Vuforia;


public class UIBattle : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; other scripts such as VictoryAnimation read it.
	/// </summary>
	internal static UIBattle instance;

	public PanelTop panelTop;
	public GameObject tipsPanel;
	public GameObject settingsPanelPrefab;
	public StartPanel startPanel;
	public HeroCtrlUI heroCtrlUI;
	public Transform playerHeadBarHoder;

	public Button btnSettings;

	internal Camera mainCamera;
	internal Transform cameraTrans;

	SettingsPanel settingsPanel;

	internal Vector3 myHeroDefaultAngle;

	// ==================view life cycle===================
	protected virtual void Awake() {
		instance = this;

		// A VuforiaBehaviour must exist in the scene; its transform is the camera rig, and the
		// Camera is searched for among its children.
		cameraTrans = FindObjectOfType<VuforiaBehaviour>().transform;
		mainCamera = cameraTrans.GetComponentInChildren<Camera>();

		// The callbacks are registered only when a connection already exists.
		if (BUNetManager.Instance.IsConnected) {
			// 设置本机已就绪
			BUNetManager.Instance.SetClientSceneReady();
			// 添加监听：连接断开
			Net.Networking.instance.OnDisconnectedCallback = this.OnClientLostHost;
			Net.Networking.instance.OnServerLostClient = this.ServerDidReceiveQuitRequest;
		}

		// This is a virtual call, so a subclass override decides how the controls are hidden at
		// startup.
		ShowCtrlUI(false);

		btnSettings.onClick.AddListener(delegate {
			SettingsButtonPressed();
		});
	}

	/// <summary>
	/// Unsubscribes from the settings panel so a panel that outlives this screen holds no reference
	/// to it.
	/// </summary>
	protected virtual void OnDestroy() {
		instance = null;

		if (settingsPanel != null) {
			settingsPanel.EventQuitPressed -= PlayerPressQuitButton;
		}
	}

	protected virtual void Start() {
		// Without a connection the scene is left at once for "Launch", and nothing else in Start
		// runs.
		if (!BUNetManager.Instance.IsConnected) {
			UnityEngine.SceneManagement.SceneManager.LoadScene("Launch");
			return;
		}

		if (NetworkServer.active) {
            NetworkServer.SpawnObjects();
        }

	}

	void SettingsButtonPressed() {
		Debug.Log("==================SettingsButtonPressed");
		// The first press creates and subscribes the panel; later presses only reopen it, so the
		// quit handler is attached once.
		if (settingsPanel == null) {
			GameObject g = Instantiate(settingsPanelPrefab);
			if (g) {
				g.transform.SetParent(transform, false);
				settingsPanel = g.GetComponent<SettingsPanel>();
				settingsPanel.EventQuitPressed += PlayerPressQuitButton;
			}
		} else {
			settingsPanel.Open();
		}
	}

	internal void PlayerPressQuitButton() {
		settingsPanel.Close();
		RequestExitGame();
	}

	public virtual void RequestExitGame() {
		if (NetworkServer.active) {
			// 服务器（房主）退出游戏
			int count = BUNetManager.Instance.ConnectionCountOnServer();
			// A connection count of 1 means only the host's own connection remains.
			if (count == 1 || Player.MyHero == null) {
				// 该情况说明：房客没有正常生成或房客网络连接已断开，满足退出要求
				ExitGame();
			} else {
				// 房主需要房客确认
				// 此处不直接退出游戏的原因，是会导致退出游戏先执行，而清除连接的过程未执行
				Player.MyHero.CallCmdPlayerRequestQuit();
			}

		} else if (BUNetManager.Instance.IsConnected && Player.MyHero != null) {
			// 房客退出游戏的时候需要房主确认
			// 此处不直接退出游戏的原因，是会导致退出游戏先执行，而清除连接的过程未执行
			Player.MyHero.CallCmdPlayerRequestQuit();
		} else {
			ExitGame();
		}
	}

	void ServerDidReceiveQuitRequest() {
		// Picks the first synced player whose uid differs from the local hero's, or 0 if there is
		// none. It requires Player.MyHero to be set.
		int uid = 0;
		foreach (var playerSyncInfo in SoltaRen.NetRoom.instance.playerSyncInfos.Values) {
			if (playerSyncInfo.playerUid != Player.MyHero.uid) {
				uid = playerSyncInfo.playerUid;
				break;
			}
		}
		BattleController.instance.PlayerRequestQuit(uid);
	}

	internal void ExitGame() {

		if (SoltaRen.NetRoom.instance != null) {
			SoltaRen.NetRoom.instance.DestroyRoom();
		}
		GameStateCtrl.instance.ShowBattleSettlement();
	}

	internal virtual void ShowCtrlUI(bool b) {
		heroCtrlUI.gameObject.SetActive(b);
	}

	/// <summary>
	/// Reports whether the reference is still set, not whether the panel is active.
	/// </summary>
	internal bool IsTipsPanelVisible() {
		return tipsPanel != null;
	}

	internal void HideTipsPanel() {
		Debug.Log("Hide tips");
		if (tipsPanel != null) {
			Destroy(tipsPanel.gameObject);
			tipsPanel = null;
		}
	}

	// ==================private methods===================
	void OnClientLostHost() {
		Debug.Log("----------------ExitGame");
		// Invoke looks the method up by name, so renaming CheckConnStateDelay would silently break
		// the one-second recheck.
		Invoke("CheckConnStateDelay", 1.0f);
	}

	void CheckConnStateDelay() {
		// The alert appears only if the connection is still down after the delay and no victory
		// animation is running, so a finished match is not interrupted.
		if (!BUNetManager.Instance.IsConnected && FindObjectOfType<VictoryAnimation>() == null) {
			panelTop.SetCountDownVisible(false);
			ShowCtrlUI(false);
			DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "房主已断开连接", "点击退出战斗", ChangeToMainMenu);
		}
	}

	void ChangeToMainMenu() {
		SoltaRen.NetRoom.instance.DestroyRoom();
		GameStateCtrl.instance.ShowMainMenu();
	}

	public void SetBlueScore(int score) {
		panelTop.SetBlueScore(score);
	}

	public string GetBlueScore() {
		return panelTop.GetBlueScore();
	}

	public void SetRedScore(int score) {
		panelTop.SetRedScore(score);
	}

	public string GetRedScore() {
		return panelTop.GetRedScore();
	}

	public void TriggerGameStart() {
		if (startPanel) {
			// This screen subscribes just before the countdown starts and unsubscribes in
			// StartCountDownDidFinish.
			startPanel.EventFinishCountDown += StartCountDownDidFinish;
			startPanel.gameObject.SetActive(true);
			startPanel.StartCountingDown();
		}
	}

	public virtual void StartCountDownDidFinish() {
		if (startPanel) {
			startPanel.EventFinishCountDown -= StartCountDownDidFinish;
			// The start panel is destroyed after one use, so later calls to TriggerGameStart or
			// this method do nothing.
			Destroy(startPanel.gameObject);
			BattleController.instance.BattleDidStart();
		}
	}

	/// <summary>
	/// The base class only sets the game-over flag; subclasses add the end view.
	/// </summary>
	public virtual void TriggerGameEnd(bool imWinner) {
		// 退出房间后触发了胜负，胜负动画不显示
		BattleController.hasGameOver = true;
	}

	public virtual void SetGameTime(int minutes, int seconds) {
		panelTop.SetTime(minutes, seconds);
	}

	public virtual void SetRespawnCountDownVisible(bool visible) {
		panelTop.SetCountDownVisible(visible);
	}

	public virtual void SetRespawnCountDownTime(int seconds) {
		panelTop.SetCountDownTime(seconds);
	}

}
