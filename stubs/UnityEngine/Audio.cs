// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener: play state and volume are kept, nothing is heard.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length;
		public int samples, channels = 2, frequency = 44100;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, panLevel = 1f, spread, minDistance = 1f, maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		public bool loop, mute, playOnAwake = true, ignoreListenerPause;
		public int priority = 128;
		bool playing, paused;
		float startedAt, pausedAt;

		float Elapsed => ((paused ? pausedAt : Time.time) - startedAt) * System.Math.Abs(pitch);
		// a clip that is not looped stops by itself once its length has passed
		public bool isPlaying => playing && !paused && (loop || (clip != null && Elapsed < clip.length));
		public float time
		{
			get { if (!playing || clip == null || clip.length <= 0) return 0f; float e = Elapsed; return loop ? e % clip.length : System.Math.Min(e, clip.length); }
			set { startedAt = (paused ? pausedAt : Time.time) - value / System.Math.Max(System.Math.Abs(pitch), 1e-6f); }
		}
		public void Play() { playing = true; paused = false; startedAt = Time.time; }
		/// <summary>
		/// The delay is ignored, so playback starts at once, where Unity first waits that many
		/// samples.
		/// </summary>
		public void Play(ulong delay) => Play();
		public void Stop() { playing = paused = false; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
		public void UnPause() { if (paused) { paused = false; startedAt += Time.time - pausedAt; } }
		/// <summary>
		/// These play nothing and change no state, where Unity plays the clip once alongside the
		/// source's own.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
