// Stands in for the engine's sound: AudioSource, AudioListener and AudioClip. Nothing is heard; what is playing is kept.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float m_Length = 0f;

		public float length { get { return m_Length; } }
		public int samples { get { return (int)(m_Length * frequency); } }
		public int frequency { get { return 44100; } }
		public int channels { get { return 2; } }
		public bool isReadyToPlay { get { return true; } }
	}

	public sealed class AudioSource : Behaviour
	{
		float m_Remaining;
		bool m_Playing;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public bool bypassEffects;
		public int priority = 128;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float panLevel = 1f;
		public float dopplerLevel = 1f;
		public float spread;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float time;

		public bool isPlaying { get { return m_Playing; } }

		// Playing lasts the clip's length (a placeholder has none, so it ends at the next frame).
		public void Play()
		{
			if (clip == null) return;
			m_Playing = true;
			m_Remaining = clip.length;
			time = 0f;
		}
		/// <summary>
		/// The delay is ignored and playback starts at once; Unity waits that many samples first.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			if (!m_Playing || m_Remaining < clip.length) m_Remaining = clip.length;
			m_Playing = true;
		}
		public void Stop() { m_Playing = false; m_Remaining = 0f; time = 0f; }
		public void Pause() { m_Playing = false; }

		/// <summary>
		/// Both overloads do nothing; Unity makes a temporary sound object at the position that
		/// plays the clip once.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

		internal override void Tick(float deltaTime)
		{
			if (!m_Playing) return;
			float step = Time.s_FrameStep;
			time += step;
			if (loop && clip != null && clip.length > 0f) { time %= clip.length; return; }
			m_Remaining -= step;
			if (m_Remaining <= 0f) { m_Playing = false; time = 0f; }
		}
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_Volume = 1f;
		static bool s_Pause;

		public static float volume { get { return s_Volume; } set { s_Volume = value; } }
		public static bool pause { get { return s_Pause; } set { s_Pause = value; } }
	}
}
