/*
 * Drives the hero selection screen of a room. OnEnable resets the preview, buttons and versus list
 * for the current game mode, and registers OnPlayerSyncInfoUpdate as the network sync callback.
 * ShowHero spawns the preview model and stores the choice in NetRoom. Confirm then marks the local
 * player ready and broadcasts it. Each sync update refreshes the versus list and counts ready
 * players. Once the count the mode needs is reached, it loads the game scene once, guarded by
 * hasLoadScene.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;
using Net;
using UnityEngine.Networking;

public class PanelSelectHero : MonoBehaviour
{
    public HeroesList heroesList;
    public VSList vsList;
    public Image btnConfirm;
    public Text roomName;

    public Transform heroRoot;
    public Image heroName;
    public Image heroRole;
    public Image[] skills;
    public GameObject remind;
    public SkillInfoPanel skillInfoPanel;

    private GameObject heroObj;

    /// <summary>
    /// Keeps LoadGameScene from being called again while further sync updates arrive; OnEnable
    /// clears it each time the panel opens.
    /// </summary>
    private bool hasLoadScene;

    private void OnEnable()
    {
        if(!vsList.vsListItem.gameObject.activeInHierarchy)
            vsList.vsListItem.gameObject.SetActive(true);

        // TowerDefense and VR get a fixed title and no waiting spinner; every other mode shows the
        // NetRoom room name and waits for an opponent.
        if (GlobalVars.GetGameMode() == GameMode.TowerDefense)
        {
            roomName.text = "兵临城下";
            vsList.ShowWaiting(false);
        }
        else if(GlobalVars.GetGameMode() == GameMode.VR)
        {
            roomName.text = "VR模式";
            vsList.ShowWaiting(false);
        }
        else
        {
            if (NetRoom.instance != null)
            {
                roomName.text = NetRoom.instance.roomName;

                vsList.vsListItem.SetContent(NetRoom.instance.localPlayerSyncInfo);

                // With no current hero, Confirm does nothing until ShowHero picks one again.
                NetRoom.instance.currHeroInfo = null;
            }
            vsList.ShowWaiting(true);
        }

        heroesList.LockAll(false);

        // The confirm button stays disabled and grayed until ShowHero enables it.
        btnConfirm.GetComponent<Button>().enabled = false;

        if (UIRoomList.instance)
        {
            btnConfirm.material = UIRoomList.instance.grayMaterial;
        }

        if (heroObj)
        {
            Destroy(heroObj);
        }

        heroName.enabled = false;
        heroRole.enabled = false;

        for(int i = 0; i < skills.Length; i++)
        {
            skills[i].enabled = false;
        }

        remind.SetActive(true);

        // Plain assignment replaces any earlier handler, such as the ChangeToRoomList handler
        // UIRoomList sets when leaving a room.
        Networking.instance.OnPlayerSyncInfoUpdate = OnPlayerSyncInfoUpdate;
        if(BUNetManager.Instance.IsConnected)
        {
            Networking.instance.OnDisconnectedCallback = OnClientDisconnected;
        }
        skillInfoPanel.gameObject.SetActive(false);

        hasLoadScene = false;

        HostBroadcast.Instance.StopListen();
    }

    // Use this for initialization
    void Start () {
        btnConfirm.material = UIRoomList.instance.grayMaterial;
    }

    /// <summary>
    /// Replaces the previous preview model, records the pick in NetRoom and updates the local
    /// versus entry; it does not mark the player ready.
    /// </summary>
    internal void ShowHero(HeroInfo heroInfo, int heroUid)
    {
        if (heroObj)
        {
            Destroy(heroObj);
        }

        NetRoom.instance.currHeroInfo = heroInfo;
        NetRoom.instance.currHeroUid = heroUid;

        btnConfirm.GetComponent<Button>().enabled = true;
        btnConfirm.material = null;

        // The model is parented under heroRoot with its local transform reset, so it sits exactly
        // at the root's origin.
        heroObj = Instantiate(HeroResources.ModelPrefab(heroInfo.heroID));
        heroObj.transform.SetParent(heroRoot);
        heroObj.transform.localPosition = Vector3.zero;
        heroObj.transform.localEulerAngles = Vector3.zero;
        heroObj.transform.localScale = Vector3.one;

        heroObj.GetComponent<Player>().RoomShow(false);
        heroObj.GetComponent<ActorCombat>().PlayRandomSound();

        heroObj.GetComponent<StateController>().RandomAnimationOffline();

        SyncTransform st = heroObj.GetComponent<SyncTransform>();
        if(st)
        {
            st.enabled = false;
        }

        // The root's rotation is set to 180 degrees on Y each time, whatever it was before.
        heroRoot.localEulerAngles = new Vector3(0, 180, 0);

        heroName.enabled = true;
        heroRole.enabled = true;

        heroName.sprite = HeroResources.NameSprite(heroInfo.heroID);
        heroRole.sprite = HeroResources.RoleTextSprite(heroInfo.heroID);

        for(int i = 0; i < skills.Length; i++)
        {
            skills[i].enabled = true;
            // Skill icons are numbered from 1, so skills[0] shows skill 1.
            skills[i].sprite = HeroResources.SkillIconSprite(heroInfo.heroID, i + 1);
        }

        if(remind.activeInHierarchy)
        {
            remind.SetActive(false);
        }

        // Only heroId is set here; heroName is filled in Confirm, and that is what
        // OnPlayerSyncInfoUpdate treats as a confirmed choice.
        NetRoom.instance.localPlayerSyncInfo.heroId = heroInfo.heroID;

        vsList.vsListItem.SetContent(NetRoom.instance.localPlayerSyncInfo);
    }

    public void Confirm()
    {
        if(NetRoom.instance.currHeroInfo != null)
        {
            NetRoom.instance.localPlayerSyncInfo.heroId = NetRoom.instance.currHeroInfo.heroID;
            NetRoom.instance.localPlayerSyncInfo.heroName = NetRoom.instance.currHeroInfo.name;
            // The ready flag is what OnPlayerSyncInfoUpdate counts on every client to decide when
            // to load the battle.
            NetRoom.instance.localPlayerSyncInfo.hasReady = true;

            Networking.instance.SendPlayerSyncInfoToAll(NetRoom.instance.localPlayerSyncInfo);
        }
    }

    void OnPlayerSyncInfoUpdate()
    {
        // A non-empty heroName means the local player has confirmed, so the list and button are
        // locked.
        if(!string.IsNullOrEmpty(NetRoom.instance.localPlayerSyncInfo.heroName))
        {
            heroesList.LockAll(true);
            // A destroyed button reads as false, and the method then returns before refreshing the
            // list or checking readiness.
            if(!btnConfirm)
            {
                Debug.Log("Scene has ready");
                return;
            }
            btnConfirm.GetComponent<Button>().enabled = false;
            btnConfirm.material = UIRoomList.instance.grayMaterial;
        }

        // The enemy entry is hidden first and shown again only if some entry belongs to another
        // connection.
        vsList.vsListItemEnemy.gameObject.SetActive(false);
        if (GlobalVars.GetGameMode() != GameMode.TowerDefense && GlobalVars.GetGameMode() != GameMode.VR)
        {
            vsList.ShowWaiting(true);
        }

        int readyCount = 0;
        foreach(PlayerSyncInfo info in NetRoom.instance.playerSyncInfos.Values)
        {
            if (info.hasReady)
            {
                readyCount++;
            }

            // Entries are told apart by connection id. Any entry not matching the local client's
            // connection fills the single enemy slot, so with several, the last one enumerated
            // stays shown.
            if (info.connectionId == BUNetManager.Instance.client.connection.connectionId)
            {
                if (!string.IsNullOrEmpty(info.heroId))
                {
                    if (!vsList.vsListItem.gameObject.activeInHierarchy)
                        vsList.vsListItem.gameObject.SetActive(true);

                    vsList.vsListItem.SetContent(info);
                }
            }
            else
            {
                vsList.vsListItemEnemy.gameObject.SetActive(true);
                vsList.vsListItemEnemy.SetContent(info);
                vsList.ShowWaiting(false);
            }
        }

        if (!hasLoadScene)
        {
            // For example, OneVOne loads only when both players are ready (readyCount 2), while
            // TowerDefense and VR load on one ready player; other modes never load from here.
            switch (GlobalVars.GetGameMode())
            {
                case GameMode.TowerDefense:
                case GameMode.VR:
                    if (readyCount == 1)
                    {
                        UIRoomList.instance.LoadGameScene();
                        hasLoadScene = true;
                    }
                    break;
                case GameMode.OneVOne:
                    if (readyCount == 2)
                    {
                        UIRoomList.instance.LoadGameScene();
                        hasLoadScene = true;
                    }
                    break;
            }
        }
    }

    public void OnSkillDown(int index)
    {
        skillInfoPanel.gameObject.SetActive(true);
        // The index comes from the pressed skill button and must be valid for the current hero's
        // skills.
        skillInfoPanel.SetSkillInfo(NetRoom.instance.currHeroInfo.skills[index]);
    }

    public void OnSkillUp()
    {
        skillInfoPanel.gameObject.SetActive(false);
    }

    void OnClientDisconnected()
    {
        // Closing the alert calls OnBtnBackCli, which from this panel in a room mode leaves the
        // room and returns to the room list.
        DialogAlert.Show(Resources.Load<GameObject>("Prefabs/UI/DialogAlert"), "房间已关闭！", OnCloseAlert);
    }

    void OnCloseAlert()
    {
        if(UIRoomList.instance)
        {
            UIRoomList.instance.OnBtnBackCli();
        }
    }
}
