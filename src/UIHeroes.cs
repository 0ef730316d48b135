/*
 * Switches between the hero list, one hero's detail panel and an introduction overlay. It exposes
 * itself through a static instance that is set in Start and cleared on destroy. On start the
 * detail panel is shown directly when it reports a hero to resume; otherwise the list is shown,
 * and the introduction always starts hidden.
 */
using UnityEngine;

public class UIHeroes : MonoBehaviour
{

    public static UIHeroes instance;
    public GameObject listPanel;
    public PanelHeroDetails detailPanel;
    public GameObject introductionPanel;

    // Use this for initialization
    void Start()
    {
        instance = this;
        if (detailPanel.ShouldResumeShowingHero())
        {
            listPanel.SetActive(false);
            detailPanel.gameObject.SetActive(true);
            detailPanel.ResumeShowingHero();
        }
        else
        {
            listPanel.SetActive(true);
            detailPanel.gameObject.SetActive(false);
        }
        
        introductionPanel.SetActive(false);
    }

    void OnDestroy()
    {
        // Clearing the static reference keeps other code from reaching this panel after it is
        // destroyed.
        instance = null;
    }

    public void OnBtnBackToMainMenu()
    {
        GameStateCtrl.instance.ShowMainMenu();
    }

    public void OnBtnBackToHeroList()
    {
        detailPanel.ClearHero();
        detailPanel.gameObject.SetActive(false);
        listPanel.SetActive(true);
    }

    public void OnBtnOpenIntroduction()
    {
        introductionPanel.SetActive(true);
        PanelHeroIntroduction panelIntroduction=introductionPanel.GetComponent<PanelHeroIntroduction>();
        if (panelIntroduction)
        {
            // Copies the hero currently shown in the detail panel into the introduction, logging
            // an error if either component is missing.
            PanelHeroDetails heroDetails = detailPanel.GetComponent<PanelHeroDetails>();
            if (heroDetails)
            {
                panelIntroduction.SetHeroInfo(heroDetails.GetCurrentHeroInfo());
            }
            else { Debug.LogError("Failed to find PanelHeroDetails!"); }
        }
        else { Debug.LogError("Failed to find PanelHeroIntroduction!"); }
    }

    public void OnBtnCloseIntroduction()
    {
        introductionPanel.SetActive(false);
    }

    public void ShowHeroDetails(int cardIndex)
    {
        // The list is hidden and the detail panel shown before the chosen card index is passed
        // straight through to it.
        listPanel.SetActive(false);
        detailPanel.gameObject.SetActive(true);
        if (detailPanel) { detailPanel.Reset(); detailPanel.SetHeroIndex(cardIndex); }
        else { Debug.LogError("Failed to find PanelHeroDetails!"); }
    }
}
