/*
 * Wraps a StoryWork component that it adds to a given GameObject. Playback control, status
 * queries, the step id and the story name are all forwarded to that component, and Stop has no
 * body. PlayStoryId is a static property, so one value is shared by every viewer, and it is not
 * read inside this class.
 */
using UnityEngine;

public class StoryViewer {
	//-----------------------------------------------
	// Field.
	//-----------------------------------------------

	protected StoryWork m_StoryWork;

	//-----------------------------------------------
	// Static Method.
	//-----------------------------------------------
	public static int PlayStoryId {
		get;
		set;
	}

	//-----------------------------------------------
	// Method.
	//-----------------------------------------------
	public StoryViewer(GameObject root, int story_id) {
		// Each new viewer adds another StoryWork to the root and initialises it with the story id,
		// so the component is ready before any forwarding call.
		m_StoryWork = root.AddComponent<StoryWork>();
		m_StoryWork.Init(story_id);
	}

	public void Play() {
		m_StoryWork.SetMode(StoryWork.MODE.PLAY);
	}

	public void Pause() {
		m_StoryWork.SetMode(StoryWork.MODE.PAUSE);
	}

	public void Skip() {
		m_StoryWork.SetMode(StoryWork.MODE.SKIP);
	}

	public void Stop() {

	}

	public bool IsPlayEnd() {
		return (m_StoryWork.IsPlayEnd());
	}

	public bool IsReady() {
		return m_StoryWork.IsReady();
	}

	public bool IsLoadError() {
		return m_StoryWork.IsLoadError();
	}

	public int GetStepID() {
		return (m_StoryWork.GetStepID());
	}

	public void SetStepID(int id) {
		m_StoryWork.SetStepID(id);
	}

	public void SetOffSkipBtn() {
		m_StoryWork.SetSkipOff();
	}

	public void SetStoryName(string str)
	{
		m_StoryWork.SetStoryName(str);
	}
}
