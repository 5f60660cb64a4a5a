// Stand-in for the Unity engine's audio (AudioClip, AudioSource, AudioListener): play state and settings only, no sound.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float m_Length;

		public AudioClip()
		{
		}

		// Not in Unity: a clip with a known length in seconds, for the resource loader.
		public AudioClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		// 0 when the length is not known (placeholder clip).
		public float length
		{
			get { return m_Length; }
		}

		public int frequency { get; private set; } = 44100;
		public int channels { get; private set; } = 1;

		public int samples
		{
			get { return (int)(m_Length * frequency); }
		}

		public bool isReadyToPlay
		{
			get { return true; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip(name, frequency > 0 ? (float)lengthSamples / frequency : 0f);
			clip.channels = channels;
			clip.frequency = frequency;
			return clip;
		}

		public bool LoadAudioData()
		{
			return true;
		}

		public bool UnloadAudioData()
		{
			return true;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private bool m_Playing;
		private bool m_Paused;
		private float m_StartTime;		// Time.time when time was last anchored
		private float m_BaseTime;		// the play position at that moment

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public bool bypassEffects { get; set; }

		// The time of the last one-shot: a one-shot counts as playing until its clip length passes.
		private float m_OneShotEnd = -1f;

		// True after Play until Stop, or until the clip's length has passed when the length is known and it does not loop.
		public bool isPlaying
		{
			get
			{
				if (m_Playing && !m_Paused)
				{
					if (loop || clip == null || clip.length <= 0f || RawTime() < clip.length)
					{
						return true;
					}
					m_Playing = false;
				}
				return m_OneShotEnd >= 0f && Time.time < m_OneShotEnd;
			}
		}

		public float time
		{
			get
			{
				float t = RawTime();
				if (clip != null && clip.length > 0f)
				{
					if (loop)
					{
						t %= clip.length;
					}
					else if (t > clip.length)
					{
						t = clip.length;
					}
				}
				return t;
			}
			set
			{
				m_BaseTime = value;
				m_StartTime = Time.time;
			}
		}

		public int timeSamples
		{
			get { return clip != null ? (int)(time * clip.frequency) : 0; }
			set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
		}

		private float RawTime()
		{
			if (!m_Playing || m_Paused)
			{
				return m_BaseTime;
			}
			return m_BaseTime + (Time.time - m_StartTime) * pitch;
		}

		public void Play()
		{
			m_Playing = true;
			m_Paused = false;
			m_BaseTime = 0f;
			m_StartTime = Time.time;
		}

		public void Play(ulong delay)
		{
			Play();
		}

		public void PlayDelayed(float delay)
		{
			Play();
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null && clip.length > 0f)
			{
				m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length);
			}
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_BaseTime = 0f;
			m_OneShotEnd = -1f;
		}

		public void Pause()
		{
			if (m_Playing && !m_Paused)
			{
				m_BaseTime = RawTime();
				m_Paused = true;
			}
		}

		public void UnPause()
		{
			if (m_Playing && m_Paused)
			{
				m_Paused = false;
				m_StartTime = Time.time;
			}
		}

		// As Unity: a source with playOnAwake and a clip starts playing when it wakes.
		private void Awake()
		{
			if (playOnAwake && clip != null)
			{
				Play();
			}
		}
	}

	public sealed class AudioListener : Behaviour
	{
		private static float s_Volume = 1f;

		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = value; }
		}

		public static bool pause { get; set; }
	}
}
