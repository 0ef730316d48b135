/*
 * Plays a 3-2-1 countdown followed by a fight banner with a flash, then raises
 * EventFinishCountDown. Start hides every element and the panel itself, so StartCountingDown must
 * be called while the panel is active. Each number is shown for one second. The banner stays up
 * for 0.6 s of flash-in plus 0.4 s of fade-out, for about 4 s in total before the event fires.
 */
using UnityEngine;

public class StartPanel : MonoBehaviour {

	public delegate void FinishDelegate();
	/// <summary>
	/// Subscribers are cleared in OnDestroy, so a destroyed panel holds no references to listeners.
	/// </summary>
	public event FinishDelegate EventFinishCountDown;

	/// <summary>
	/// The length of each number's zoom and fade-in, and of the flash's fade-out.
	/// </summary>
	const float kCountDownAnimationTime = 0.4f;

	[SerializeField]
	RectTransform countDown3RTrans;
	[SerializeField]
	RectTransform countDown2RTrans;
	[SerializeField]
	RectTransform countDown1RTrans;
	[SerializeField]
	RectTransform countDownFightRTrans;
	[SerializeField]
	RectTransform flashRTrans;

	void Start() {
		countDown3RTrans.gameObject.SetActive(false);
		countDown2RTrans.gameObject.SetActive(false);
		countDown1RTrans.gameObject.SetActive(false);
		countDownFightRTrans.gameObject.SetActive(false);
		flashRTrans.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	void OnDestroy() {
		EventFinishCountDown = null;
	}

	public void StartCountingDown() {
		StartCoroutine(CountDown());
	}

	System.Collections.IEnumerator CountDown() {
		// The same local variable is reused for each stage, and each element is hidden again after
		// its one-second wait.
		RectTransform rTrans = countDown3RTrans;
		ShowCountDownAnimated(rTrans);
		yield return new WaitForSeconds(1.0f);
		rTrans.gameObject.SetActive(false);

		rTrans = countDown2RTrans;
		ShowCountDownAnimated(rTrans);
		yield return new WaitForSeconds(1.0f);
		rTrans.gameObject.SetActive(false);

		rTrans = countDown1RTrans;
		ShowCountDownAnimated(rTrans);
		yield return new WaitForSeconds(1.0f);
		rTrans.gameObject.SetActive(false);

		rTrans = countDownFightRTrans;
		ShowCountDownAnimated(rTrans);

		// The flash is reset to small and transparent before FlashIn, so it always grows from the
		// same starting state.
		InitFlash();
		FlashIn();
		yield return new WaitForSeconds(0.6f);
		FlashOut();

		// Waits until the flash fade-out has finished before hiding the banner and notifying
		// listeners.
		yield return new WaitForSeconds(kCountDownAnimationTime);
		rTrans.gameObject.SetActive(false);

		// With no subscriber, the countdown simply ends without notifying anyone.
		if (EventFinishCountDown != null) {
			EventFinishCountDown();
		}
	}

	void ShowCountDownAnimated(RectTransform rTrans) {
		rTrans.gameObject.SetActive(true);

		// Each element is first set to 8x scale and zero alpha, then tweened to normal scale and
		// full alpha over 0.4 s.
		float initScale = 8.0f;
		BTween.Scale(rTrans, new Vector3(initScale, initScale, initScale));
		BTween.Scale(rTrans, Vector3.one, kCountDownAnimationTime, BTween.EaseType.ExpoEaseOut);

		BTween.Alpha(rTrans, 0.0f);
		BTween.Alpha(rTrans, 1.0f, kCountDownAnimationTime, BTween.EaseType.ExpoEaseOut);
	}

	void InitFlash() {
		flashRTrans.gameObject.SetActive(true);

		float initScale = 0.7f;
		BTween.Scale(flashRTrans, new Vector3(initScale, initScale, initScale));
		BTween.Alpha(flashRTrans, 0.0f);
	}

	void FlashIn() {
		BTween.Alpha(flashRTrans, 1.0f, 0.3f, BTween.EaseType.ExpoEaseOut);

		float maxScale = 1.5f;
		// The flash fades in over 0.3 s while growing from 0.7x to 1.5x over 0.6 s.
		BTween.Scale(flashRTrans, new Vector3(maxScale, maxScale, maxScale), 0.6f, BTween.EaseType.BackEaseOut);
	}

	void FlashOut() {
		BTween.Alpha(flashRTrans, 0.0f, kCountDownAnimationTime, BTween.EaseType.ExpoEaseIn);
	}

}
