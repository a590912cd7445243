// Stands in for Unity's audio: AudioSource, AudioClip and AudioListener (no sound; playing lasts the clip's length).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		float playingUntil;

		public bool isPlaying => Time.unscaledTime < playingUntil;

		public void Play()
		{
			if (clip == null) return;
			playingUntil = Math.Max(playingUntil, Time.unscaledTime + clip.length);
		}

		public void Stop() { playingUntil = 0; }

		public void PlayOneShot(AudioClip clip, float volumeScale = 1)
		{
			if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
			playingUntil = Math.Max(playingUntil, Time.unscaledTime + clip.length);
		}
	}
}
