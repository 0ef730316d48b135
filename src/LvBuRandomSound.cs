/*
 * Plays the assigned clip at this object's position when PlayRandomSound runs, and skips it if no
 * clip is set.
 */
using UnityEngine;

public class LvBuRandomSound : MonoBehaviour
{
	public AudioClip sound;

	private void PlayRandomSound()
	{
		if(sound)
		{
			SoundPlayer.PlayClipAtPoint(sound, transform.position);
		}
	}
}
