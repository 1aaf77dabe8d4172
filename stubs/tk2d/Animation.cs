// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimation, tk2dSpriteAnimationClip,
// tk2dSpriteAnimationFrame): clips play over Time.deltaTime at their frame rate, set the frame's sprite on the sprite beside the
// animator, and a clip that doesn't loop stops at its end and fires AnimationCompleted. A clip name the library lacks plays as a
// clip of no frames, which completes at the next Update.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		Once,
		PingPong,
		RandomLoop,
		LoopSection
	}

	public string name = string.Empty;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;

	public tk2dSpriteAnimationFrame GetFrame(int frame)
	{
		return frames[frame];
	}

	internal bool Empty { get { return frames == null || frames.Length == 0; } }

	internal bool Loops { get { return wrapMode != WrapMode.Once; } }
}

// A library of clips, on its own object (a prefab) or beside the animator.
public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	// null when the library has no clip of that name.
	public tk2dSpriteAnimationClip GetClipByName(string clipName)
	{
		if (clips != null)
			foreach (tk2dSpriteAnimationClip clip in clips)
				if (clip != null && clip.name == clipName) return clip;
		return null;
	}

	// The first clip that has frames.
	public tk2dSpriteAnimationClip FirstValidClip
	{
		get
		{
			if (clips != null)
				foreach (tk2dSpriteAnimationClip clip in clips)
					if (clip != null && !clip.Empty) return clip;
			return null;
		}
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField] tk2dSpriteAnimation library;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	[NonSerialized] tk2dSpriteAnimationClip currentClip;
	[NonSerialized] float clipTime;
	[NonSerialized] int currentFrame;
	[NonSerialized] bool playing, paused;
	// Stand-ins for the clips the library lacks, one per name, so that the same name is the same clip.
	[NonSerialized] Dictionary<string, tk2dSpriteAnimationClip> missing;

	public tk2dSpriteAnimation Library
	{
		get { return library; }
		set { library = value; }
	}

	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }

	public int CurrentFrame { get { return currentFrame; } }

	// True from Play until Stop or the end of a clip that doesn't loop, paused or not.
	public bool Playing { get { return playing; } }

	public tk2dSpriteAnimationClip GetClipByName(string clipName)
	{
		return library != null ? library.GetClipByName(clipName) : null;
	}

	public bool IsPlaying(string clipName)
	{
		return playing && currentClip != null && currentClip.name == clipName;
	}

	// Playing the clip that is already playing goes on with it; anything else starts from the first frame.
	public void Play(string clipName) { Play(Resolve(clipName)); }

	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null) return;
		if (playing && clip == currentClip) return;
		PlayFrom(clip, 0f);
	}

	public void PlayFrom(string clipName, float clipStartTime) { PlayFrom(Resolve(clipName), clipStartTime); }

	void PlayFrom(tk2dSpriteAnimationClip clip, float clipStartTime)
	{
		if (clip == null) return;
		currentClip = clip;
		clipTime = Math.Max(0f, clipStartTime) * Math.Max(0f, clip.fps);
		playing = true;
		paused = false;
		currentFrame = -1;
		if (clip.Empty) currentFrame = 0;
		else ShowFrame(FrameAt(clip, clipTime));
	}

	public void PlayFromFrame(int frame)
	{
		tk2dSpriteAnimationClip clip = currentClip;
		if (clip == null && library != null) clip = library.FirstValidClip;
		PlayFromFrame(clip, frame);
	}

	public void PlayFromFrame(string clipName, int frame) { PlayFromFrame(Resolve(clipName), frame); }

	public void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
	{
		if (clip == null) return;
		float fps = clip.fps > 0f ? clip.fps : 1f;
		PlayFrom(clip, (frame + 0.001f) / fps);
	}

	public void Stop()
	{
		playing = false;
		paused = false;
	}

	public void Pause() { paused = true; }

	public void Resume() { paused = false; }

	// Shows that frame of the current clip and goes on from there.
	public void SetFrame(int frame)
	{
		if (currentClip == null || currentClip.Empty) return;
		int last = currentClip.frames.Length - 1;
		frame = frame < 0 ? 0 : frame > last ? last : frame;
		clipTime = frame + 0.001f;
		ShowFrame(frame);
	}

	void Update()
	{
		if (!playing || paused || currentClip == null) return;
		tk2dSpriteAnimationClip clip = currentClip;
		if (clip.Empty)
		{
			Complete(clip);
			return;
		}
		clipTime += Time.deltaTime * Math.Max(0f, clip.fps);
		if (!clip.Loops && clipTime >= clip.frames.Length)
		{
			ShowFrame(clip.frames.Length - 1);
			Complete(clip);
			return;
		}
		ShowFrame(FrameAt(clip, clipTime));
	}

	void Complete(tk2dSpriteAnimationClip clip)
	{
		playing = false;
		if (AnimationCompleted != null) AnimationCompleted(this, clip);
	}

	static int FrameAt(tk2dSpriteAnimationClip clip, float time)
	{
		int n = clip.frames.Length, t = (int)time;
		switch (clip.wrapMode)
		{
		case tk2dSpriteAnimationClip.WrapMode.Loop:
		case tk2dSpriteAnimationClip.WrapMode.LoopSection:
		case tk2dSpriteAnimationClip.WrapMode.RandomLoop:
			return t % n;
		case tk2dSpriteAnimationClip.WrapMode.PingPong:
			if (n == 1) return 0;
			int p = t % (2 * n - 2);
			return p < n ? p : 2 * n - 2 - p;
		default:
			return t < n ? t : n - 1;
		}
	}

	void ShowFrame(int frame)
	{
		if (frame == currentFrame) return;
		currentFrame = frame;
		tk2dSpriteAnimationFrame f = currentClip.frames[frame];
		if (f == null || f.spriteCollection == null) return;
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null) sprite.SetSprite(f.spriteCollection, f.spriteId);
	}

	tk2dSpriteAnimationClip Resolve(string clipName)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(clipName);
		if (clip != null) return clip;
		if (missing == null) missing = new Dictionary<string, tk2dSpriteAnimationClip>();
		if (!missing.TryGetValue(clipName ?? string.Empty, out clip))
		{
			clip = new tk2dSpriteAnimationClip { name = clipName, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once };
			missing[clipName ?? string.Empty] = clip;
		}
		return clip;
	}
}
