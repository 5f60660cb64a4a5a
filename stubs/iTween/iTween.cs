// Stand-in for the iTween tweening library: each tween is an iTween component added to the object that moves,
// scales, fades, colours, shakes or tweens a value over frames, then sends its callbacks by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only eight of iTween's ease types exist here: a name given as a string for any other type
	/// fails to parse and leaves easeOutExpo.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeOutSine,
		easeOutExpo,
		easeInBack,
	}

	enum Kind { MoveTo, MoveBy, MoveAdd, ScaleTo, FadeTo, ColorTo, ValueTo, ShakePosition }

	Kind _kind;
	Hashtable _args;
	float _time = 1f;
	float _delay;
	float _elapsed;
	bool _started;
	bool _isLocal;
	EaseType _ease = EaseType.easeOutExpo;
	string _name;

	Vector3 _from;
	Vector3 _to;
	Vector3 _applied;		// MoveBy/MoveAdd: the part of the move already applied
	Color[] _fromColors;
	Renderer[] _renderers;
	Color _toColor;
	float _toAlpha;
	object _valueFrom;
	object _valueTo;

	/// <summary>Builds the hashtable of name/value pairs the tweens read (keys compared without case).</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2)
		{
			table.Add(args[i], args[i + 1]);
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveAdd); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.FadeTo); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ValueTo); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakePosition); }

	public static void ColorTo(GameObject target, Color color, float time)
	{
		Launch(target, Hash("color", color, "time", time), Kind.ColorTo);
	}

	/// <summary>Stops and removes every tween on the object.</summary>
	public static void Stop(GameObject target)
	{
		Stop(target, false);
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		if (target == null) return;
		iTween[] tweens = includechildren ? target.GetComponentsInChildren<iTween>() : target.GetComponents<iTween>();
		foreach (iTween tween in tweens)
		{
			tween.Dispose();
		}
	}

	/// <summary>Stops the tweens on the object that were given this "name".</summary>
	public static void StopByName(GameObject target, string name)
	{
		if (target == null) return;
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween._name == name)
			{
				tween.Dispose();
			}
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		if (target == null) return;
		// Each call adds another component and none is stopped first: two moves on one object both
		// run, where iTween's conflict check stops the older tween of the same kind.
		iTween tween = target.AddComponent<iTween>();
		tween.Configure(kind, CleanArgs(args));
	}

	/// <summary>Lower-case keys, as iTween reads them ("easeType" and "easetype" are one key).</summary>
	static Hashtable CleanArgs(Hashtable args)
	{
		Hashtable clean = new Hashtable();
		if (args == null) return clean;
		foreach (DictionaryEntry e in args)
		{
			clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		return clean;
	}

	/// <summary>
	/// Only time, delay, islocal, name and easetype are read. Other iTween keys such as speed,
	/// looptype, path or space are ignored here, so every tween runs once over its time.
	/// </summary>
	void Configure(Kind kind, Hashtable args)
	{
		_kind = kind;
		_args = args;
		if (args.Contains("time")) _time = ToFloat(args["time"]);
		if (args.Contains("delay")) _delay = ToFloat(args["delay"]);
		if (args.Contains("islocal")) _isLocal = Convert.ToBoolean(args["islocal"]);
		if (args.Contains("name")) _name = (string)args["name"];
		if (args.Contains("easetype"))
		{
			object e = args["easetype"];
			if (e is EaseType)
			{
				_ease = (EaseType)e;
			}
			else
			{
				EaseType parsed;
				if (Enum.TryParse<EaseType>(e.ToString(), out parsed)) _ease = parsed;
			}
		}
		if (kind == Kind.ShakePosition && !args.Contains("easetype")) _ease = EaseType.linear;
	}

	void Update()
	{
		if (_args == null) return;
		if (_delay > 0f)
		{
			_delay -= Time.deltaTime;
			if (_delay > 0f) return;
		}
		if (!_started)
		{
			_started = true;
			Begin();
			Callback("onstart");
		}
		_elapsed += Time.deltaTime;
		float t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
		Apply(t);
		Callback("onupdate");
		if (t >= 1f)
		{
			Callback("oncomplete");
			Dispose();
		}
	}

	/// <summary>Takes the starting values when the tween starts (after its delay).</summary>
	void Begin()
	{
		Transform tr = transform;
		switch (_kind)
		{
		case Kind.MoveTo:
			_from = _isLocal ? tr.localPosition : tr.position;
			_to = TargetVector("position", _from);
			break;
		case Kind.MoveBy:
		case Kind.MoveAdd:
			_from = Vector3.zero;
			_to = TargetVector("amount", Vector3.zero);
			_applied = Vector3.zero;
			break;
		case Kind.ScaleTo:
			_from = tr.localScale;
			_to = TargetVector("scale", _from);
			break;
		case Kind.ShakePosition:
			_from = _isLocal ? tr.localPosition : tr.position;
			_to = TargetVector("amount", Vector3.zero);
			break;
		case Kind.FadeTo:
		case Kind.ColorTo:
			bool children = !_args.Contains("includechildren") || Convert.ToBoolean(_args["includechildren"]);
			_renderers = children ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
			_fromColors = new Color[_renderers.Length];
			for (int i = 0; i < _renderers.Length; i++)
			{
				Material m = _renderers[i].material;
				_fromColors[i] = m != null ? m.color : Color.white;
			}
			_toAlpha = _args.Contains("alpha") ? ToFloat(_args["alpha"]) : (_args.Contains("a") ? ToFloat(_args["a"]) : 0f);
			_toColor = _args.Contains("color") ? (Color)_args["color"] : Color.white;
			break;
		case Kind.ValueTo:
			_valueFrom = _args["from"];
			_valueTo = _args["to"];
			break;
		}
	}

	/// <summary>A target built from the named vector or, per axis, from "x", "y", "z" over the given default.</summary>
	Vector3 TargetVector(string vectorKey, Vector3 def)
	{
		Vector3 v = def;
		if (_args.Contains(vectorKey))
		{
			object o = _args[vectorKey];
			if (o is Vector3) v = (Vector3)o;
			else if (o is Vector2) v = (Vector2)o;
			else if (o is Transform) v = ((Transform)o).position;
		}
		if (_args.Contains("x")) v.x = ToFloat(_args["x"]);
		if (_args.Contains("y")) v.y = ToFloat(_args["y"]);
		if (_args.Contains("z")) v.z = ToFloat(_args["z"]);
		return v;
	}

	void Apply(float t)
	{
		float e = Ease(_ease, t);
		Transform tr = transform;
		switch (_kind)
		{
		case Kind.MoveTo:
		{
			Vector3 p = Vector3.LerpUnclamped(_from, _to, e);
			if (_isLocal) tr.localPosition = p; else tr.position = p;
			break;
		}
		case Kind.MoveBy:
		{
			// iTween moves by the amount in the object's own space.
			Vector3 now = Vector3.LerpUnclamped(Vector3.zero, _to, e);
			// MoveBy always moves in the object's own space and MoveAdd in world space, because
			// this stub never reads the "space" key that iTween takes for both.
			tr.Translate(now - _applied, Space.Self);
			_applied = now;
			break;
		}
		case Kind.MoveAdd:
		{
			Vector3 now = Vector3.LerpUnclamped(Vector3.zero, _to, e);
			tr.Translate(now - _applied, Space.World);
			_applied = now;
			break;
		}
		case Kind.ScaleTo:
			tr.localScale = Vector3.LerpUnclamped(_from, _to, e);
			break;
		case Kind.ShakePosition:
		{
			// Random offsets within the amount, shrinking to none at the end, where the position is restored.
			float left = 1f - t;
			Vector3 shake = new Vector3(UnityEngine.Random.Range(-_to.x, _to.x), UnityEngine.Random.Range(-_to.y, _to.y), UnityEngine.Random.Range(-_to.z, _to.z)) * left;
			Vector3 p = t >= 1f ? _from : _from + shake;
			if (_isLocal) tr.localPosition = p; else tr.position = p;
			break;
		}
		case Kind.FadeTo:
		case Kind.ColorTo:
			// Only renderer materials are coloured here, whereas iTween also colours lights and
			// GUI text and textures.
			for (int i = 0; i < _renderers.Length; i++)
			{
				if (_renderers[i] == null) continue;
				Material m = _renderers[i].material;
				if (m == null) continue;
				Color from = _fromColors[i];
				Color to = _kind == Kind.FadeTo ? new Color(from.r, from.g, from.b, _toAlpha) : _toColor;
				m.color = new Color(Mathf.LerpUnclamped(from.r, to.r, e), Mathf.LerpUnclamped(from.g, to.g, e),
					Mathf.LerpUnclamped(from.b, to.b, e), Mathf.LerpUnclamped(from.a, to.a, e));
			}
			break;
		case Kind.ValueTo:
			break;
		}
	}

	/// <summary>The current value of a ValueTo (float, Vector2, Vector3 or Color, as "from" and "to" are).</summary>
	object CurrentValue()
	{
		float t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
		float e = Ease(_ease, t);
		if (_valueFrom is Vector3 && _valueTo is Vector3) return Vector3.LerpUnclamped((Vector3)_valueFrom, (Vector3)_valueTo, e);
		if (_valueFrom is Vector2 && _valueTo is Vector2)
		{
			Vector2 a = (Vector2)_valueFrom, b = (Vector2)_valueTo;
			return new Vector2(Mathf.LerpUnclamped(a.x, b.x, e), Mathf.LerpUnclamped(a.y, b.y, e));
		}
		if (_valueFrom is Color && _valueTo is Color)
		{
			Color a = (Color)_valueFrom, b = (Color)_valueTo;
			return new Color(Mathf.LerpUnclamped(a.r, b.r, e), Mathf.LerpUnclamped(a.g, b.g, e), Mathf.LerpUnclamped(a.b, b.b, e), Mathf.LerpUnclamped(a.a, b.a, e));
		}
		return Mathf.LerpUnclamped(ToFloat(_valueFrom), ToFloat(_valueTo), e);
	}

	/// <summary>Sends the named callback ("onstart", "onupdate", "oncomplete") to its target, as iTween does.</summary>
	void Callback(string key)
	{
		if (!_args.Contains(key)) return;
		object method = _args[key];
		GameObject target = gameObject;
		if (_args.Contains(key + "target") && _args[key + "target"] is GameObject)
		{
			target = (GameObject)_args[key + "target"];
		}
		if (target == null) return;
		object param = null;
		bool hasParam = false;
		if (key == "onupdate" && _kind == Kind.ValueTo)
		{
			param = CurrentValue();
			hasParam = true;
		}
		else if (_args.Contains(key + "params"))
		{
			param = _args[key + "params"];
			hasParam = true;
		}
		string name = method is string ? (string)method : method.ToString();
		if (hasParam)
		{
			target.SendMessage(name, param, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(name, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Dispose()
	{
		_args = null;
		Destroy(this);
	}

	static float ToFloat(object o)
	{
		return o == null ? 0f : Convert.ToSingle(o);
	}

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
		case EaseType.easeOutQuad: return -t * (t - 2f);
		case EaseType.easeInCubic: return t * t * t;
		case EaseType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
		case EaseType.easeInOutCubic:
		{
			float u = t * 2f;
			if (u < 1f) return 0.5f * u * u * u;
			u -= 2f;
			return 0.5f * (u * u * u + 2f);
		}
		case EaseType.easeOutSine: return Mathf.Sin(t * (Mathf.PI * 0.5f));
		case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeInBack: { const float s = 1.70158f; return t * t * ((s + 1f) * t - s); }
		default: return t;
		}
	}
}
