/*
 * Coordinates the room screen through a static instance. TowerDefense and VR create a host
 * immediately; other modes show the list of discovered hosts. It switches between the room list
 * and the hero selection panel and handles the back button. When leaving a room, it notifies the
 * other players before switching back. The battle loads after a one-second delay. It also shows
 * the wifi SSID.
 */
using UnityEngine;
using SoltaRen;
using Net;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UIRoomList : MonoBehaviour
{
    public PanelRoomList panelRoomList;
    public PanelSelectHero panelSelectHero;

    public Material grayMaterial;

    internal static UIRoomList instance;

    public Text wifiName;

	// Use this for initialization
	void Awake ()
    {
        instance = this;
    }

    void Start()
    {
        // TowerDefense and VR skip the room list and start a host right away; other modes begin by
        // listening for hosts.
        if (GlobalVars.GetGameMode() == GameMode.TowerDefense || GlobalVars.GetGameMode() == GameMode.VR)
        {
            instance.panelRoomList.CreateHost();
        }
        else
        {
            ChangeToRoomList();
        }

        string wifi = Fancy.WifiApi.GetWifiSSID();
        Debug.Log("===== WIFI SSID: " + wifi);
        if(wifi == null)
        {
            // A null SSID is replaced by a fixed message.
            wifi = "无法获取wifi名字";
        }
        wifiName.text = wifi;
    }

    private void OnDestroy()
    {
        instance = null;
    }
	
	public void OnBtnBackCli()
    {
        // Only while choosing a hero in a room mode does Back just leave the room; otherwise it
        // stops broadcasting, opens the main menu and destroys the room.
        if (GlobalVars.GetGameMode() != GameMode.TowerDefense && GlobalVars.GetGameMode() != GameMode.VR && panelSelectHero.gameObject.activeInHierarchy)
        {
            DestroyRoomAndBackToRoomList();
        }
        else
        {
            HostBroadcast.Instance.StopBroadcast();

            GameStateCtrl.instance.ShowMainMenu();

            if (NetRoom.instance != null)
                NetRoom.instance.DestroyRoom();
        }
    }

    void DestroyRoomAndBackToRoomList()
    {
        HostBroadcast.Instance.StopBroadcast();

        if(BUNetManager.Instance.IsConnected && BUNetManager.Instance.client.connection != null)
        {
            // Whichever comes first switches back: the next sync update or the one-second
            // fallback.
            Invoke("ChangeToRoomList", 1);

            // This replaces the hero panel's handler, so the panel stops reacting to sync updates.
            Networking.instance.OnPlayerSyncInfoUpdate = ChangeToRoomList;

            // The isRemove flag tells the other players this one is leaving.
            NetRoom.instance.localPlayerSyncInfo.isRemove = true;
            Networking.instance.SendPlayerSyncInfoToAll(NetRoom.instance.localPlayerSyncInfo);
        }
        else
        {
            ChangeToRoomList();
        }
    }

    internal void ChangeToRoomList()
    {
        // Cancels the pending fallback so a switch already made through the sync callback is not
        // repeated a second later.
        CancelInvoke("ChangeToRoomList");

        panelRoomList.userName.gameObject.SetActive(true);
        panelRoomList.gameObject.SetActive(true);
        panelSelectHero.gameObject.SetActive(false);

        if (NetRoom.instance != null)
            NetRoom.instance.DestroyRoom();

        instance.panelRoomList.StartListenHostList();
    }

    internal void ChangeToSelectHero()
    {
        panelRoomList.userName.gameObject.SetActive(false);

        // Only a running server in a room mode broadcasts, so that other players can find the
        // room.
        if (NetworkServer.active && GlobalVars.GetGameMode() != GameMode.TowerDefense && GlobalVars.GetGameMode() != GameMode.VR)
        {
            HostBroadcast.Instance.StartBroadcast();
        }

        panelRoomList.gameObject.SetActive(false);
        panelSelectHero.gameObject.SetActive(true);
    }

    internal void LoadGameScene()
    {
        HostBroadcast.Instance.StopBroadcast();

        // Broadcasting stops at once; the battle loads one second later through the method named
        // here.
        Invoke("LoadGameSceneDelay", 1);
    }

    void LoadGameSceneDelay()
    {
        GameStateCtrl.instance.LoadBattle();
    }
}
