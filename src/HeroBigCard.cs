/*
 * Forwards a press on a hero card to the heroes UI, which opens details for the card's stored
 * index.
 */
using UnityEngine;

public class HeroBigCard : MonoBehaviour {

	public int heroIndex;

	// ==================Gesture Listeners===================
	public void OnCardPressed() {
		if (UIHeroes.instance != null) {
			UIHeroes.instance.ShowHeroDetails(heroIndex);
		}
	}

}
