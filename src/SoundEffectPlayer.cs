using UnityEngine;

public class SoundEffectPlayer {

	static AudioSource fxPlayer = null;

	internal static void PlaySoundEffect (AudioClip clip) {
		if (fxPlayer == null) {
			GameObject soundEffectPlayer = new GameObject ("SoundEffectPlayer");
			MonoBehaviour.DontDestroyOnLoad (soundEffectPlayer);
			fxPlayer = soundEffectPlayer.AddComponent<AudioSource> ();
			fxPlayer.playOnAwake = false;
		}

		fxPlayer.PlayOneShot (clip);
	}

	internal static void SetVolume(float vol) {
		if (fxPlayer != null) {
			fxPlayer.volume = vol;
		}
	}

	internal static float GetVolume() {
		if (fxPlayer != null) {
			return fxPlayer.volume;
		}
		return 0f;
	}
}
