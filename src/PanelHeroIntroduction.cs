/*
 * Fills a hero's name image and introduction text, grows the text's RectTransform to fit its
 * content, then resets the text's anchored y to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelHeroIntroduction : MonoBehaviour {

    public Image titleImage;
    public Text introductionText;

    public void SetHeroInfo(SoltaRen.HeroInfo info) {
        titleImage.sprite = SoltaRen.HeroResources.NameSprite(info.heroID);

        introductionText.text = info.introduction;

        Fancy.TextUtilities.AdjustTransformHeightToFitText(introductionText);

        RectTransform rt = introductionText.GetComponent<RectTransform>();
        if (rt) {
            Vector2 pos = rt.anchoredPosition;
            pos.y = 0;
            rt.anchoredPosition = pos;
        }
    }

}
