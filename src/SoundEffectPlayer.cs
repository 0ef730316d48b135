/*
 * Plays one-shot clips through a single AudioSource that is created on first use and kept across
 * scenes. A volume set before that source exists is remembered and applied when the source is
 * made.
 */
using UnityEngine;

public class SoundEffectPlayer {

	static AudioSource fxPlayer = null;
	static float volume = 1f;

	internal static void PlaySoundEffect (AudioClip clip) {
		if (fxPlayer == null) {
			GameObject soundEffectPlayer = new GameObject ("SoundEffectPlayer");
			MonoBehaviour.DontDestroyOnLoad (soundEffectPlayer);
			fxPlayer = soundEffectPlayer.AddComponent<AudioSource> ();
			fxPlayer.playOnAwake = false;
			fxPlayer.volume = volume;
		}

		fxPlayer.PlayOneShot (clip);
	}

	internal static void SetVolume(float vol) {
		volume = vol;
		if (fxPlayer != null) {
			fxPlayer.volume = vol;
		}
	}

	internal static float GetVolume() {
		if (fxPlayer != null) {
			return fxPlayer.volume;
		}
		return volume;
	}
}
