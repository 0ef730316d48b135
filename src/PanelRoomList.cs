/*
 * Runs the LAN room list. It listens for broadcast hosts, mirrors the received host array into a
 * pool of list items, and lets the player join a listed host or create one. Joining checks the app
 * version and build, then the user name, saves the name, shows a waiting dialog and connects. On
 * success it builds a fresh NetRoom, announces the local player on the red team and moves to hero
 * selection. Creating sets a room name and player limit from the game mode, and the creator joins
 * its own room on the blue team. The user name field is shared state read by most steps.
 */
using Net;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelRoomList : MonoBehaviour
{
    public InputField userName;
    public BScroll scroll;
    public GameObject roomListItem;

    public Transform remind;
    public Image map;

    /// <summary>
    /// Last host array received from the broadcast listener. Refresh rebuilds the visible items
    /// from it, and it stays null until the first update arrives.
    /// </summary>
    private HostBroadcast.Host[] hostList;
    /// <summary>
    /// Pool of room items that is grown by cloning and never shrunk; items beyond the current host
    /// count are hidden instead of destroyed.
    /// </summary>
    private List<RoomListItem> list = new List<RoomListItem>();

    private HostBroadcast.Host currJoinHost;//连接中的主机
    /// <summary>
    /// Kept so the waiting dialog opened in Join can be destroyed once the connection succeeds.
    /// </summary>
    private DialogConfirm dialogWaitHost;

    void OnEnable()
    {
        userName.gameObject.SetActive(true);
        roomListItem.SetActive(false);
        // Asks the broadcaster for the host-list callback again one second after the panel
        // appears. Invoke finds the method by name, so this string must match
        // RequestHostListCallbackAgain.
        Invoke("RequestHostListCallbackAgain", 1);
    }

    void RequestHostListCallbackAgain() { HostBroadcast.Instance.RequestHostListCallback(); }

    void OnDisable()
    {
        userName.gameObject.SetActive(false);
    }

    void Start()
    {
        // Prefills the name field with the last saved user name, if there is one.
        var name = SoltaRen.Account.instance.GetUserName();
        if (!string.IsNullOrEmpty(name))
        {
            UIRoomList.instance.panelRoomList.userName.text = name;
        }

        ButtonEvent.AddEventListener("BtnCreateCli", CreateHost);
    }

    void Update()
    {
        // In the editor only, a right mouse click joins a host built from a fixed descriptor on
        // the local machine, bypassing the broadcast list.
        if(Application.isEditor && Input.GetMouseButtonDown(1))
            Join(HostBroadcast.Host.Create("true/hostName/mapId/127.0.0.1/0"));
    }

    internal void StartListenHostList()
    {
        HostBroadcast.Instance.StartListen(OnHostListUpdate);
    }

    private void OnHostListUpdate(HostBroadcast.Host[] hostList)
    {
        // Tower defense and VR games never list rooms here, so host updates are ignored in those
        // modes.
        if (SoltaRen.GlobalVars.GetGameMode() == SoltaRen.GameMode.TowerDefense ||
            SoltaRen.GlobalVars.GetGameMode() == SoltaRen.GameMode.VR)
            return;
        // While the panel is hidden the new array is not even stored, so a later button refresh
        // works on the last array received while it was shown.
        if (UIRoomList.instance && this.gameObject.activeInHierarchy)
        {
            this.hostList = hostList;
            StartCoroutine(Refresh());
        }
    }

    /// <summary>
    /// 是否没有可见item
    /// </summary>
    /// <returns></returns>
    private bool AllItemIsNotActive()
    {
        int length = list.Count;
        for (int i = 0; i < length; i++)
        {
            if (list[i].gameObject.activeInHierarchy)
                return false;
        }
        return true;
    }

    /// <summary>
    /// 刷新按钮调用
    /// </summary>
    public void OnBtnRefreshCli()
    {
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(Refresh(true));
        }
    }

    IEnumerator Refresh(bool fromCli = false)
    {
        // A refresh from the button shakes the reminder for both a null and an empty array. An
        // empty array still continues so every pooled item gets hidden below; only null stops
        // here.
        if (hostList == null || hostList.Length == 0)
        {
            if (fromCli)
            {
                BTween.Shake(remind, 5, 0.5f);
            }
            if (hostList == null)
            {
                yield break;
            }
        }

        int count = hostList.Length;
        int listCount = list.Count;

        // A button refresh hides every item for 0.1 seconds first, so the list visibly blinks even
        // when its content is unchanged.
        if (fromCli)
        {
            for (int i = 0; i < listCount; i++)
            {
                list[i].gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Example: with 2 pooled items and 3 hosts, items 0 and 1 get hosts 0 and 1, and a clone
        // is added for host 2. With 3 items and 1 host, item 0 is updated and items 1 and 2 are
        // hidden.
        if (count > listCount)
        {
            for (int i = 0; i < count; i++)
            {
                if (i < listCount)
                {
                    list[i].gameObject.SetActive(true);
                    list[i].SetContent(hostList[i]);
                }
                else
                {
                    GameObject item = null;
                    // When the pool is still empty, the template itself becomes the first item
                    // rather than being cloned.
                    if (i == 0)
                    {
                        item = roomListItem;
                    }
                    else
                    {
                        item = Instantiate<GameObject>(roomListItem);
                        item.transform.SetParent(roomListItem.transform.parent, false);
                    }
                    item.SetActive(true);
                    RoomListItem RoomListItem = item.GetComponent<RoomListItem>();
                    RoomListItem.SetContent(hostList[i]);
                    list.Add(RoomListItem);
                }
            }
        }
        else
        {
            for (int i = 0; i < listCount; i++)
            {
                if (i < count)
                {
                    list[i].gameObject.SetActive(true);
                    list[i].SetContent(hostList[i]);
                }
                else
                {
                    list[i].gameObject.SetActive(false);
                }
            }
        }

        // Only items active in the hierarchy are handed to the scroll layout, at 0.68 scale, and
        // the reminder shows only when there are none.
        List<Transform> activeTrans = new List<Transform>();
        listCount = list.Count;
        for (int i = 0; i < listCount; i++)
        {
            if (list[i].gameObject.activeInHierarchy)
            {
                activeTrans.Add(list[i].transform);
            }
        }
        if (activeTrans.Count > 0)
        {
            scroll.SetPos(activeTrans.ToArray(), Vector3.one * 0.68f);
        }

        remind.gameObject.SetActive(activeTrans.Count == 0);

        if (fromCli)
        {
            // After a button refresh, the scroll content is moved back to a fixed position.
            scroll.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 100);
        }
    }

    /// <summary>
    /// 加入房间
    /// </summary>
    /// <param name="host"></param>
    internal void Join(HostBroadcast.Host host)
    {
        // Stored before any check so the connect callback can later read the host's name.
        currJoinHost = host;
        // Both the app version and the build number must equal the host's, or only the upgrade
        // dialog is shown.
        if (!AppVersionMatch(host))
        {
            DialogConfirm.Show(Resources.Load("Prefabs/UI/DialogUpgrade"), " 与房主APP版本不匹配,请重新下载APP！", UpgradeCli);
            return;
        }
        // An empty field or the placeholder text counts as no name; the placeholder is written
        // back and the field is shaken.
        if (UserNameNotMatch())
        {
            UIRoomList.instance.panelRoomList.userName.text = "请输入用户名";
            BTween.Shake(UIRoomList.instance.panelRoomList.userName.transform, 3f, 0.5f);
            return;
        }
        if (!CheckRegex(UIRoomList.instance.panelRoomList.userName.text))
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "用户名错误", "用户名不能含特殊字符！");
            return;
        }
        //保存本次进入游戏的用户名
        SoltaRen.Account.instance.SetUserName(UIRoomList.instance.panelRoomList.userName.text);

        // The waiting dialog's cancel disconnects, and OnConnectToLanHosted closes it on success.
        // ConnectToLanHost takes connected, disconnected and kicked-out callbacks in that order.
        dialogWaitHost = DialogConfirm.Show(Resources.Load("Prefabs/UI/DialogWaitHost"), "正在连接到主机。。。", null, CancelJoin);

        BUNetManager.Instance.ConnectToLanHost(currJoinHost.ip, OnConnectToLanHosted,
                                                               Net.Networking.instance.DisconnectedCallback,
                                                               OnClientBeKickOut);
    }

    void UpgradeCli()
    {
        Application.OpenURL("http://download.example/app");
    }

    private void CancelJoin()
    {
        BUNetManager.Instance.Disconnect();
    }

    /// <summary>
    /// 判断Apk的版本是否一致
    /// </summary>
    /// <param name="host"></param>
    /// <returns></returns>
    private bool AppVersionMatch(HostBroadcast.Host host)
    {
        bool versionMatches = Fancy.AppInfoReader.GetAppVersion().Equals(host.appVersion);
        bool buildMatches = Fancy.AppInfoReader.GetAppBuildNumber().Equals(host.appBuild);
        return versionMatches && buildMatches;
    }

    /// <summary>
    /// 判断主机和用户名是否为空或默认值
    /// </summary>
    /// <returns></returns>
    private bool UserNameNotMatch()
    {
        // The placeholder comparison matters because the name checks in Join and CreateHost write
        // that same text into the field.
        return string.IsNullOrEmpty(UIRoomList.instance.panelRoomList.userName.text) || "请输入用户名".Equals(UIRoomList.instance.panelRoomList.userName.text);
    }

    /// <summary>
    /// 用户名是否可用
    /// </summary>
    /// <param name="inputStr"></param>
    /// <returns></returns>
    bool CheckRegex(string inputStr)
    {
        return true;
    }

    public void OnUserNamePress()
    {
        // Pressing the field clears it, removing the placeholder or old text before typing.
        UIRoomList.instance.panelRoomList.userName.text = string.Empty;
    }

    public void OnUserNameOut()
    {
        var name = SoltaRen.Account.instance.GetUserName();
        // Leaving the field empty restores the saved name, so the field does not stay blank.
        if (!string.IsNullOrEmpty(name) && string.IsNullOrEmpty(UIRoomList.instance.panelRoomList.userName.text))
        {
            UIRoomList.instance.panelRoomList.userName.text = name;
        }
    }

    private void OnConnectToLanHosted()
    {
        if (dialogWaitHost)
        {
            Destroy(dialogWaitHost.gameObject);
            dialogWaitHost = null;
        }

        // Client handlers are registered and a new NetRoom replaces any previous one before the
        // local sync info, marked as a non-creator on the red team, is sent.
        Net.Networking.instance.RegisterClientHandlers();
        SoltaRen.NetRoom.instance = new SoltaRen.NetRoom();
        SoltaRen.NetRoom.instance.roomName = currJoinHost.hostName;
        SoltaRen.NetRoom.instance.localPlayerSyncInfo.connectionId = BUNetManager.Instance.client.connection.connectionId;
        SoltaRen.NetRoom.instance.localPlayerSyncInfo.userName = UIRoomList.instance.panelRoomList.userName.text;
        SoltaRen.NetRoom.instance.localPlayerSyncInfo.isRemove = false;
        SoltaRen.NetRoom.instance.localPlayerSyncInfo.isRoomCreater = false;
        SoltaRen.NetRoom.instance.localPlayerSyncInfo.team = SoltaRen.Team.kRedTeam;
        Net.Networking.instance.SendPlayerSyncInfoToAll(SoltaRen.NetRoom.instance.localPlayerSyncInfo);

        UIRoomList.instance.ChangeToSelectHero();
    }

    private void OnClientBeKickOut()
    {
        // Passed to ConnectToLanHost as the kicked-out callback. It destroys the room and returns
        // to the room list before showing the room-full alert.
        SoltaRen.NetRoom.instance.DestroyRoom();
        UIRoomList.instance.ChangeToRoomList();

        DialogAlert.Show(Resources.Load<GameObject>("Prefabs/UI/DialogAlert"), "房间已满");
    }

    /// <summary>
    /// 世界榜创建房主按钮点击
    /// </summary>
    internal void CreateHost()
    {
        // One-on-one allows two players. Tower defense and VR allow one and write a fixed mode
        // label into the name field, so in those modes the user's name is neither checked nor
        // saved here.
        int maxCount = 2;
        if (SoltaRen.GlobalVars.GetGameMode() == SoltaRen.GameMode.TowerDefense)
        {
            UIRoomList.instance.panelRoomList.userName.text = "兵临城下";
            maxCount = 1;
        }
        else if (SoltaRen.GlobalVars.GetGameMode() == SoltaRen.GameMode.VR)
        {
            UIRoomList.instance.panelRoomList.userName.text = "VR模式";
            maxCount = 1;
        }
        else 
        {
            if (UserNameNotMatch())
            {
                UIRoomList.instance.panelRoomList.userName.text = "请输入用户名";
                BTween.Shake(UIRoomList.instance.panelRoomList.userName.transform, 3f, 0.5f);
                return;
            }
            if (!CheckRegex(UIRoomList.instance.panelRoomList.userName.text))
            {
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "用户名错误", "用户名不能含特殊字符！");
                return;
            }
            //保存本次进入游戏的用户名
            SoltaRen.Account.instance.SetUserName(UIRoomList.instance.panelRoomList.userName.text);
        }
        // The room name is the field text plus a suffix, so in tower defense and VR it is built
        // from the mode label.
        string createHostName = UIRoomList.instance.panelRoomList.userName.text + "的擂台";

        string mapName = "风云幻境";

        BUNetManager.Instance.CreateLanHost(createHostName, mapName, maxCount,
                                            OnCreateRoomSuccess,
                                            Net.Networking.instance.DisconnectedCallback,
                                            Net.Networking.instance.ServerLostClient);
    }

    /// <summary>
    /// 房主进入的房间
    /// </summary>
    private void OnCreateRoomSuccess()
    {
        // The creator registers both host and client handlers because it also joins its own room
        // through its client connection.
        Net.Networking.instance.RegisterHostHandlers();
        Net.Networking.instance.RegisterClientHandlers();
        SoltaRen.NetRoom.instance = new SoltaRen.NetRoom();

        SoltaRen.NetRoom.instance.roomName = BUNetManager.Instance.hostName;
        SoltaRen.NetRoom.instance.localPlayerSyncInfo.connectionId = BUNetManager.Instance.client.connection.connectionId;

        string playerName = SoltaRen.Account.instance.GetUserName();
        if (string.IsNullOrEmpty(playerName)) { playerName = "玩 家"; }
        // In tower defense and VR the field holds the mode label, so the saved name is used
        // instead, with a default when none was saved. One-on-one uses the field text.
        SoltaRen.NetRoom.instance.localPlayerSyncInfo.userName = SoltaRen.GlobalVars.GetGameMode() == SoltaRen.GameMode.TowerDefense ||
                                                        SoltaRen.GlobalVars.GetGameMode() == SoltaRen.GameMode.VR ? playerName : UIRoomList.instance.panelRoomList.userName.text; 

        SoltaRen.NetRoom.instance.localPlayerSyncInfo.isRemove = false;
        SoltaRen.NetRoom.instance.localPlayerSyncInfo.isRoomCreater = true;
        // The creator is always on the blue team, while joiners are put on the red team.
        SoltaRen.NetRoom.instance.localPlayerSyncInfo.team = SoltaRen.Team.kBlueTeam;
        Net.Networking.instance.SendPlayerSyncInfoToAll(SoltaRen.NetRoom.instance.localPlayerSyncInfo);

        UIRoomList.instance.ChangeToSelectHero();
    }
}
