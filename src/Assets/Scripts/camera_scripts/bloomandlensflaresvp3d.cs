/*
 * Pairs an audio clip with a playback volume that defaults to full (1).
 */
using UnityEngine;

[System.Serializable]
public class SoundFile
{
	public AudioClip CLIP;

	public float Volume = 1f;
}
