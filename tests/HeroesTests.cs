/*
 * Exercises the hero gallery scene: the card list, a hero's details, paging between heroes within
 * bounds, and the skill info shown while a skill is pressed. OpenGallery loads the scene and backs
 * out of any details view the gallery resumed, so each test starts from the list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class HeroesTests : GameTest
{
    static void OpenGallery()
    {
        LoadScene("Heroes");
        GameObject back = PlayerLoop.SceneObjects().FirstOrDefault(o => o.activeInHierarchy && o.name == "BtnBackToList");
        if (back != null) Tap(back); // the gallery resumed the last hero shown
    }

    /// <summary>
    /// Uses the base Find, which throws when no active object has the name.
    /// </summary>
    static string Text(string name) { return Find(name).GetComponent<Text>().text; }

    [Fact]
    public void GalleryShowsFiveGreyCardsLeftToRightAndACardOpensItsHero()
    {
        OpenGallery();
        HeroBigCard[] cards = Object.FindObjectsOfType<HeroBigCard>();
        Assert.Equal(5, cards.Length);
        var ids = SoltaRen.HeroInfoStore.instance.allHeroes.Select(h => "HeroCards/" + h.heroID).ToArray();
        // Cards sorted left to right must show the heroes in HeroInfoStore order.
        Assert.Equal(ids, cards.OrderBy(c => c.transform.position.x).Select(c => c.GetComponent<Image>().sprite.name).ToArray());
        Assert.All(cards, c => Assert.Equal("Materials/UIGray", c.GetComponent<Image>().material.name));

        // Tapping a card hides the list panel and fills in that hero's details.
        Tap(cards.First(c => c.heroIndex == 1).gameObject);
        Assert.False(Find("Canvas").transform.Find("PanelHeroList").gameObject.activeSelf);
        Assert.Equal("3600", Text("HP"));
        Tap(Find("BtnBackToList"));
    }

    [Fact]
    public void DetailsShowConfigStatsStepWithinBoundsAndShowSkillInfoWhilePressed()
    {
        OpenGallery();
        Tap(Object.FindObjectsOfType<HeroBigCard>().First(c => c.heroIndex == 3).gameObject);
        // CaoCao's config
        Assert.Equal(new[] { "3200", "10.0", "120", "3", "1", "320", "900", "7.0", "150", "110", "110" },
            new[] { "HP", "HPRecover", "AttackPower", "AttackRange", "AttackSpeed", "MoveSpeed", "MP", "MPRecover",
                "MagicPower", "MagicResistance", "Armor" }.Select(Text).ToArray());

        var skill = Find("Skill2").GetComponent<EventTrigger>();
        // Pressing shows the skill panel; releasing hides it again.
        skill.OnPointerDown(new PointerEventData(null));
        Assert.Equal("挟令", Text("SkillName"));
        Assert.Equal("CD:  14 秒", Text("SkillCD"));
        Assert.Equal("法术消耗:  120", Text("SkillCost"));
        skill.OnPointerUp(new PointerEventData(null));
        Assert.False(Find("PanelHeroDetails").GetComponent<PanelHeroDetails>().skillInfoPanel.gameObject.activeSelf);

        // Hero index 3 is the fourth of five cards, so one Next reaches the last hero and the Next
        // button disappears.
        Tap(Find("BtnNextHero"));
        Assert.Equal("3900", Text("HP"));
        Assert.False(GameObject.Find("BtnNextHero"));
        // Calling the handler directly at the last hero leaves the details unchanged.
        Find("PanelHeroDetails").GetComponent<PanelHeroDetails>().OnBtnNextHero();
        Assert.Equal("3900", Text("HP"));
        // Four Previous taps go from the last hero back to the first.
        for (int i = 0; i < 4; i++) Tap(Find("BtnPrevHero"));
        Assert.False(GameObject.Find("BtnPrevHero"));
        Assert.True(GameObject.Find("BtnNextHero"));

        Tap(Find("BtnBackToMenu"));
        PlayerLoop.RunFrame();
        // Reopens the gallery from the menu; it shows the first hero's details.
        GameStateCtrl.instance.ShowMyHeroes();
        PlayerLoop.RunFrame();
        PlayerLoop.RunFrame();
        Assert.Equal(Text("HP"), SoltaRen.HeroInfoStore.instance.allHeroes[0].properties.maxHP.ToString("F0"));
        Tap(Find("BtnBackToList"));
        Assert.True(Find("PanelHeroList"));
    }
}
