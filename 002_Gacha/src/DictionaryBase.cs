using System.Collections.Generic;

/// <summary>
/// Base of the picture-book managers that keep the ids a user has ever owned
/// (UserHasChipDictionaryManager, UserHasPartsDictionaryManager). One instance per class,
/// created on first use.
/// Declared in the global namespace, so DictionaryBase&lt;T&gt; binds here even in files that
/// say "using System.Collections;" (whose DictionaryBase takes no type argument).
/// </summary>
public abstract class DictionaryBase<T> where T : DictionaryBase<T>, new()
{
	private static T s_Instance;

	/// <summary>Ids in the order they were added.</summary>
	protected List<int> m_DictionaryList = new List<int>();

	public static T Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new T();
			}
			return s_Instance;
		}
	}

	public void Add(int id)
	{
		m_DictionaryList.Add(id);
	}

	public void Clear()
	{
		m_DictionaryList.Clear();
	}

	/// <summary>
	/// The held list itself (not a copy).
	/// </summary>
	public List<int> Get()
	{
		return m_DictionaryList;
	}

	public bool IsExist(int id)
	{
		return m_DictionaryList.Contains(id);
	}
}
