// Stand-in for 2D Toolkit's sprite collections (tk2dSpriteCollectionData, tk2dSpriteDefinition): named sprite definitions with
// their bounds and collider type, as data (an asset, created with new or ScriptableObject.CreateInstance). No textures.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : ScriptableObject
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	// The collection of sprites that were given a name but no collection: blank art under that name.
	internal static readonly tk2dSpriteCollectionData Blank = new tk2dSpriteCollectionData { name = "Blank" };

	// -1 when the collection has no sprite of that name.
	internal int GetSpriteIdByName(string spriteName)
	{
		if (spriteDefinitions != null)
			for (int i = 0; i < spriteDefinitions.Length; i++)
				if (spriteDefinitions[i] != null && spriteDefinitions[i].name == spriteName) return i;
		return -1;
	}

	// Missing art is blank: an unknown name gets a blank definition at the end.
	internal int GetOrAddSpriteId(string spriteName)
	{
		int id = GetSpriteIdByName(spriteName);
		if (id >= 0) return id;
		tk2dSpriteDefinition[] grown = new tk2dSpriteDefinition[spriteDefinitions == null ? 1 : spriteDefinitions.Length + 1];
		if (spriteDefinitions != null) Array.Copy(spriteDefinitions, grown, spriteDefinitions.Length);
		grown[grown.Length - 1] = new tk2dSpriteDefinition { name = spriteName };
		spriteDefinitions = grown;
		return grown.Length - 1;
	}
}

[Serializable]
public class tk2dSpriteDefinition
{
	public enum ColliderType
	{
		None,
		Box,
		Mesh,
		Custom
	}

	public string name;
	// Centre and size of the visible (trimmed) part, and of the whole cell (untrimmed); unset means a unit box.
	public Vector3[] boundsData;
	public Vector3[] untrimmedBoundsData;
	public ColliderType colliderType = ColliderType.None;

	internal Bounds Bounds(bool untrimmed)
	{
		Vector3[] data = untrimmed && untrimmedBoundsData != null && untrimmedBoundsData.Length >= 2 ? untrimmedBoundsData : boundsData;
		if (data == null || data.Length < 2) return tk2dBaseSprite.UnitBox();
		return new Bounds(data[0], data[1]);
	}
}
