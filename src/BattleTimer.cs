/*
 * Runs on each client. Once started, it advances the match clock in roughly one-second steps. On
 * request it counts down the local hero's respawn and then respawns the hero. Start reads
 * UIBattle.instance and adds a respawner component chosen by game mode, so UIBattle must exist
 * before this starts. BattleController starts the timer when the battle begins, triggers
 * countdowns and stops the timer at the end.
 */
using UnityEngine;
using SoltaRen;

public class BattleTimer : MonoBehaviour
{
    /// <summary>
    /// Both the clock and the countdown advance by this whole accumulated amount, not by a flat
    /// second.
    /// </summary>
    private float secondsSinceLastUpdate = 0;
    private float totalSeconds = 0;
    private bool countingDown = false;
    private float countDownSeconds = 0;
    private bool timerStarted = false;

    private UIBattle ui;

    private IPlayerRespawner playerRespawner;

    /// <summary>
    /// The clock is not reset here; totalSeconds is zeroed only in Start.
    /// </summary>
    public void StartTimer()
    {
        Debug.Log("Start timer");
        countingDown = false;
        timerStarted = true;
    }

    public void StopTimer()
    {
        Debug.Log("Stop timer");
        countingDown = false;
        timerStarted = false;
    }

    void Start()
    {
        ui = UIBattle.instance;
        AddPlayerRespawner();
        totalSeconds = 0;
        secondsSinceLastUpdate = 0;
        UpdateTimeUI();
    }

    void Update()
    {
        if (timerStarted)
        {
            HandleTime();
        }
    }

    private void HandleTime()
    {
        secondsSinceLastUpdate += Time.deltaTime;
        // For example, frames of 0.34 s add up to 1.02, so both values move by 1.02, and a 5 s
        // countdown then shows ceil(3.98) = 4.
        if (secondsSinceLastUpdate >= 1.0 )
        {
            // Battle timing
            totalSeconds += secondsSinceLastUpdate;
            UpdateTimeUI();

            // Count down for respawning
            if (countingDown)
            {
                countDownSeconds -= secondsSinceLastUpdate;
                // The respawn fires on the first step at or below zero; the countdown advances
                // only while the timer is started.
                if (countDownSeconds <= 0)
                {
                    FinishRespawnCountDown();
                    countingDown = false;
                }
                else
                {
                    ui.SetRespawnCountDownTime(Mathf.CeilToInt(countDownSeconds));
                }
            }

            secondsSinceLastUpdate = 0;
        }
    }

    private void UpdateTimeUI()
    {
        // For example, totalSeconds 125.3 gives minute 2 and second floor(125.3 - 120) = 5.
        int minute = Mathf.FloorToInt(totalSeconds / 60.0f);
        int second = Mathf.FloorToInt(totalSeconds - minute * 60.0f);
        ui.SetGameTime(minute, second);
    }

    public void AddPlayerRespawner()
    {
        GameMode gameMode = GlobalVars.GetGameMode();

        if (gameMode == GameMode.TowerDefense || gameMode == GameMode.VR)
        {
            playerRespawner = gameObject.AddComponent<TowerDefensePlayerRespawner>();
        }
        else
        {
            playerRespawner = gameObject.AddComponent<PlayerRespawner>();
        }
    }

    public void TriggerRespawnCountDown(int playerUid)
    {
        // A new trigger replaces any countdown already running.
        countDownSeconds = playerRespawner.GetPlayerRespawnTime(playerUid);
        countingDown = true;
        ui.SetRespawnCountDownVisible(true);
        ui.SetRespawnCountDownTime(Mathf.CeilToInt(countDownSeconds));
    }

    private void FinishRespawnCountDown()
    {
        ui.SetRespawnCountDownVisible(false);
        // In Tower Defense and VR the hero stays dead once the tower has died; the countdown is
        // hidden either way.
        if (GlobalVars.GetGameMode() == GameMode.TowerDefense || GlobalVars.GetGameMode() == GameMode.VR)
        {
            if (Tower.currTower.towerProperties.hasDie)
            {
                return;
            }
        }
        Player.MyHero.Respawn();
    }
}
