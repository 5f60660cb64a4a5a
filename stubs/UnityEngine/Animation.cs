// Stand-in for the Unity engine's legacy animation (Motion, AnimationClip, AnimationState, Animation): clips are reported as played for their length, no posing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each added clip gets an AnimationState whose time runs from Time.time at its speed, and
	/// isPlaying and IsPlaying switch off a state that does not loop once its length has passed.
	/// </summary>
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public class Motion : Object
	{
	}

	// A call the Animator sends (SendMessage) to its GameObject when the playing clip passes time (seconds).
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
	}

	public sealed class AnimationClip : Motion
	{
		private float m_Length;
		private AnimationEvent[] m_Events = new AnimationEvent[0];

		public AnimationClip()
		{
		}

		// Not in Unity: a clip with a known length in seconds, for the resource loader. Placeholders have length 0.
		public AnimationClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		public float length
		{
			get { return m_Length; }
		}

		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])m_Events.Clone(); }
			set { m_Events = value != null ? (AnimationEvent[])value.Clone() : new AnimationEvent[0]; }
		}

		internal AnimationEvent[] EventList
		{
			get { return m_Events ?? new AnimationEvent[0]; }
		}

		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }

		public Bounds localBounds { get; set; }

		/// <summary>
		/// Nothing is posed here, unlike Unity, which samples the clip onto the object at that
		/// time.
		/// </summary>
		public void SampleAnimation(GameObject go, float time)
		{
		}
	}

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference exists)
		{
			return (object)exists != null;
		}
	}

	// One clip's play state inside an Animation. Time runs on from Time.time while the state is enabled.
	public sealed class AnimationState : TrackedReference
	{
		private float m_BaseTime;
		private float m_AnchorTime;
		private bool m_Enabled;
		private float m_Speed = 1f;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_BaseTime = time;
				m_AnchorTime = Time.time;
				m_Enabled = value;
			}
		}

		public float speed
		{
			get { return m_Speed; }
			set
			{
				m_BaseTime = time;
				m_AnchorTime = Time.time;
				m_Speed = value;
			}
		}

		public float time
		{
			get { return m_Enabled ? m_BaseTime + (Time.time - m_AnchorTime) * m_Speed : m_BaseTime; }
			set
			{
				m_BaseTime = value;
				m_AnchorTime = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : (time > 0f ? 1f : 0f); }
			set { time = value * length; }
		}

		internal bool Loops
		{
			get
			{
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : (clip != null ? clip.wrapMode : WrapMode.Default);
				return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever;
			}
		}

		// A state that does not loop ends once its length has passed; a 0-length placeholder ends on the next frame.
		internal bool IsRunning
		{
			get
			{
				if (!m_Enabled)
				{
					return false;
				}
				if (Loops)
				{
					return true;
				}
				float t = time;
				bool running = m_Speed >= 0f ? (length > 0f ? t < length : t <= 0f) : t > 0f;
				if (!running)
				{
					m_BaseTime = t;
					m_Enabled = false;
				}
				return running;
			}
		}

		internal void Start()
		{
			m_Enabled = true;
			m_AnchorTime = Time.time;
		}
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private readonly List<AnimationState> m_States = new List<AnimationState>();
		private AnimationClip m_Clip;
		private bool m_PlayCalled;

		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && GetState(value.name) == null)
				{
					AddClip(value, value.name);
				}
			}
		}

		public bool isPlaying
		{
			get
			{
				for (int i = 0; i < m_States.Count; i++)
				{
					if (m_States[i].IsRunning)
					{
						return true;
					}
				}
				return false;
			}
		}

		public AnimationState this[string name]
		{
			get { return GetState(name); }
		}

		private AnimationState GetState(string name)
		{
			for (int i = 0; i < m_States.Count; i++)
			{
				if (m_States[i].name == name)
				{
					return m_States[i];
				}
			}
			return null;
		}

		public int GetClipCount()
		{
			return m_States.Count;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = GetState(name);
			return s != null ? s.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				return;
			}
			AnimationState old = GetState(newName);
			if (old != null)
			{
				m_States.Remove(old);
			}
			AnimationState s = new AnimationState(clip, newName);
			s.wrapMode = wrapMode;
			m_States.Add(s);
		}

		/// <summary>
		/// firstFrame and lastFrame are ignored, so the whole clip is added; Unity adds only that
		/// frame range.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
		{
			AddClip(clip, newName);
		}

		public void RemoveClip(string clipName)
		{
			AnimationState s = GetState(clipName);
			if (s != null)
			{
				m_States.Remove(s);
			}
		}

		public void RemoveClip(AnimationClip clip)
		{
			m_States.RemoveAll(s => s.clip == clip);
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		public bool Play(PlayMode mode)
		{
			return Play();
		}

		/// <summary>
		/// Every other state is stopped and rewound whatever its layer; Unity's default mode stops
		/// only the same layer.
		/// </summary>
		public bool Play(string animation)
		{
			AnimationState s = GetState(animation);
			if (s == null)
			{
				return false;
			}
			m_PlayCalled = true;
			for (int i = 0; i < m_States.Count; i++)
			{
				if (m_States[i] != s)
				{
					m_States[i].enabled = false;
					m_States[i].time = 0f;
				}
			}
			if (!s.IsRunning)
			{
				s.time = 0f;
			}
			s.Start();
			return true;
		}

		public bool Play(string animation, PlayMode mode)
		{
			return Play(animation);
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		/// <summary>
		/// There is no fade here: the state starts at once, unlike Unity, which fades it in over
		/// fadeLength.
		/// </summary>
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation);
		}

		/// <summary>
		/// The clip plays at once, unlike Unity, which waits until the running clips end.
		/// </summary>
		public AnimationState PlayQueued(string animation)
		{
			Play(animation);
			return GetState(animation);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			return PlayQueued(animation);
		}

		/// <summary>
		/// Blend does nothing here; in Unity it fades the state's weight toward targetWeight.
		/// </summary>
		public void Blend(string animation)
		{
		}

		public void Blend(string animation, float targetWeight)
		{
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
		}

		public void Stop()
		{
			for (int i = 0; i < m_States.Count; i++)
			{
				m_States[i].enabled = false;
				m_States[i].time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = GetState(name);
			if (s != null)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = GetState(name);
			return s != null && s.IsRunning;
		}

		public void Rewind()
		{
			for (int i = 0; i < m_States.Count; i++)
			{
				m_States[i].time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState s = GetState(name);
			if (s != null)
			{
				s.time = 0f;
			}
		}

		public void Sample()
		{
		}

		public void SyncLayer(int layer)
		{
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_States).GetEnumerator();
		}

		// As Unity: the default clip starts by itself if playAutomatically is set (unless a script played something first).
		private void Start()
		{
			if (playAutomatically && m_Clip != null && !m_PlayCalled)
			{
				Play();
			}
		}
	}
}
