/*
 * Fills one player's result row with the hero avatar, the name, the totals rounded up and two
 * sliders.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;

public class SettlementUIItem : MonoBehaviour
{
    public Image photo;

    public Text userName;
    public Text totalOutput;
    public Text getHurt;

    public Slider outputSlider;
    public Slider getHurtSlider;

    internal void SetContent(SettlementData.PlayerData data, float allPlayerOutput, float allPlayerGetHurt)
    {
        photo.sprite = HeroResources.AvatarSprite(data.heroID);

        userName.text = data.name;
        totalOutput.text = "总输出:      " + Mathf.CeilToInt(data.totalOutput);
        getHurt.text = "承受伤害:  " + Mathf.CeilToInt(data.totalGetHurt);
        // Sliders show this player's share, for example 300 of a total 1200 gives 0.25; a zero
        // total gives 0 instead of dividing by zero.
        outputSlider.value = allPlayerOutput > 0 ? data.totalOutput / allPlayerOutput : 0;
        getHurtSlider.value = allPlayerGetHurt > 0 ? data.totalGetHurt / allPlayerGetHurt : 0;
    }
}
