using UnityEngine;

// The story's prefabs and art: the intro's sprites (a keeper, the big portraits, the black layer, the bird) and clips, and the save
// slot's empty tag.
public static partial class Assets
{
	public static tk2dSpriteCollectionData IntroArt;
	public static GameObject IntroClips;

	static partial void CreateStory()
	{
		IntroArt = Art("Intro", new Vector2(16f, 24f), "keeper", "portrait", "black", "vaero");
		IntroClips = Clips("IntroClips", IntroArt, new[] { "idle", "walk", "fly" }, new[] { "land" });

		// An empty slot says so.
		SaveGameSlot slot = SaveSlot.GetComponent<SaveGameSlot>();
		slot.EmptyTag = Build.Add<tk2dTextMesh>("EmptyTag", SaveSlot.transform);
		slot.EmptyTag.text = "Empty slot";
	}
}
