/*
 * On Start, hooks the sibling Button's click to play the assigned clip; nothing is hooked when the
 * Button or the clip is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour {

	[SerializeField]
	private AudioClip sound;

	Button button;

	void Start () {
		button = GetComponent<Button> ();
		if (button && sound) {
			button.onClick.AddListener (ButtonPressed);
		}
	}

	public void ButtonPressed() {
		SoundEffectPlayer.PlaySoundEffect (sound);
	}
}
