/*
 * Main menu. On start it stops any LAN host broadcast and listening, and on iPhone it hides the VR
 * button and moves the other two mode buttons. Escape quits the app, the mode buttons enter the
 * lobby in one-on-one, tower defense or VR mode, and other buttons open help or the hero screen.
 */
using UnityEngine;

public class UIMainMenu : MonoBehaviour
{
    public RectTransform oneVOne;
    public RectTransform td;
    public GameObject vr;
    // Use this for initialization
    void Start()
    {
        HostBroadcast.Instance.StopBroadcast();
        HostBroadcast.Instance.StopListen();
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            vr.SetActive(false);
            oneVOne.anchoredPosition = new Vector2(-220, 30);
            td.anchoredPosition = new Vector2(290, 30);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void OpenDialogHelp()
    {
        DialogHelp.Show();
    }

    /// <summary>
    /// 点击开始战斗
    /// </summary>
    public void OnBtn1V1Cli()
    {       
        GameStateCtrl.instance.EnterLobby(SoltaRen.GameMode.OneVOne);
    }

    public void OnBtnTowerDefense()
    {
        GameStateCtrl.instance.EnterLobby(SoltaRen.GameMode.TowerDefense);
    }

    public void OnBtnVR()
    {
        GameStateCtrl.instance.EnterLobby(SoltaRen.GameMode.VR);
    }

    public void OnBtnHeroesCli()
    {
        GameStateCtrl.instance.ShowMyHeroes();
    }

}
