// Stand-in for the Unity engine: EngineHost's coroutine scheduler and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		const int kWaitFrame = 0;
		const int kWaitSeconds = 1;
		const int kWaitEndOfFrame = 2;
		const int kWaitCoroutine = 3;
		const int kWaitWww = 4;
		const int kWaitAsync = 5;

		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

		internal static Coroutine StartCoroutineFor(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_MethodName = methodName;
			s_Coroutines.Add(co);
			Resume(co);
			return co;
		}

		// Runs the coroutine to its next yield and records what it waits for.
		static void Resume(Coroutine co)
		{
			if (co.m_Done || co.m_Running)
			{
				return;
			}
			if (co.m_Owner.m_Destroyed)
			{
				co.m_Done = true;
				return;
			}
			co.m_Running = true;
			bool more;
			try
			{
				more = co.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e, co.m_Owner);
				more = false;
			}
			co.m_Running = false;
			if (co.m_Done)
			{
				return;
			}
			if (!more)
			{
				FinishCoroutine(co);
				return;
			}
			SetWait(co, co.m_Routine.Current);
		}

		static void SetWait(Coroutine co, object current)
		{
			co.m_WaitObject = null;
			co.m_ResumeFrame = Time.s_FrameCount + 1;
			if (current == null)
			{
				co.m_WaitKind = kWaitFrame;
				return;
			}
			WaitForSeconds wfs = current as WaitForSeconds;
			if (wfs != null)
			{
				co.m_WaitKind = kWaitSeconds;
				co.m_ResumeTime = Time.s_Time + wfs.m_Seconds;
				return;
			}
			if (current is WaitForEndOfFrame)
			{
				co.m_WaitKind = kWaitEndOfFrame;
				co.m_ResumeFrame = s_InEndOfFrame ? Time.s_FrameCount + 1 : Time.s_FrameCount;
				return;
			}
			Coroutine child = current as Coroutine;
			if (child == null)
			{
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					child = StartCoroutineFor(co.m_Owner, nested, null);
				}
			}
			if (child != null)
			{
				if (child.m_Done)
				{
					co.m_WaitKind = kWaitFrame;
					return;
				}
				co.m_WaitKind = kWaitCoroutine;
				co.m_WaitObject = child;
				if (child.m_Waiters == null)
				{
					child.m_Waiters = new List<Coroutine>();
				}
				child.m_Waiters.Add(co);
				return;
			}
			if (current is WWW)
			{
				co.m_WaitKind = kWaitWww;
				co.m_WaitObject = current;
				return;
			}
			if (current is AsyncOperation)
			{
				co.m_WaitKind = kWaitAsync;
				co.m_WaitObject = current;
				return;
			}
			co.m_WaitKind = kWaitFrame;
		}

		// A finished coroutine wakes the ones that yielded it, at once (as Unity does).
		static void FinishCoroutine(Coroutine co)
		{
			co.m_Done = true;
			List<Coroutine> waiters = co.m_Waiters;
			co.m_Waiters = null;
			if (waiters == null)
			{
				return;
			}
			foreach (Coroutine w in waiters)
			{
				if (!w.m_Done && ReferenceEquals(w.m_WaitObject, co))
				{
					w.m_WaitObject = null;
					Resume(w);
				}
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			int count = s_Coroutines.Count;
			for (int i = 0; i < count && i < s_Coroutines.Count; i++)
			{
				Coroutine co = s_Coroutines[i];
				if (co.m_Done || co.m_Running)
				{
					continue;
				}
				if (co.m_Owner.m_Destroyed)
				{
					co.m_Done = true;
					continue;
				}
				bool ready = false;
				if (endOfFrame)
				{
					ready = co.m_WaitKind == kWaitEndOfFrame && Time.s_FrameCount >= co.m_ResumeFrame;
				}
				else
				{
					switch (co.m_WaitKind)
					{
						case kWaitFrame:
							ready = Time.s_FrameCount >= co.m_ResumeFrame;
							break;
						case kWaitSeconds:
							ready = Time.s_FrameCount >= co.m_ResumeFrame && Time.s_Time >= co.m_ResumeTime;
							break;
						case kWaitWww:
							ready = ((WWW)co.m_WaitObject).isDone;
							break;
						case kWaitAsync:
							ready = ((AsyncOperation)co.m_WaitObject).isDone;
							break;
					}
				}
				if (ready)
				{
					Resume(co);
				}
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
		{
			foreach (Coroutine co in s_Coroutines)
			{
				if (co.m_Done || !ReferenceEquals(co.m_Owner, owner))
				{
					continue;
				}
				if (routine != null && !ReferenceEquals(co.m_Routine, routine))
				{
					continue;
				}
				if (coroutine != null && !ReferenceEquals(co, coroutine))
				{
					continue;
				}
				if (methodName != null && co.m_MethodName != methodName)
				{
					continue;
				}
				co.m_Done = true;
			}
		}

		// ---- Invoke ----

		sealed class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Time;
			public float Repeat;
		}

		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float repeatRate)
		{
			InvokeEntry e = new InvokeEntry();
			e.Owner = owner;
			e.Method = methodName;
			e.Time = Time.s_Time + Math.Max(0f, delay);
			e.Repeat = repeatRate;
			s_Invokes.Add(e);
		}

		internal static void CancelInvokes(MonoBehaviour owner, string methodName)
		{
			s_Invokes.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry e in s_Invokes)
			{
				if (ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName))
				{
					return true;
				}
			}
			return false;
		}

		static void RunInvokes()
		{
			if (s_Invokes.Count == 0)
			{
				return;
			}
			InvokeEntry[] entries = s_Invokes.ToArray();
			foreach (InvokeEntry e in entries)
			{
				if (!s_Invokes.Contains(e))
				{
					continue;
				}
				if (e.Owner.m_Destroyed)
				{
					s_Invokes.Remove(e);
					continue;
				}
				if (e.Time > Time.s_Time)
				{
					continue;
				}
				if (e.Repeat > 0f)
				{
					e.Time += e.Repeat;
				}
				else
				{
					s_Invokes.Remove(e);
				}
				MethodInfo m = FindMethod(e.Owner.GetType(), e.Method, null, false);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
					continue;
				}
				try
				{
					m.Invoke(e.Owner, MakeArgs(m, null));
				}
				catch (TargetInvocationException ex)
				{
					Debug.LogException(ex.InnerException ?? ex, e.Owner);
				}
			}
		}
	}
}
