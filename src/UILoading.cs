/*
 * Loading screen for a battle. It fills the player's card and the opponent's card from the room's
 * synced players, then starts the battle one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
    [System.Serializable]
    public class HeroCard
    {
        public Image photo;
        public Text userName;
    }

    public HeroCard heroCard;
    public HeroCard enemyCard;

    void Start()
    {
        foreach (var item in SoltaRen.NetRoom.instance.playerSyncInfos.Values)
        {
            // Every player that is not this device's goes to the enemy card, so with more than one
            // other player, the last one enumerated is shown.
            if (item.isMine)
            {
                heroCard.photo.sprite = SoltaRen.HeroResources.CardSprite(item.heroId);
                heroCard.userName.text = item.userName;
            }
            else
            {
                enemyCard.photo.sprite = SoltaRen.HeroResources.CardSprite(item.heroId);
                enemyCard.userName.text = item.userName;
            }
        }
        StartCoroutine("LoadBattleScene");
    }

    IEnumerator LoadBattleScene()
    {
        // Yielding 0 defers StartBattle to the next frame, after Start has returned.
        yield return 0;
        GameStateCtrl.instance.StartBattle();
    }
}
