// Stand-in for SpriteStudioPlayer's SsPart: a part of a playing SsSprite (transform, material, shown flag); no drawing.
using System;
using UnityEngine;

public class SsPart : IComparable<SsPart>
{
	public string Name;
	public int Index;
	public SsPartRes Res;

	SsSprite _sprite;
	Transform _transform;
	Material _material;
	Material _originalMaterial;
	bool _forceShow;
	bool _forceVisible;

	public SsPart(SsSprite sprite, int index, SsPartRes res, string name)
	{
		_sprite = sprite;
		Index = index;
		Res = res;
		Name = name;
	}

	public static bool operator true(SsPart p) { return p != null; }
	public static bool operator false(SsPart p) { return p == null; }

	public int CompareTo(SsPart other)
	{
		return other == null ? 1 : Index.CompareTo(other.Index);
	}

	/// <summary>A child transform that follows this part (created once, under the sprite).</summary>
	public Transform CreateTransform()
	{
		if (_transform == null)
		{
			GameObject go = new GameObject(Name ?? ("part" + Index));
			go.transform.parent = _sprite.transform;
			go.transform.localPosition = GetPos();
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
			_transform = go.transform;
		}
		return _transform;
	}

	public Vector3 GetPos()
	{
		if (Res == null) return Vector3.zero;
		int frame = (int)_sprite.AnimFrame;
		return new Vector3(Res.PosX(frame), Res.PosY(frame), 0f);
	}

	public Vector3 GetScale()
	{
		if (Res == null) return Vector3.one;
		int frame = (int)_sprite.AnimFrame;
		return new Vector3(Res.ScaleX(frame), Res.ScaleY(frame), 1f);
	}

	/// <summary>Forces the part shown (true) or hidden (false) whatever its key frames say.</summary>
	public void ForceShow(bool show)
	{
		_forceShow = true;
		_forceVisible = show;
	}

	public void ResetForceShow()
	{
		_forceShow = false;
	}

	/// <summary>Whether the part is shown at the current frame.</summary>
	public bool IsVisible()
	{
		if (_forceShow) return _forceVisible;
		return Res == null || !Res.Hide((int)_sprite.AnimFrame);
	}

	public Material GetMaterial()
	{
		return _material;
	}

	public void ChangeMaterial(Material mat)
	{
		if (_originalMaterial == null) _originalMaterial = _material;
		_material = mat;
	}

	public void RevertChangedMaterial()
	{
		if (_originalMaterial != null)
		{
			_material = _originalMaterial;
			_originalMaterial = null;
		}
	}

	/// <summary>A material of this part alone (a copy of the shared one); null when the part has none.</summary>
	public Material IndividualizeMaterial(bool individualize)
	{
		if (individualize && _material != null && _originalMaterial == null)
		{
			_originalMaterial = _material;
			_material = new Material(_material);
		}
		return _material;
	}

	public void SetUVs(int left, int top, int width, int height, int texWidth, int texHeight)
	{
		if (Res == null) Res = new SsPartRes { Name = Name };
		Res.SetUVs(left, top, width, height, texWidth, texHeight);
	}
}
