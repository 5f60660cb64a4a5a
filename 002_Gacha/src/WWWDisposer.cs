using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes WWW objects that their owner is done with and disposes them on a later frame, so a
/// request is never disposed inside the coroutine step that is still reading it.
/// </summary>
public class WWWDisposer : SingletonMonoBehaviour<WWWDisposer>
{
	private class Entry
	{
		public WWW www;
		public int frame;
	}

	private List<Entry> m_DisposeList = new List<Entry>();

	protected override void Init()
	{
		// Requests handed over just before a scene change must still be disposed.
		DontDestroyOnLoad(gameObject);
	}

	public void AddWWWToDispose(WWW www)
	{
		if (www == null)
		{
			return;
		}
		foreach (Entry e in m_DisposeList)
		{
			if (e.www == www)
			{
				return;
			}
		}
		Entry entry = new Entry();
		entry.www = www;
		entry.frame = Time.frameCount;
		m_DisposeList.Add(entry);
	}

	void Update()
	{
		if (m_DisposeList.Count == 0)
		{
			return;
		}
		int now = Time.frameCount;
		for (int i = m_DisposeList.Count - 1; i >= 0; i--)
		{
			Entry e = m_DisposeList[i];
			if (e.frame < now)
			{
				m_DisposeList.RemoveAt(i);
				e.www.Dispose();
			}
		}
	}

	void OnDestroy()
	{
		foreach (Entry e in m_DisposeList)
		{
			e.www.Dispose();
		}
		m_DisposeList.Clear();
	}
}
