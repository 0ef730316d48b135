/*
 * Extends UIBattle for tower defense. Start spawns the local hero, hides the score bar and shows a
 * tip for each incoming monster group. Time and respawn calls go to the top panel. On game end,
 * the result is stored in GlobalVars for the settlement panel, either when the end view appears
 * after 2.5 s or on exit. In VR, VROneMoreTime is shown instead.
 */
using UnityEngine;
using SoltaRen;
public class UIBattleTowerDefense : UIBattle
{
    public TowerDefenseTopPanel tdTopPanel;
    public AudioClip monsterHappySound;

    public GameObject endViewPrefab;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no tower defense battle UI
    /// exists.
    /// </summary>
    internal static UIBattleTowerDefense instanceTD;

    protected override void Awake()
    {
        base.Awake();
        instanceTD = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instanceTD = null;
    }

    protected override void Start()
    {
        base.Start();

        if (NetRoom.instance != null)
        {
            // 创建本地人物
            Vector3 pos = Vector3.zero;
            // The hero spawns at a random point 2 units from the origin; angle 0 gives (2, 0, 0)
            // and angle π/2 gives (0, 0, 2).
            float angleRand = Random.Range(0, Mathf.PI * 2);
            float dis = 2;
            pos.x = Mathf.Cos(angleRand) * dis;
            pos.z = Mathf.Sin(angleRand) * dis;

            // A random facing from 0 to 360 degrees, kept in myHeroDefaultAngle.
            myHeroDefaultAngle = new Vector3(0, Random.Range(0, 360), 0);

            // The prefab path is built from the hero picked on the selection screen, so
            // currHeroInfo must still be set here.
            BUNetManager.Instance.CreateLocalPlayer("Prefabs/Heroes/" + NetRoom.instance.currHeroInfo.heroID, pos, Quaternion.Euler(myHeroDefaultAngle));
        }

        if (panelTop)
        {
            panelTop.HideScoreBar();
        }

        MonsterSpawnManager.instance.OnMonsterGroupIn += OnMonsterGroupIn;
    }

    private void OnMonsterGroupIn(int num)
    {
        TipGroupNum.ShowGroupNum(num);
        // When group 5 comes in, 4 groups count as passed.
        tdTopPanel.SetPassGroupCount(num - 1);
    }

    public override void TriggerGameEnd(bool imWinner)
    {
        // Controls are hidden before the base class handles the end of the game.
        ShowCtrlUI(false);

        base.TriggerGameEnd(imWinner);

        this.tdTopPanel.SetCountDownVisible(false);

        if (GlobalVars.GetGameMode() == GameMode.VR)
        {
            VROneMoreTime.instance.In(2);
        }
        else
        {
            // Invoked by name, so renaming ShowGameEnd breaks this delay silently.
            Invoke("ShowGameEnd", 2.5f);
        }
    }

    public override void RequestExitGame()
    {
        // The settlement is stored before leaving so the settlement screen can read it.
        PrepareSettlement();

        ExitGame();
    }

    public void ShowGameEnd()
    {
        if (endViewPrefab)
        {
            GameObject view = Instantiate(endViewPrefab);
            if (view)
            {
                view.transform.SetParent(this.transform, false);
                // The settlement is stored only when the end view was actually created.
                PrepareSettlement();
            }
            else
            {
                Debug.LogError("Failed to create tower defense end animation!");
            }
        }
    }

    public void PrepareSettlement()
    {
        // Built from the top panel's displayed texts, so it reflects whatever was last shown
        // there.
        TowerDefenseSettlement settlement = new TowerDefenseSettlement()
        {
            passGroupCount = this.tdTopPanel.GetPassGroupCount(),
            totalTime = this.tdTopPanel.GetTime()
        };
        GlobalVars.SetTowerDefenseSettlement(settlement);
    }

    public override void SetGameTime(int minutes, int seconds)
    {
        tdTopPanel.SetTime(minutes, seconds);
    }

    public override void SetRespawnCountDownVisible(bool visible)
    {
        this.tdTopPanel.SetCountDownVisible(visible);
    }

    public override void SetRespawnCountDownTime(int seconds)
    {
        this.tdTopPanel.SetCountDownTime(seconds);
    }
}
