/*
 * Builds the hero list from the account's available heroes each time it is enabled. The inactive
 * template item is reused as the first entry and cloned for the rest. When the account has no
 * heroes, a dialog opens: its confirm leaves the room, through a network sync first when
 * connected, and shows the hero screen, while its cancel returns to the menu. LockAll toggles the
 * locked look of every built entry.
 */
using UnityEngine;

public class HeroesList : MonoBehaviour
{
#pragma warning disable
    public BScroll scroll;
    public GameObject heroListItem;
#pragma warning restore
    private Transform[] list;
    internal HeroListItem[] items;

    void Awake()
    {
        heroListItem.SetActive(false);
    }

    void OnEnable()
    {
        RefreshHeroList();
    }

    internal void RefreshHeroList()
    {
        // Index 0 is the template itself, so only the clones from index 1 on are destroyed; the
        // template is reused below.
        if (list != null)
        {
            for (int i = 1; i < list.Length; i++)
            {
                if (list[i] && list[i].gameObject)
                {
                    Destroy(list[i].gameObject);
                }
            }
        }

        SoltaRen.HeroInfo[] heroInfos = SoltaRen.Account.instance.availableHeroes;

        if (heroInfos != null)
        {
            list = new Transform[heroInfos.Length];
            items = new HeroListItem[list.Length];

            for (int i = 0; i < list.Length; i++)
            {
                if (i == 0)
                {
                    list[i] = heroListItem.transform;
                }
                else
                {
                    list[i] = Instantiate<GameObject>(heroListItem).transform;
                    list[i].SetParent(heroListItem.transform.parent, false);
                }

                list[i].gameObject.SetActive(true);
                items[i] = list[i].GetComponent<HeroListItem>();
                items[i].SetContent(heroInfos[i]);
                items[i].Lock(false);
            }

            // Example: three heroes give the template plus two clones, all passed to the scroll.
            // Zero heroes create no entries and open the no-hero dialog instead.
            if (list.Length > 0)
            {
                scroll.SetPos(list, Vector3.one);
            }
            else
            {
                ShowDialogToActiveHeros();
            }
        }
    }
    /// <summary>
    /// 弹出对话框提示用户激活英雄
    /// </summary>
    private void ShowDialogToActiveHeros()
    {
        DialogConfirm.Show(Resources.Load<GameObject>("Prefabs/UI/DialogNoHero"), "您尚未激活任何英雄！", CheckHeros, BackToMenu);
    }

    private void CheckHeros()
    {
        HostBroadcast.Instance.StopBroadcast();
        if (SoltaRen.NetRoom.instance != null && BUNetManager.Instance.IsConnected)
        {
            // ChangeToHeroes is registered as the sync-update callback before the removal is
            // broadcast, instead of being called here directly.
            Net.Networking.instance.OnPlayerSyncInfoUpdate = ChangeToHeroes;
            SoltaRen.NetRoom.instance.localPlayerSyncInfo.isRemove = true;
            Net.Networking.instance.SendPlayerSyncInfoToAll(SoltaRen.NetRoom.instance.localPlayerSyncInfo);
        }
        else
        {
            ChangeToHeroes();
        }
    }

    /// <summary>
    /// 转向Hero界面
    /// </summary>
    private void ChangeToHeroes()
    {
        if (SoltaRen.NetRoom.instance != null)
            SoltaRen.NetRoom.instance.DestroyRoom();
        GameStateCtrl.instance.ShowMyHeroes();
    }

    private void BackToMenu()
    {
        UIRoomList.instance.OnBtnBackCli();
    }

    internal void LockAll(bool b)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Length; i++)
            {
                Transform t = list[i];
                if (t)
                {
                    t.GetComponent<HeroListItem>().Lock(b);
                }
            }
        }
    }
}
