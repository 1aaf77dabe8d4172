using System.Collections.Generic;
using UnityEngine;

// The world's prefabs: the hero's art and clips, the landing dust, the minimap cell view.
public static partial class Assets
{
	public static tk2dSpriteCollectionData HeroArt;
	public static GameObject HeroClips;
	public static GameObject LandingDust;
	public static GameObject MinimapTile;
	public static tk2dSpriteCollectionData ThingArt;
	public static GameObject ThingClips;
	public static GameObject Crumble;

	static partial void CreateWorld()
	{
		Maps.Reset();

		// The hero is 16 x 24 units; its collider (set in Scenes.World) is as tall, so its feet are half the sprite height below it.
		HeroArt = Art("Hero", new Vector2(16f, 24f), "hero");
		HeroClips = Clips("HeroClips", HeroArt, new[] { "idle", "walk", "swim", "falling" }, new[] { "jump", "startFalling", "landing", "order" });

		Follower.layer = Maps.PlayerLayer;

		LandingDust = Build.Prefab("LandingDust", typeof(ParticleSystem), typeof(ParticleAutoDestroyer));
		ParticleSystem.MainModule main = LandingDust.GetComponent<ParticleSystem>().main;
		main.loop = false;
		main.duration = 0.3f;

		// The things in the maps (chests, levers, switches, platforms) share one blank tile-sized art and its clips.
		ThingArt = Art("Things", new Vector2(16f, 16f), "thing");
		ThingClips = Clips("ThingClips", ThingArt, new[] { "idle" }, new[] { "opening", "PullLeft", "PullRight", "pushed", "break" });
		Crumble = Build.Prefab("Crumble", typeof(AnimElement));
		Crumble.GetComponent<AnimElement>().Duration = 0.3f;

		MinimapTile = Build.Prefab("MinimapTile", typeof(MinimapTileView));
		MinimapTileView tile = MinimapTile.GetComponent<MinimapTileView>();
		tile.Background = Build.Add<tk2dTiledSprite>("Background", MinimapTile.transform);
		tile.Background.dimensions = new Vector2(8f, 8f);
		tile.InnerSprite = Build.Add<tk2dTiledSprite>("Inner", MinimapTile.transform);
		tile.Teleporter = Build.Obj("Teleporter", MinimapTile.transform);
		tile.Icon = Build.Add<tk2dSprite>("Icon", MinimapTile.transform);
		tile.Doors = Build.Many<tk2dTiledSprite>(4, "Door", MinimapTile.transform);
	}

	// A sprite collection of blank sprites of one size, the first named sprites[0].
	public static tk2dSpriteCollectionData Art(string name, Vector2 size, params string[] sprites)
	{
		tk2dSpriteCollectionData art = ScriptableObject.CreateInstance<tk2dSpriteCollectionData>();
		art.name = name;
		art.spriteDefinitions = new tk2dSpriteDefinition[sprites.Length];
		for (int i = 0; i < sprites.Length; i++)
		{
			Vector3[] bounds = { Vector3.zero, new Vector3(size.x, size.y, 0f) };
			art.spriteDefinitions[i] = new tk2dSpriteDefinition { name = sprites[i], boundsData = bounds, untrimmedBoundsData = bounds };
		}
		return art;
	}

	// A clip library (prefab) of the art's first sprite: looping clips of one frame and clips that play 3 frames at 20 fps once.
	public static GameObject Clips(string name, tk2dSpriteCollectionData art, string[] loops, string[] once)
	{
		GameObject go = Build.Prefab(name, typeof(tk2dSpriteAnimation));
		List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
		foreach (string clip in loops)
			clips.Add(Clip(clip, art, 1, tk2dSpriteAnimationClip.WrapMode.Loop));
		foreach (string clip in once)
			clips.Add(Clip(clip, art, 3, tk2dSpriteAnimationClip.WrapMode.Once));
		go.GetComponent<tk2dSpriteAnimation>().clips = clips.ToArray();
		return go;
	}

	static tk2dSpriteAnimationClip Clip(string name, tk2dSpriteCollectionData art, int frames, tk2dSpriteAnimationClip.WrapMode mode)
	{
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = name, fps = 20f, wrapMode = mode };
		clip.frames = new tk2dSpriteAnimationFrame[frames];
		for (int i = 0; i < frames; i++)
			clip.frames[i] = new tk2dSpriteAnimationFrame { spriteCollection = art, spriteId = 0 };
		return clip;
	}
}
