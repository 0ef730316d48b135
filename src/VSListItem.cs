/*
 * Shows one player entry in the versus list. OnEnable resets it to the wenhao sprite, a
 * placeholder name and no gou mark, and SetContent fills it from a PlayerSyncInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;

public class VSListItem : MonoBehaviour
{
    public Image photo;
    public Image roomIcon;
    public Image gou;
    public Text heroName;

    public Sprite wenhao;

    public bool isEnemy;

    private void OnEnable()
    {
        gou.enabled = false;

        photo.sprite = wenhao;
        heroName.text = "未选择英雄";
    }

    internal void SetContent(PlayerSyncInfo playerSyncInfo)
    {
        Sprite photoSprite = HeroResources.AvatarSprite(playerSyncInfo.heroId);
        // Enemy entries always keep the wenhao sprite, so an opponent's hero avatar is never
        // shown; the same happens when no avatar is found.
        photo.sprite = isEnemy || photoSprite == null ? wenhao : photoSprite;
        // roomIcon marks the room creator, and gou marks a player who is ready.
        roomIcon.enabled = playerSyncInfo.isRoomCreater;
        heroName.text = playerSyncInfo.userName;
        gou.enabled = playerSyncInfo.hasReady;
    }
}
