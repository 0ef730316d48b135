/*
 * One selectable hero entry in the hero selection list. SetContent binds a hero and its avatar,
 * and Lock grays the entry out and disables its button. Click shows the hero in the selection
 * panel and makes this entry the highlighted one.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroListItem : MonoBehaviour
{
    public Image bg;
    public Image photo;
    public Sprite spriteNormal;
    public Sprite spriteSelect;
    private SoltaRen.HeroInfo heroInfo;
    private int heroUid;

    void OnEnable()
    {
        SelectState(false);
    }

    internal void SetContent(SoltaRen.HeroInfo heroInfo)
    {
        this.heroInfo = heroInfo;
        this.heroUid = heroInfo.uid;
        photo.color = Color.white;
        photo.sprite = SoltaRen.HeroResources.AvatarSprite(heroInfo.heroID);
    }

    internal void Lock(bool b)
    {
        photo.material = b ? UIRoomList.instance.grayMaterial : null;
        GetComponent<Button>().enabled = !b;
    }

    public void Click()
    {
        UIRoomList.instance.panelSelectHero.GetComponent<PanelSelectHero>().ShowHero(heroInfo, heroUid);

        // Every entry in the shared list is unhighlighted before this one is highlighted, so only
        // this entry ends up marked as selected.
        HeroListItem[] items = UIRoomList.instance.panelSelectHero.heroesList.items;
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SelectState(false);
        }
        SelectState(true);
    }

    internal void SelectState(bool b)
    {
        bg.sprite = b ? spriteSelect : spriteNormal;
    }
}
