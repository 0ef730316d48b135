/*
 * Plays the fire particle system and its children when PlayFireExplo runs.
 */
using UnityEngine;

public class TouShiChe : MonoBehaviour
{
	public ParticleSystem fire;

	private void PlayFireExplo()
	{
		fire.Play(true);
	}
}
