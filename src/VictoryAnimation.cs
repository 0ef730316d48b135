/*
 * Plays the victory screen. The background grows from zero and the text fades in at 1.8x over 1.5
 * s. Then the text shrinks back to normal while a light fades in over 1 s and starts spinning.
 * After that, the tips are shown and any primary mouse press or tap exits the game through
 * UIBattle. Start also stops the music, plays the victory sound and removes the battle tips panel.
 * UIBattle checks whether this component exists before showing its disconnect alert.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VictoryAnimation : MonoBehaviour {

	internal const float kAnimationBgTime = 1.5f;
	internal const float kAnimationTextMaxScale = 1.8f;
	internal const float kAnimationTextEnlargeTime = 1.0f;
	internal const float kAnimationTextBackTime = 1.0f;
	internal const float kAnimationLightTime = 1.0f;
	/// <summary>
	/// Degrees per second about z, so one full turn takes 18 s.
	/// </summary>
	internal const float kAnimationRotateSpeed = 20.0f;


	/// <summary>
	/// Both flags are set only by the coroutine; Update reads them every frame.
	/// </summary>
	bool rotatingLight;
	bool readyToContinue;

	[SerializeField]
	RectTransform lightImage;
	[SerializeField]
	Transform backgroundImage;
	[SerializeField]
	Transform textImage;
	[SerializeField]
	GameObject tips;

	[SerializeField]
	AudioClip sound;


	// ==================view life cycle===================
	void Start() {

        // Setup up images
        if (lightImage) {
			// The light is optional and is checked before every use; the tips object must be
			// assigned.
			lightImage.gameObject.SetActive(false);
		}
		tips.SetActive(false);
		StartCoroutine(ScheduleAnimation());  // use coroutines so WaitForSeconds will not pause the game

		if (sound) {
			MusicPlayer.Stop();
			SoundPlayer.PlayClipAtPoint(sound, transform.position);
		}

		// 隐藏tips
		if (UIBattle.instance && UIBattle.instance.tipsPanel) {
			// The tips panel is removed and the reference is nulled, so
			// UIBattle.IsTipsPanelVisible reports false afterwards.
			Destroy(UIBattle.instance.tipsPanel.gameObject);
			UIBattle.instance.tipsPanel = null;
		}
	}

	IEnumerator ScheduleAnimation() {
		BTween.Scale(backgroundImage, Vector3.zero);
		BTween.Scale(backgroundImage, Vector3.one, kAnimationBgTime, BTween.EaseType.ExpoEaseOut);

		// 爆炸动画
		BTween.Scale(textImage, new Vector3(kAnimationTextMaxScale, kAnimationTextMaxScale, kAnimationTextMaxScale));
		BTween.Alpha(textImage, 0.0f);
		BTween.Alpha(textImage, 1.0f, kAnimationBgTime, BTween.EaseType.ExpoEaseInOut);

		yield return new WaitForSeconds(kAnimationBgTime);

		// 恢复原始大小
		BTween.Scale(textImage, Vector3.one, kAnimationTextBackTime, BTween.EaseType.ExpoEaseInOut);

		// Without a light image, the rotation is never enabled.
		if (lightImage) {
			lightImage.gameObject.SetActive(true);
			BTween.Alpha(lightImage, 0.0f);
			BTween.Alpha(lightImage, 1.0f, kAnimationLightTime);

			rotatingLight = true;
		}

		// Input is accepted only about 2.5 s after the animation starts, once the light has faded
		// in.
		yield return new WaitForSeconds(kAnimationLightTime);

		tips.SetActive(true);
		readyToContinue = true;
	}

	void Update() {

		if (rotatingLight) {
			Vector3 eularAngles = lightImage.eulerAngles;
			// Time.deltaTime keeps the spin speed independent of the frame rate.
			eularAngles.z += kAnimationRotateSpeed * Time.deltaTime;
			lightImage.eulerAngles = eularAngles;
		}

		if (readyToContinue) {
			// Every press after that point calls ExitGame again while this object exists.
			if (Input.GetMouseButtonDown(0)) {
				UIBattle.instance.ExitGame();
			}
		}
	}

}
