/*
 * Builds a horizontal row of hero cards, one per hero in the store. It first sizes the content
 * view for the card count, then instantiates each card, sets its width, height and x position,
 * picks its sprite, grays it out if the account has not activated that hero, and stores the hero's
 * index on its HeroBigCard. Cards are laid out left to right from a start x chosen so the row is
 * symmetric about x = 0.
 */
using UnityEngine;
using UnityEngine.UI;

using SoltaRen;

public class PanelHeroList : MonoBehaviour {

    public GameObject cardPrefab;

    public Transform contentView;

    /// <summary>
    /// Applied only to cards of heroes the account has not activated.
    /// </summary>
    public Material grayCardMaterial;

    /// <summary>
    /// One card plus its padding is 448 units, the step between neighbouring card positions.
    /// </summary>
    private const float kCardPadding = 20.0f;
    private const float kCardWidth = 428.0f;
    private const float kCardHeight = 732.0f;

    // Use this for initialization
    void Start () {
        HeroInfo[] infos = HeroInfoStore.instance.allHeroes;
        int count = infos.Length;
        // The content view is sized before any card is added, so the row's total width is fixed by
        // the count alone.
        ConfigContentViewForCardCount(count);
        float positionX = CalculateLeftMostPosXForCardCount(count);
        for (int i = 0; i < count; i++) {
            GameObject card = Instantiate(cardPrefab) as GameObject;
            if (card != null) {
                card.transform.SetParent(contentView, false);
                RectTransform rt = card.GetComponent<RectTransform>();
                if (rt) {
                    rt.sizeDelta = new Vector2(kCardWidth, kCardHeight);
                    Vector2 pos = rt.anchoredPosition;
                    pos.x = positionX;
                    rt.anchoredPosition = pos;
                    // The x position advances only when a RectTransform exists, so a card without
                    // one does not shift the cards after it.
                    positionX += kCardWidth + kCardPadding;
                } else {
                    Debug.LogError("Failed to get the component RectTransform!");
                }

                Image image = card.GetComponent<Image>();
                if (image) {
                    image.sprite = HeroResources.CardSprite(infos[i].heroID);
                    if (!Account.instance.IsHeroActivated(infos[i])) {
                        image.material = grayCardMaterial;
                    }
                } else {
                    Debug.LogError("Failed to get the component RectTransform!");
                }

                HeroBigCard heroBigCard = card.GetComponent<HeroBigCard>();
                if (heroBigCard) {
                    // Stores the array index so a press on the card can open that hero's details.
                    heroBigCard.heroIndex = i;
                } else {
                    Debug.LogError("Failed to get the component HeroBigCard!");
                }
            } else {
                Debug.LogError("Failed to create a card with the card prefab!");
            }
        }
    }

    private void ConfigContentViewForCardCount(int count) {
        RectTransform rt = contentView.GetComponent<RectTransform>();
        Vector2 sizeDelta = rt.sizeDelta;
        // Width is one step per card plus one extra padding. For example, 3 cards give 448 × 3 +
        // 20 = 1364.
        sizeDelta.x = (kCardWidth + kCardPadding) * count + kCardPadding;
        rt.sizeDelta = sizeDelta;
        Vector2 pos = rt.anchoredPosition;
        // The anchored x is set equal to the new width.
        pos.x = sizeDelta.x;
        rt.anchoredPosition = pos;
    }

    private float CalculateLeftMostPosXForCardCount(int count) {
        // Returns the x of the first card so that the cards sit symmetric about 0. With 4 cards,
        // 448 × 1 + 224 = 672, giving -672, -224, 224 and 672. With 3 cards, half is 1, giving
        // -448, 0 and 448.
        if (count % 2 == 0) {
            int half = count / 2;
            float length = (kCardWidth + kCardPadding) * (half - 1) + (kCardWidth + kCardPadding) / 2.0f;
            return  -length;
        } else {
            int half = (count - 1) / 2;
            float length = (kCardWidth + kCardPadding) * half;
            return  -length;
        }
    }

}
