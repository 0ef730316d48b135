/*
 * Plays a sound effect once at a world position: a temporary object with an AudioSource,
 * destroyed when the clip has played.
 */
using UnityEngine;

public class SoundPlayer {

	public static void PlayClipAtPoint (AudioClip clip, Vector3 position) {
		GameObject go = new GameObject ("One shot audio");
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource> ();
		source.clip = clip;
		source.Play ();
		Object.Destroy (go, clip.length);
	}
}
