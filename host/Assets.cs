/*
 * Builds the shared prefabs (menu item, sprite, save slot, follower) and the credits text, then
 * runs each part's builder in a fixed order, and ends with Build.Finish, which gives every field
 * still empty a blank part.
 */
using System.Collections.Generic;
using UnityEngine;

// The prefabs and assets the jobs use, built once before the first scene loads (blank art, plain values).
public static partial class Assets
{
	public static GameObject MenuItem;
	public static GameObject Sprite;
	public static GameObject SaveSlot;
	public static GameObject Follower;
	public static TextAsset CreditsText;

	// Each part of the game adds its prefabs in a file of its own (Assets.<Part>.cs).
	static partial void CreateWorld();
	static partial void CreateStory();
	static partial void CreateMonsters();
	static partial void CreateItems();
	static partial void CreateScript();
	static partial void CreateServices();

	public static void Create()
	{
		MenuItem = Build.Prefab("MenuItem", typeof(MenuListItem));
		Sprite = Build.Prefab("Sprite", typeof(tk2dSprite));

		SaveSlot = Build.Prefab("SaveSlot", typeof(MenuListItem), typeof(SaveGameSlot));
		SaveGameSlot slot = SaveSlot.GetComponent<SaveGameSlot>();
		slot.MenuListItem = SaveSlot.GetComponent<MenuListItem>();
		slot.MenuListItem.DisplayWhenEmpty = true;
		slot.PlayerName = Build.Add<tk2dTextMesh>("PlayerName", SaveSlot.transform);
		slot.Monsters = Build.Many<SaveGameMonster>(6, "Monster", SaveSlot.transform);

		Follower = Build.Prefab("Follower", typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(PlayerFollower), typeof(NPC));
		PlayerFollower follower = Follower.GetComponent<PlayerFollower>();
		follower.Sprite = Follower.GetComponent<tk2dSprite>();
		follower.Animator = Follower.GetComponent<tk2dSpriteAnimator>();

		CreditsText = Build.Text("Credits", "*Credits\nA monster-taming adventure\nMade by its developers\n*Thanks\nTo everyone who played it\n");
		// The parts come after the shared prefabs because they change them: CreateWorld sets
		// Follower's layer, and CreateStory adds the save slot's empty tag.
		CreateWorld();
		CreateStory();
		CreateMonsters();
		CreateItems();
		CreateScript();
		CreateServices();
		// Finish runs last, after every part has set its fields: it fills only the fields still
		// empty and clears the built list.
		Build.Finish();
	}
}
