/*
 * Shows one monster as a portrait sprite whose look and animation follow a selected flag.
 * SetMonster picks the sprite source and animation library, then calls UpdateAnimation;
 * SetSelected stores the flag, recolors the sprite and optional background, and refreshes the
 * animation once a monster is set. Awake must run before SetSelected, because the unselected
 * background color is scaled from the color captured there.
 */
using UnityEngine;

public class MonsterPortrait : MonoBehaviour
{
	[SerializeField]
	private tk2dClippedSprite sprite = null;
	[SerializeField]
	private tk2dSpriteAnimator animator = null;
	[SerializeField]
	private tk2dSlicedSprite background = null;

	public tk2dSpriteAnimator Animator
	{
		get
		{
			return animator;
		}
	}

	private bool isSelected;
	private Monster monster = null;

	private Color originalBackgroundColor;

	void Awake()
	{
		if (background != null)
		{
			originalBackgroundColor = background.color;
		}
	}

	void Start ()
	{
	}
	
	public void SetMonster(Monster monster)
	{
		this.monster = monster;
		if (monster == null)
		{
			return;
		}
		sprite.Shift = monster.Shift;
		// With a dedicated portrait animation, the first frame of its first valid clip is shown
		// from the shared portrait collection with a full clip rect; otherwise the monster's
		// current sprite and library are reused and cropped by Utils.SetPortraitRect.
		if (monster.PortraitAnimation != null)
		{
			sprite.SetSprite(Prefabs.Instance.MonsterPortraitCollection, monster.PortraitAnimation.GetComponent<tk2dSpriteAnimation>().FirstValidClip.GetFrame(0).spriteId);
			animator.Library = monster.PortraitAnimation.GetComponent<tk2dSpriteAnimation>();
			sprite.ClipRect = new Rect(0, 0, 1, 1);
			sprite.transform.localPosition = new Vector3(0, 0, -0.2f);
			sprite.FlipX = monster.Direction < 0;
		}
		else
		{
			sprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
			animator.Library = monster.Animator.Library;
			Utils.SetPortraitRect(sprite, monster.PortraitOffset, monster.Direction);
		}
		UpdateAnimation();
	}

	public void SetSelected(bool isSelected)
	{
		this.isSelected = isSelected;

		if (isSelected)
		{
			sprite.color = Color.gray;
			if (background != null)
			{
				background.color = originalBackgroundColor;
			}
		}
		else
		{
			// Selected sprites are tinted gray and unselected ones near black, while a background
			// drops to a quarter of each channel, e.g. (0.8, 0.4, 0.2) becomes (0.2, 0.1, 0.05)
			// with alpha 1.
			sprite.color = new Color(0.125f, 0.125f, 0.125f);
			if (background != null)
			{
				background.color = new Color(originalBackgroundColor.r * 0.25f, originalBackgroundColor.g * 0.25f, originalBackgroundColor.b * 0.25f);
			}
		}

		if (monster != null)
		{
			UpdateAnimation();
		}
	}

	/// <summary>
	/// forcePause stops the animator even while selected; only a selected, unpaused portrait plays
	/// "idle".
	/// </summary>
	public void UpdateAnimation(bool forcePause = false)
	{
		if (isSelected && !forcePause)
		{
			animator.Play("idle");
		}
		else
		{
			animator.Stop();
		}
	}
	
	void Update () {
	
	}
}
