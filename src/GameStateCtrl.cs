using UnityEngine;
using UnityEngine.SceneManagement;
using SoltaRen;

public class GameStateCtrl : MonoBehaviour {

	// The static instance of game state controller.
	private static GameStateCtrl _instance;
	public static GameStateCtrl instance { get {
			if (_instance == null) {
				var env = new GameObject ("GameStateCtrl");
				_instance = env.AddComponent<GameStateCtrl> ();
			}
			return _instance;}}

	// The game state enumeration
	private enum GameState {
		UnknownState				= 0,
		LaunchState					= 1,
		MovieState					= 2,	// Not used for now
		VersionUpdateState			= 3,	// Not used for now
		MainMenuState				= 4,
		LobbyState					= 5,
		ViewHeroState				= 6,
		ActivatingState				= 7,
		RoomState					= 8,
		LoadingState				= 9,
		BattleState					= 10,
		SettlementState				= 11,
		ExitState					= 12
	}

	// The current game state
	GameState currentState;

	// Do not destroy on load, ths goes to only one instance of the GameStateCtrl component.
	void Awake() {
		// Check this is the only instance.
		if (_instance == null) {
			_instance = this;
		} else if (_instance != this) {
			DestroyObject (gameObject);
		}

		// This enables the GameState object to be persistant across all scenes.
		DontDestroyOnLoad (gameObject);
	}

	// Go to the specified state
	void GotoState(GameState state) {
		Debug.Log ("GameStateCtrl Goto State " + state);
		currentState = state;
	}

	// Launch
	public void Launch() {
		SceneManager.LoadScene("Launch");
	}

	// Called when launch did finish.
	public void LaunchDidFinish() {
		// Set the current state.
		GotoState(GameState.LaunchState);
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.runInBackground = true;

		MusicPlayer.Play (Resources.Load<AudioClip> ("Sounds/main_menu"), true);
		MusicPlayer.SetVolume (0.6f);
	}

	// Show main menu
	public void ShowMainMenu() {
		// Set the current state.
		GotoState(GameState.MainMenuState);
		// Load the scene.
		SceneManager.LoadScene("MainMenu");
		// Play music
		MusicPlayer.Play (Resources.Load<AudioClip> ("Sounds/main_menu"), true);
	}
	
	// Enter lobby
	public void EnterLobby(GameMode gameMode) {
		GlobalVars.SetGameMode (gameMode);
		// Set the current state.
		GotoState(GameState.LobbyState);
		// Load the scene.
		SceneManager.LoadScene("RoomList");
	}

	// Exit game
	public void Exit() {
		// Set the current state.
		GotoState(GameState.ExitState);
		// Exit the application.
		Application.Quit ();
	}

	// Open my heroes panel
	public void ShowMyHeroes() {
		// Set the current state.
		GotoState(GameState.ViewHeroState);
		// Load the scene.
		SceneManager.LoadScene("Heroes");
	}
	
	// Activating panel
	public void ActivateHero() {
		// Set the current state.
		GotoState(GameState.ActivatingState);
		// Load the scene.
		SceneManager.LoadScene("ActivatingHero");
	}

	public void LoadBattle() {
		GotoState(GameState.LoadingState);
		GameMode gm = GlobalVars.GetGameMode();
		switch (gm) {
		case GameMode.OneVOne:
			SceneManager.LoadScene ("Loading");
			break;
		case GameMode.TowerDefense:
		case GameMode.VR:
			SceneManager.LoadScene ("LoadingTowerDefense");
			break;
		}
		// Play music
		MusicPlayer.Play (Resources.Load<AudioClip> ("Sounds/BattleBg"), true);
	}

	public void StartBattle() {
		GotoState(GameState.BattleState);
		Debug.Log(GlobalVars.GetGameMode());
		switch (GlobalVars.GetGameMode ()) {
		case GameMode.OneVOne:
			SceneManager.LoadScene ("Battle1V1");
			break;
		case GameMode.TowerDefense:
			SceneManager.LoadScene("BattleTowerDefense");
			break;
		case GameMode.VR:
			SceneManager.LoadScene("BattleVR");
			break;
		}
	}

	public void ShowBattleSettlement() {
		GotoState(GameState.SettlementState);
		GameMode gm = GlobalVars.GetGameMode();
		switch (gm) {
		case GameMode.OneVOne:
			SceneManager.LoadScene ("Settlement");
			break;
		case GameMode.TowerDefense:
		case GameMode.VR:
			SceneManager.LoadScene ("SettlementTowerDefense");
			break;
		}
		// Play music
		MusicPlayer.Play (Resources.Load<AudioClip> ("Sounds/main_menu"), true);
	}
}
