/*
 * Holds one fighter's portrait, name and HP/MP bars. Each setter skips any reference left
 * unassigned, and Init sets both bars to 1.0.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateBar : MonoBehaviour {

	public Image photo;
	public BSlider hpBar;
	public BSlider mpBar;
	public Text nameText;

	// ==================public methods===================
	internal void Init() {
		SetHP(1.0f);
		SetMP(1.0f);
	}

	internal void SetPhoto(Sprite photoSprite, string name) {
		if (photo) {
			photo.sprite = photoSprite;
		}

		if (nameText) {
			nameText.text = name;
		}
	}

	internal void SetHP(float progress) {
		if (hpBar) {
			hpBar.SetValue(progress);
		}
	}

	internal void SetMP(float progress) {
		if (mpBar) {
			mpBar.SetValue(progress);
		}
	}

}
