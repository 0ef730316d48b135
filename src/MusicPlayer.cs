/*
 * The one background-music source of the game: a DontDestroyOnLoad object with an AudioSource,
 * made on first use, so music goes on across scene loads.
 */
using UnityEngine;

public class MusicPlayer {

	static AudioSource musicPlayer = null;

	static AudioSource Source {
		get {
			if (musicPlayer == null) {
				GameObject go = new GameObject ("MusicPlayer");
				Object.DontDestroyOnLoad (go);
				musicPlayer = go.AddComponent<AudioSource> ();
				musicPlayer.playOnAwake = false;
			}
			return musicPlayer;
		}
	}

	// 同一首曲子正在播放时不重新开始
	public static void Play (AudioClip clip, bool loop) {
		AudioSource source = Source;
		source.loop = loop;
		if (source.clip == clip && source.isPlaying) {
			return;
		}
		source.clip = clip;
		source.Play ();
	}

	public static void Stop () {
		Source.Stop ();
	}

	public static void Pause () {
		Source.Pause ();
	}

	public static void Resume () {
		Source.UnPause ();
	}

	public static void SetVolume (float volume) {
		Source.volume = volume;
	}

	public static float GetVolume () {
		return Source.volume;
	}
}
