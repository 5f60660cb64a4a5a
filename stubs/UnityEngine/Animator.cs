// Stand-in for the Unity engine's Animator, AnimatorStateInfo and animator controllers: parameters and the last played state are kept, the controller's transitions follow the parameters, time runs on and the state's clip events are sent, no posing.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;
		internal float m_Length;
		internal float m_Speed;
		internal bool m_Loop;

		public bool IsName(string name)
		{
			if (m_Name == null || name == null)
			{
				return false;
			}
			if (m_Name == name)
			{
				return true;
			}
			// A full path ("Base Layer.Run") matches the short name and the other way round.
			int dot = name.LastIndexOf('.');
			if (dot >= 0 && name.Substring(dot + 1) == m_Name)
			{
				return true;
			}
			dot = m_Name.LastIndexOf('.');
			return dot >= 0 && m_Name.Substring(dot + 1) == name;
		}

		public bool IsTag(string tag)
		{
			return false;
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public float length
		{
			get { return m_Length; }
		}

		public float speed
		{
			get { return m_Speed; }
		}

		public float speedMultiplier
		{
			get { return 1f; }
		}

		public bool loop
		{
			get { return m_Loop; }
		}

		public int nameHash
		{
			get { return Animator.StringToHash(m_Name ?? string.Empty); }
		}

		public int shortNameHash
		{
			get { return nameHash; }
		}

		public int fullPathHash
		{
			get { return nameHash; }
		}

		public int tagHash
		{
			get { return 0; }
		}
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
		CullCompletely = 2
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	public class RuntimeAnimatorController : Object
	{
		private AnimationClip[] m_Clips = new AnimationClip[0];
		// Not in Unity: the state that plays each clip of m_Clips (same order); a clip with no entry plays in the state of its own name.
		private string[] m_States = new string[0];
		// Not in Unity: the controller's transitions from any state that the code leaves to it, each taken when its bool
		// parameter turns true while its int parameter (if named) has the value.
		private AnyStateTransition[] m_AnyStateTransitions = new AnyStateTransition[0];

		// Not in Unity: the controller's transitions that follow its parameters, taken after Update.
		private StateTransition[] m_Transitions = new StateTransition[0];

		// The state the transitions from the given state lead to with the animator's parameters as they are, or null;
		// a layer that played no state yet is in the controller's first state (its default state).
		internal virtual string TransitionOnParameters(string state, Animator animator)
		{
			if (state == null && m_Clips.Length > 0 && m_Clips[0] != null)
			{
				state = m_States != null && m_States.Length > 0 ? m_States[0] : m_Clips[0].name;
			}
			foreach (StateTransition tr in m_Transitions)
			{
				if (tr != null && tr.From == state && (animator.ParameterValue(tr.Param) > tr.Greater || animator.ParameterValue(tr.Param) < tr.Less))
				{
					return tr.State;
				}
			}
			return null;
		}

		// The state a bool parameter turning true leads to, or null.
		internal virtual string TransitionOnBool(string name, Animator animator)
		{
			foreach (AnyStateTransition tr in m_AnyStateTransitions)
			{
				if (tr != null && tr.Bool == name && (string.IsNullOrEmpty(tr.Int) || animator.GetInteger(tr.Int) == tr.Value))
				{
					return tr.State;
				}
			}
			return null;
		}

		public RuntimeAnimatorController()
		{
		}

		// The original clip the named state plays, or null.
		internal virtual AnimationClip ClipOfState(string state)
		{
			for (int i = 0; i < m_Clips.Length; i++)
			{
				string s = m_States != null && i < m_States.Length ? m_States[i] : null;
				if (m_Clips[i] != null && (s ?? m_Clips[i].name) == state)
				{
					return m_Clips[i];
				}
			}
			return null;
		}

		// Not in Unity: a controller holding the given clips (its states are named after them), for the resource loader.
		public RuntimeAnimatorController(string name, AnimationClip[] clips)
		{
			this.name = name;
			m_Clips = clips ?? new AnimationClip[0];
		}

		public virtual AnimationClip[] animationClips
		{
			get { return (AnimationClip[])m_Clips.Clone(); }
		}
	}

	// Not in Unity: a transition from any state (RuntimeAnimatorController.m_AnyStateTransitions).
	[System.Serializable]
	public sealed class AnyStateTransition
	{
		public string Bool;
		public string Int;
		public int Value;
		public string State;
	}

	// Not in Unity: a transition of RuntimeAnimatorController.m_Transitions, from the state From to the state State,
	// taken when the parameter Param (a float, an int, or a bool as 1 or 0) is above Greater or below Less.
	[System.Serializable]
	public sealed class StateTransition
	{
		public string From;
		public string State;
		public string Param;
		public float Greater = float.PositiveInfinity;
		public float Less = float.NegativeInfinity;
	}

	public sealed class AnimationClipPair
	{
		public AnimationClip originalClip;
		public AnimationClip overrideClip;
	}

	public sealed class AnimatorOverrideController : RuntimeAnimatorController
	{
		private RuntimeAnimatorController m_Controller;
		private Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
		private object m_Owner;

		public AnimatorOverrideController()
		{
			m_Owner = this;
		}

		// A copy made by Instantiate (a field-by-field clone) must not share the overrides with its original.
		private Dictionary<string, AnimationClip> Overrides
		{
			get
			{
				if (!ReferenceEquals(m_Owner, this))
				{
					m_Overrides = new Dictionary<string, AnimationClip>(m_Overrides);
					m_Owner = this;
				}
				return m_Overrides;
			}
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; }
		}

		// Indexed by the name of an original clip of the wrapped controller.
		public AnimationClip this[string name]
		{
			get
			{
				AnimationClip c;
				if (Overrides.TryGetValue(name, out c))
				{
					return c;
				}
				return FindOriginal(name);
			}
			set { Overrides[name] = value; }
		}

		public AnimationClip this[AnimationClip clip]
		{
			get { return clip != null ? this[clip.name] : null; }
			set
			{
				if (clip != null)
				{
					this[clip.name] = value;
				}
			}
		}

		private AnimationClip FindOriginal(string name)
		{
			AnimationClip[] originals = m_Controller != null ? m_Controller.animationClips : new AnimationClip[0];
			for (int i = 0; i < originals.Length; i++)
			{
				if (originals[i] != null && originals[i].name == name)
				{
					return originals[i];
				}
			}
			return null;
		}

		public AnimationClipPair[] clips
		{
			get
			{
				List<AnimationClipPair> pairs = new List<AnimationClipPair>();
				List<string> seen = new List<string>();
				AnimationClip[] originals = m_Controller != null ? m_Controller.animationClips : new AnimationClip[0];
				for (int i = 0; i < originals.Length; i++)
				{
					if (originals[i] == null || seen.Contains(originals[i].name))
					{
						continue;
					}
					seen.Add(originals[i].name);
					AnimationClipPair p = new AnimationClipPair();
					p.originalClip = originals[i];
					AnimationClip o;
					p.overrideClip = Overrides.TryGetValue(originals[i].name, out o) ? o : originals[i];
					pairs.Add(p);
				}
				foreach (KeyValuePair<string, AnimationClip> kv in Overrides)
				{
					if (seen.Contains(kv.Key))
					{
						continue;
					}
					AnimationClipPair p = new AnimationClipPair();
					p.originalClip = new AnimationClip(kv.Key, 0f);
					p.overrideClip = kv.Value;
					pairs.Add(p);
				}
				return pairs.ToArray();
			}
			set
			{
				Overrides.Clear();
				if (value == null)
				{
					return;
				}
				for (int i = 0; i < value.Length; i++)
				{
					if (value[i] != null && value[i].originalClip != null)
					{
						Overrides[value[i].originalClip.name] = value[i].overrideClip;
					}
				}
			}
		}

		// The clips the states play: the originals with the overrides put in.
		public override AnimationClip[] animationClips
		{
			get
			{
				AnimationClipPair[] pairs = clips;
				AnimationClip[] result = new AnimationClip[pairs.Length];
				for (int i = 0; i < pairs.Length; i++)
				{
					result[i] = pairs[i].overrideClip ?? pairs[i].originalClip;
				}
				return result;
			}
		}

		internal override string TransitionOnBool(string name, Animator animator)
		{
			return m_Controller != null ? m_Controller.TransitionOnBool(name, animator) : null;
		}

		internal override string TransitionOnParameters(string state, Animator animator)
		{
			return m_Controller != null ? m_Controller.TransitionOnParameters(state, animator) : null;
		}

		// The clip the named state plays: the wrapped controller's clip, or its override.
		internal override AnimationClip ClipOfState(string state)
		{
			AnimationClip original = m_Controller != null ? m_Controller.ClipOfState(state) : null;
			AnimationClip over;
			if (original != null && Overrides.TryGetValue(original.name, out over) && over != null)
			{
				return over;
			}
			return original;
		}

		internal float LengthOfState(string state)
		{
			AnimationClip original = FindOriginal(state);
			AnimationClip over;
			if (Overrides.TryGetValue(state, out over) && over != null)
			{
				return over.length;
			}
			return original != null ? original.length : -1f;
		}
	}

	// Keeps the parameters and, per layer, the last state played and when; normalizedTime = elapsed * speed / clip length.
	public sealed class Animator : Behaviour
	{
		private class LayerState
		{
			public string name;
			public float baseTime;		// seconds into the state at anchorTime
			public float anchorTime;	// Time.time of the last rebase
			public float weight;
			public float eventTime;		// seconds into the state up to which the clip's events were sent
		}

		// Animators that played a state or had a parameter set: EngineHost.Step takes their controllers' transitions and
		// sends their clips' events after Update.
		private static readonly List<Animator> s_Playing = new List<Animator>();

		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		private readonly Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
		private float m_Speed = 1f;
		private int m_LayerCount = 1;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public Avatar avatar { get; set; }

		public bool isInitialized
		{
			get { return true; }
		}

		public bool hasBoundPlayables
		{
			get { return false; }
		}

		public float speed
		{
			get { return m_Speed; }
			set
			{
				foreach (LayerState l in m_Layers.Values)
				{
					l.baseTime = Elapsed(l);
					l.anchorTime = Time.time;
				}
				m_Speed = value;
			}
		}

		public int layerCount
		{
			get { return m_LayerCount; }
		}

		public static int StringToHash(string name)
		{
			// Stable across runs and processes (unlike string.GetHashCode).
			unchecked
			{
				int h = (int)2166136261;
				for (int i = 0; i < name.Length; i++)
				{
					h = (h ^ name[i]) * 16777619;
				}
				return h;
			}
		}

		private LayerState Layer(int layer)
		{
			LayerState l;
			if (!m_Layers.TryGetValue(layer, out l))
			{
				l = new LayerState();
				l.weight = layer == 0 ? 1f : 0f;
				l.anchorTime = Time.time;
				m_Layers[layer] = l;
				if (layer + 1 > m_LayerCount)
				{
					m_LayerCount = layer + 1;
				}
			}
			return l;
		}

		private float Elapsed(LayerState l)
		{
			return l.baseTime + (Time.time - l.anchorTime) * m_Speed;
		}

		// The length of the clip a state plays: the controller's clip of that name, else 1 second (placeholder).
		private AnimationClip ClipOf(string state)
		{
			return state != null && runtimeAnimatorController != null ? runtimeAnimatorController.ClipOfState(state) : null;
		}

		private float LengthOf(string state)
		{
			if (state == null)
			{
				return 1f;
			}
			AnimationClip played = ClipOf(state);
			if (played != null && played.length > 0f)
			{
				return played.length;
			}
			AnimatorOverrideController over = runtimeAnimatorController as AnimatorOverrideController;
			if (over != null)
			{
				float len = over.LengthOfState(state);
				if (len > 0f)
				{
					return len;
				}
			}
			else if (runtimeAnimatorController != null)
			{
				AnimationClip[] clips = runtimeAnimatorController.animationClips;
				for (int i = 0; i < clips.Length; i++)
				{
					if (clips[i] != null && clips[i].name == state && clips[i].length > 0f)
					{
						return clips[i].length;
					}
				}
			}
			return 1f;
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		// A layer of -1 means the first layer; a normalizedTime of -Infinity keeps the time if the state is already playing.
		public void Play(string stateName, int layer, float normalizedTime)
		{
			LayerState l = Layer(layer < 0 ? 0 : layer);
			bool same = l.name == stateName;
			l.name = stateName;
			if (!float.IsNegativeInfinity(normalizedTime))
			{
				l.baseTime = normalizedTime * LengthOf(stateName);
				l.anchorTime = Time.time;
				l.eventTime = l.baseTime - 0.0001f;
			}
			else if (!same)
			{
				l.baseTime = 0f;
				l.anchorTime = Time.time;
				l.eventTime = -0.0001f;
			}
			Track();
		}

		private void Track()
		{
			if (!s_Playing.Contains(this))
			{
				s_Playing.Add(this);
			}
		}

		// A parameter's value for the controller's transitions: a float, an int, or a bool as 1 or 0.
		internal float ParameterValue(string name)
		{
			float f;
			int i;
			return m_Floats.TryGetValue(name, out f) ? f : m_Ints.TryGetValue(name, out i) ? i : GetBool(name) ? 1f : 0f;
		}

		// Sends, for each layer, the events of the playing state's clip whose time was passed since the last call,
		// once per loop of the clip, to the MonoBehaviours on this GameObject.
		private void SendEvents()
		{
			foreach (LayerState l in new List<LayerState>(m_Layers.Values))
			{
				AnimationClip clip = ClipOf(l.name);
				float now = Elapsed(l);
				float from = l.eventTime;
				l.eventTime = now;
				if (clip == null || clip.length <= 0f || now <= from)
				{
					continue;
				}
				AnimationEvent[] events = clip.EventList;
				float len = clip.length;
				int first = Mathf.FloorToInt(Mathf.Max(from, 0f) / len);
				int last = Mathf.FloorToInt(now / len);
				string state = l.name;
				for (int loop = first; loop <= last; loop++)
				{
					for (int i = 0; i < events.Length; i++)
					{
						float at = loop * len + events[i].time;
						if (at > from && at <= now && !string.IsNullOrEmpty(events[i].functionName))
						{
							object value = !string.IsNullOrEmpty(events[i].stringParameter) ? (object)events[i].stringParameter : null;
							EngineHost.SendMessageTo(gameObject, events[i].functionName, value);
							if (m_Destroyed || l.name != state)
							{
								// A handler replayed or removed the state: the rest belongs to the new one.
								goto nextLayer;
							}
						}
					}
				}
			nextLayer:;
			}
		}

		internal static void SendAllEvents()
		{
			foreach (Animator a in s_Playing.ToArray())
			{
				if (a.m_Destroyed)
				{
					s_Playing.Remove(a);
					continue;
				}
				if (a.enabled && a.gameObject.activeInHierarchy)
				{
					string to = a.runtimeAnimatorController != null ? a.runtimeAnimatorController.TransitionOnParameters(a.Layer(0).name, a) : null;
					if (to != null)
					{
						a.Play(to, 0, 0f);
					}
					a.SendEvents();
				}
			}
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			CrossFade(stateName, transitionDuration, -1, float.NegativeInfinity);
		}

		public void CrossFade(string stateName, float transitionDuration, int layer)
		{
			CrossFade(stateName, transitionDuration, layer, float.NegativeInfinity);
		}

		// No transition is modelled: the state starts at once (IsInTransition stays false).
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
		{
			LayerState l = Layer(layer < 0 ? 0 : layer);
			bool same = l.name == stateName;
			Play(stateName, layer, float.IsNegativeInfinity(normalizedTime) && !same ? 0f : normalizedTime);
		}

		public void CrossFadeInFixedTime(string stateName, float transitionDuration)
		{
			CrossFade(stateName, transitionDuration);
		}

		public void PlayInFixedTime(string stateName, int layer, float fixedTime)
		{
			Play(stateName, layer, fixedTime / LengthOf(stateName));
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState l = Layer(layerIndex);
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_Name = l.name;
			info.m_Length = LengthOf(l.name);
			info.m_NormalizedTime = l.name == null ? 0f : Elapsed(l) / info.m_Length;
			info.m_Speed = m_Speed;
			return info;
		}

		// Never in a transition: the next state is empty.
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			Layer(layerIndex).weight = weight;
		}

		public float GetLayerWeight(int layerIndex)
		{
			return Layer(layerIndex).weight;
		}

		public string GetLayerName(int layerIndex)
		{
			return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
		}

		public void SetBool(string name, bool value)
		{
			bool was = GetBool(name);
			m_Bools[name] = value;
			string to = value && !was && runtimeAnimatorController != null ? runtimeAnimatorController.TransitionOnBool(name, this) : null;
			if (to != null)
			{
				Play(to, 0, 0f);
			}
		}
		public bool GetBool(string name) { bool b; return m_Bools.TryGetValue(name, out b) && b; }
		public void SetFloat(string name, float value) { m_Floats[name] = value; Track(); }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetInteger(string name, int value) { m_Ints[name] = value; }
		public int GetInteger(string name) { int i; return m_Ints.TryGetValue(name, out i) ? i : 0; }
		public void SetTrigger(string name) { m_Bools[name] = true; }
		public void ResetTrigger(string name) { m_Bools[name] = false; }

		public void SetBool(int id, bool value) { m_Bools["#" + id] = value; }
		public bool GetBool(int id) { return GetBool("#" + id); }
		public void SetFloat(int id, float value) { m_Floats["#" + id] = value; }
		public float GetFloat(int id) { return GetFloat("#" + id); }
		public void SetInteger(int id, int value) { m_Ints["#" + id] = value; }
		public int GetInteger(int id) { return GetInteger("#" + id); }
		public void SetTrigger(int id) { SetTrigger("#" + id); }
		public void ResetTrigger(int id) { ResetTrigger("#" + id); }

		public void Rebind()
		{
			m_Layers.Clear();
			s_Playing.Remove(this);
		}
	}

	public class Avatar : Object
	{
		public bool isValid
		{
			get { return true; }
		}

		public bool isHuman
		{
			get { return false; }
		}
	}
}
