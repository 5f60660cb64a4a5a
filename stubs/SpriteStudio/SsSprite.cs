// Stand-in for SpriteStudioPlayer's SsSprite component: plays the frame counter of an SsAnimation (start, end and
// loop-back frames, play count, speed, direction, finished callback); it draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class SsSprite : MonoBehaviour
{
	public delegate void AnimationCallback(SsSprite sprite);

	/// <summary>Called once when the play count is used up.</summary>
	public AnimationCallback AnimationFinished;

	/// <summary>Play from Start when an animation is set.</summary>
	public bool PlayAtStart = true;

	/// <summary>Destroy the game object when the play count is used up.</summary>
	public bool DestroyAtEnd = false;

	/// <summary>Times to play from start to end; 0 plays for ever.</summary>
	public int PlayCount = 0;

	/// <summary>Multiplies the animation's FPS.</summary>
	public float Speed = 1f;

	// Frame counter and range, public as in the project's version of the plug-in.
	public float _animeFrame;
	public float _startAnimeFrame;
	public float _endAnimeFrame;
	public float _loopBackFrame;

	// serialized as the plug-in's is, so a prefab's or a copied sprite's animation goes with Instantiate
	[SerializeField]
	SsAnimation _animation;
	SsPart[] _parts = new SsPart[0];
	Dictionary<string, SsPart> _blankPartsByName = new Dictionary<string, SsPart>();
	Dictionary<int, SsPart> _blankPartsByIndex = new Dictionary<int, SsPart>();
	SsAnimePlayDirection _playDirection = SsAnimePlayDirection.Forward;
	bool _returning;		// second half of a round trip
	bool _isPlaying;
	int _playedCount;

	public SsAnimation Animation
	{
		get { return _animation; }
		set
		{
			// A missing animation asset becomes the blank placeholder (frames 0..0).
			_animation = value != null ? value : SsAnimation.CreateBlank();
			BuildParts();
			ResetStartEndFrame();
			_animeFrame = _startAnimeFrame;
			ResetAnimationStatus();
		}
	}

	public float AnimFrame
	{
		get { return _animeFrame; }
		set { _animeFrame = value; }
	}

	public float StartFrame
	{
		get { return _startAnimeFrame; }
		set { _startAnimeFrame = value; }
	}

	public float EndFrame
	{
		get { return _endAnimeFrame; }
		set { _endAnimeFrame = value; }
	}

	public float LoopBackFrame
	{
		get { return _loopBackFrame; }
		set { _loopBackFrame = value; }
	}

	public SsPartRes[] PartResList
	{
		get { return _animation != null ? _animation.PartList : new SsPartRes[0]; }
	}

	void Awake()
	{
		if (_animation == null)
		{
			Animation = null;
		}
		else if (_parts.Length == 0)
		{
			// a copy has the animation but not its parts
			BuildParts();
		}
	}

	void Start()
	{
		if (PlayAtStart)
		{
			Play();
		}
	}

	public void Play()
	{
		if (_animation == null)
		{
			Animation = null;
		}
		if (!_isPlaying)
		{
			_playedCount = 0;
			_returning = false;
		}
		_isPlaying = true;
	}

	public void Pause()
	{
		_isPlaying = false;
	}

	public bool IsPlaying()
	{
		return _isPlaying;
	}

	/// <summary>Starts counting plays again.</summary>
	public void ResetAnimationStatus()
	{
		_playedCount = 0;
		_returning = false;
	}

	/// <summary>The whole animation: 0 to its EndFrame, looping back to 0.</summary>
	public void ResetStartEndFrame()
	{
		_startAnimeFrame = 0f;
		_endAnimeFrame = _animation != null ? _animation.EndFrame : 0;
		_loopBackFrame = _startAnimeFrame;
	}

	public void SetStartEndFrame(int start, int end)
	{
		SetStartEndBackFrame(start, end, start);
	}

	public void SetStartEndBackFrame(int start, int end, int back)
	{
		_startAnimeFrame = start;
		_endAnimeFrame = end;
		_loopBackFrame = back;
	}

	public void SetPlayDirection(SsAnimePlayDirection dir)
	{
		SetPlayDirection(dir, true);
	}

	/// <summary>keepFrame false moves the counter to the frame that direction starts from.</summary>
	public void SetPlayDirection(SsAnimePlayDirection dir, bool keepFrame)
	{
		_playDirection = dir;
		_returning = false;
		if (!keepFrame)
		{
			_animeFrame = IsReverseFirst() ? _endAnimeFrame : _startAnimeFrame;
		}
	}

	/// <summary>Reloads the parts of the current animation.</summary>
	public void ReloadAnim()
	{
		Animation = _animation;
	}

	/// <summary>Applies the current frame while paused; nothing is drawn, so only the counter is kept in range.</summary>
	public void UpdateAlways()
	{
	}

	public SsPart GetPart(string name)
	{
		foreach (SsPart part in _parts)
		{
			if (part.Name == name) return part;
		}
		if (!IsBlank()) return null;
		// The blank placeholder has every part that is asked for, each without art.
		SsPart blank;
		if (!_blankPartsByName.TryGetValue(name, out blank))
		{
			blank = new SsPart(this, -1, null, name);
			_blankPartsByName[name] = blank;
		}
		return blank;
	}

	public SsPart GetPart(int index)
	{
		if (index >= 0 && index < _parts.Length) return _parts[index];
		if (!IsBlank()) return null;
		SsPart blank;
		if (!_blankPartsByIndex.TryGetValue(index, out blank))
		{
			blank = new SsPart(this, index, null, "part" + index);
			_blankPartsByIndex[index] = blank;
		}
		return blank;
	}

	public SsPart[] GetParts()
	{
		return _parts;
	}

	/// <summary>The picture rectangle of a part (x, y, width, height) where the sprite stands (its x and y added, so a
	/// button on a moving icon is touched where it is); false when there is no such part.</summary>
	public bool GetPartBounds(string name, out int x, out int y, out int width, out int height)
	{
		return GetPartBounds(GetPart(name), out x, out y, out width, out height);
	}

	public bool GetPartBounds(int index, out int x, out int y, out int width, out int height)
	{
		return GetPartBounds(GetPart(index), out x, out y, out width, out height);
	}

	bool GetPartBounds(SsPart part, out int x, out int y, out int width, out int height)
	{
		x = y = width = height = 0;
		if (part == null || part.Res == null) return false;
		int frame = (int)_animeFrame;
		x = (int)(part.Res.PosX(frame) + transform.position.x) - part.Res.OriginX;
		y = (int)(part.Res.PosY(frame) + transform.position.y) - part.Res.OriginY;
		width = part.Res.PicArea != null ? part.Res.PicArea.Width : 0;
		height = part.Res.PicArea != null ? part.Res.PicArea.Height : 0;
		return true;
	}

	/// <summary>Bounds of the sprite's parts in world space; nothing is drawn, so this is a box at the sprite's position.</summary>
	public Bounds GetBounds()
	{
		Bounds b = new Bounds(transform.position, Vector3.zero);
		foreach (SsPart part in _parts)
		{
			if (part.Res == null || part.Res.PicArea == null) continue;
			Vector3 half = new Vector3(part.Res.PicArea.Width * transform.lossyScale.x, part.Res.PicArea.Height * transform.lossyScale.y, 0f) * 0.5f;
			Vector3 center = transform.position + part.GetPos();
			b.Encapsulate(center - half);
			b.Encapsulate(center + half);
		}
		return b;
	}

	void Update()
	{
		if (!_isPlaying || _animation == null)
		{
			return;
		}
		float step = Speed * _animation.FPS * Time.deltaTime;
		bool backward = IsReverseFirst() != _returning;
		if (backward)
		{
			_animeFrame -= step;
			if (_animeFrame >= _startAnimeFrame) return;
		}
		else
		{
			_animeFrame += step;
			if (_animeFrame <= _endAnimeFrame) return;
		}

		// An end of the range was passed.
		bool roundTrip = _playDirection == SsAnimePlayDirection.RoundTrip || _playDirection == SsAnimePlayDirection.ReverseRoundTrip;
		if (roundTrip && !_returning)
		{
			_returning = true;
			_animeFrame = backward ? _startAnimeFrame : _endAnimeFrame;
			return;
		}
		_returning = false;
		++_playedCount;
		if (PlayCount > 0 && _playedCount >= PlayCount)
		{
			// The last play ends on the frame it ran to.
			_animeFrame = backward ? _startAnimeFrame : _endAnimeFrame;
			if (roundTrip) _animeFrame = IsReverseFirst() ? _endAnimeFrame : _startAnimeFrame;
			_isPlaying = false;
			if (AnimationFinished != null)
			{
				AnimationFinished(this);
			}
			if (DestroyAtEnd)
			{
				Destroy(gameObject);
			}
			return;
		}
		// Loop: forward plays go back to the loop-back frame, reverse plays to the end frame.
		if (roundTrip)
		{
			_animeFrame = IsReverseFirst() ? _endAnimeFrame : _startAnimeFrame;
		}
		else
		{
			_animeFrame = backward ? _endAnimeFrame : _loopBackFrame;
		}
	}

	bool IsReverseFirst()
	{
		return _playDirection == SsAnimePlayDirection.Reverse || _playDirection == SsAnimePlayDirection.ReverseRoundTrip;
	}

	bool IsBlank()
	{
		return _animation == null || _animation.IsBlank;
	}

	void BuildParts()
	{
		_blankPartsByName.Clear();
		_blankPartsByIndex.Clear();
		SsPartRes[] list = _animation != null && _animation.PartList != null ? _animation.PartList : new SsPartRes[0];
		_parts = new SsPart[list.Length];
		for (int i = 0; i < list.Length; i++)
		{
			_parts[i] = new SsPart(this, i, list[i], list[i] != null ? list[i].Name : null);
		}
	}
}
