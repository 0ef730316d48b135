/*
 * Shows one discovered host in the room list as its name, map id and player count. Clicking it
 * joins that host unless it is full.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;

public class RoomListItem : MonoBehaviour
{
    public Text roomName;
    public Text mapName;

    private HostBroadcast.Host host;

    internal void SetContent(HostBroadcast.Host host)
    {
        this.host = host;

        roomName.text = host.hostName;

        // Capacity is only known for OneVOne, which allows 2; other modes show a maximum of 0, for
        // example "(1/0)".
        int max = 0;
        switch (GlobalVars.GetGameMode())
        {
            case GameMode.OneVOne:
                max = 2;
                break;
        }

        this.mapName.text = host.mapId + "  <color=#ffff00>(" + host.playerCount + "/" + max + ")</color>";
    }

    public void Click()
    {
        bool isFull = false;
        switch (GlobalVars.GetGameMode())
        {
            case GameMode.OneVOne:
                // Only OneVOne rooms can count as full, at 2 or more players; in other modes a
                // click always joins.
                isFull = host.playerCount >= 2;
                break;
        }
        if (isFull)
        {
            DialogAlert.Show(Resources.Load<GameObject>("Prefabs/UI/DialogAlert"), "房间已满");
        }
        else
        {
            UIRoomList.instance.panelRoomList.Join(host);
        }
    }
}
