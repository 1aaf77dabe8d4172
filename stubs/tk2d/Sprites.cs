// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dTiledSprite, tk2dClippedSprite): they keep
// their state (collection, sprite id, colour, scale, flip, anchor, size, clip region) and answer bounds from it; nothing is drawn.
// Missing art is blank: setting a sprite by a name its collection lacks adds a blank definition of that name, so the name is kept.
using System;
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		LowerLeft,
		LowerCenter,
		LowerRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		UpperLeft,
		UpperCenter,
		UpperRight
	}

	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] EShift shift;

	public tk2dSpriteCollectionData Collection { get { return collection; } }

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; }
	}

	// The definition the sprite shows; null when it has no collection or the id is outside it.
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection == null || collection.spriteDefinitions == null) return null;
			if (_spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length) return null;
			return collection.spriteDefinitions[_spriteId];
		}
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	// Flipping mirrors the scale, as the library does.
	public bool FlipX
	{
		get { return _scale.x < 0f; }
		set { _scale.x = Math.Abs(_scale.x) * (value ? -1f : 1f); }
	}

	public bool FlipY
	{
		get { return _scale.y < 0f; }
		set { _scale.y = Math.Abs(_scale.y) * (value ? -1f : 1f); }
	}

	// The game's own addition to the sprite: which colour variant (shift) of the art it shows.
	public EShift Shift
	{
		get { return shift; }
		set { shift = value; }
	}

	// A sprite without a collection takes the shared blank one, so the name is stored.
	public void SetSprite(string spriteName)
	{
		if (collection == null) collection = tk2dSpriteCollectionData.Blank;
		_spriteId = collection.GetOrAddSpriteId(spriteName);
	}

	public void SetSprite(int newSpriteId)
	{
		_spriteId = newSpriteId;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		_spriteId = newSpriteId;
	}

	// Local bounds of what is shown (trimmed), scaled.
	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		return Scaled(def != null ? def.Bounds(false) : UnitBox());
	}

	// Local bounds of the whole sprite cell (untrimmed), scaled.
	public virtual Bounds GetUntrimmedBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		return Scaled(def != null ? def.Bounds(true) : UnitBox());
	}

	internal static Bounds UnitBox()
	{
		return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
	}

	internal Bounds Scaled(Bounds b)
	{
		Vector3 size = b.size;
		return new Bounds(Vector3.Scale(b.center, _scale), new Vector3(Math.Abs(size.x * _scale.x), Math.Abs(size.y * _scale.y), Math.Abs(size.z * _scale.z)));
	}

	// A box of the given size placed around the origin as the anchor says.
	internal static Bounds Anchored(Vector2 size, Anchor anchor)
	{
		int column = (int)anchor % 3, row = (int)anchor / 3;
		float x = column == 0 ? size.x / 2f : column == 1 ? 0f : -size.x / 2f;
		float y = row == 0 ? size.y / 2f : row == 1 ? 0f : -size.y / 2f;
		return new Bounds(new Vector3(x, y, 0f), new Vector3(size.x, size.y, 0f));
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

// A sprite drawn over an area of any size: dimensions are its width and height in units.
public abstract class tk2dAreaSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);
	[SerializeField] Anchor _anchor = Anchor.LowerLeft;

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}

	public Anchor anchor
	{
		get { return _anchor; }
		set { _anchor = value; }
	}

	public override Bounds GetBounds() { return Scaled(Anchored(_dimensions, _anchor)); }

	public override Bounds GetUntrimmedBounds() { return GetBounds(); }
}

// A nine-sliced box.
public class tk2dSlicedSprite : tk2dAreaSprite
{
}

// A sprite repeated over its area.
public class tk2dTiledSprite : tk2dAreaSprite
{
}

// A sprite showing only part of itself: the region from clipBottomLeft to clipTopRight, in fractions of the sprite (0..1).
public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _clipBottomLeft = Vector2.zero;
	[SerializeField] Vector2 _clipTopRight = Vector2.one;

	public Vector2 clipTopRight
	{
		get { return _clipTopRight; }
		set { _clipTopRight = value; }
	}

	public Rect ClipRect
	{
		get { return new Rect(_clipBottomLeft.x, _clipBottomLeft.y, _clipTopRight.x - _clipBottomLeft.x, _clipTopRight.y - _clipBottomLeft.y); }
		set
		{
			_clipBottomLeft = new Vector2(value.x, value.y);
			_clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
		}
	}

	// The visible part of the untrimmed cell.
	public override Bounds GetBounds()
	{
		Bounds full = GetUntrimmedBounds();
		Vector3 min = full.min, size = full.size;
		Vector3 lo = new Vector3(min.x + size.x * _clipBottomLeft.x, min.y + size.y * _clipBottomLeft.y, min.z);
		Vector3 hi = new Vector3(min.x + size.x * _clipTopRight.x, min.y + size.y * _clipTopRight.y, min.z + size.z);
		return new Bounds((lo + hi) * 0.5f, hi - lo);
	}
}
