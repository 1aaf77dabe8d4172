/*
 * Shows a dialogue box that types out its text letter by letter, with an NPC portrait and title,
 * placed either above the speaking NPC or at a fixed position. Open fills in player and rank
 * placeholders, measures the formatted text to set the box's target height, and chooses the
 * portrait; on the first line it also starts a cinematic. Update grows the box, follows the NPC,
 * reveals letters over time with pauses after sentence endings, and handles continue input or
 * auto-close. Close ends at once, or after a one-second fade when the narration background is
 * used; in both cases EndDialogue ends the cinematic.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class DialogueView : MonoBehaviour
{
	public tk2dClippedSprite PortraitSprite;
	public UnityEngine.GameObject Portrait;
	public tk2dTextMesh Title;
	public tk2dTextMesh Text;
	public float LettersPerSecond = 50f;
	public UIOpeningAnim OpeningAnim;
	public tk2dSlicedSprite Background;
	public tk2dSlicedSprite TextBackground;
	public UnityEngine.GameObject Header;
	public float BaseHeight;
	public float BaseTextboxHeight;
	public float HeaderOffset;
	public tk2dSlicedSprite NarrationBackground;

	protected NPC currentNpc;
	/// <summary>
	/// The full formatted text; Update shows only its first charsDisplayed characters.
	/// </summary>
	protected string currentText = string.Empty;

	protected float timeSinceStart;
	protected bool isConfirmed;
	protected DialogueDelegate confirmDelegate;
	protected int charsDisplayed;
	/// <summary>
	/// Number of sentence-ending marks revealed so far; each one delays the reveal by 0.6 seconds.
	/// </summary>
	protected int pauseEncountered;
	/// <summary>
	/// The box height animates from startTextHeight to targetTextHeight over the first 0.1 seconds
	/// of timeSinceStart.
	/// </summary>
	protected float startTextHeight;
	protected float targetTextHeight;
	protected Vector3 originPos;
	protected bool useNarrationBackground;
	protected float autoCloseTime;
	protected bool useNpcPos;
	protected Vector3 offset;
	protected Vector3 originTitlePos;

	public bool IsOpen { get; protected set; }

	public static DialogueView Instance
	{
		get { return UIController.Instance.Dialogue; }
	}

	protected void Awake()
	{
		this.originPos = this.transform.localPosition;
		this.originTitlePos = this.Title.transform.localPosition;
	}

	protected void Start()
	{
		this.gameObject.SetActive(false);
	}

	public void Open(NPC npc, string text, string title, DialogueDelegate confirmDelegate, bool useNarrationBackground = false, float autoCloseTime = 0f, bool useNpcPos = true, Vector3 offset = default(Vector3))
	{
		this.useNpcPos = useNpcPos;
		this.offset = offset;
		this.timeSinceStart = 0f;
		this.charsDisplayed = 0;
		this.pauseEncountered = 0;
		this.confirmDelegate = confirmDelegate;
		this.useNarrationBackground = useNarrationBackground;
		this.autoCloseTime = autoCloseTime;
		// Cancels a Close or EndDialogue timer left over from the previous line, so it cannot
		// close the new one.
		Timer.EndTimers(this.gameObject);

		this.isConfirmed = false;

		text = text.Replace("\r\n", string.Empty);

		text = text.Replace("{PlayerName}", PlayerController.Instance.PlayerName.Replace("^", "^^"));
		text = text.Replace("{Familiar}", PlayerController.Instance.GetFamiliarName().Replace("^", "^^"));

		EKeeperRank keeperRank = PlayerController.Instance.Rank.GetKeeperRank();
		text = text.Replace("{currentRank}", PlayerController.Instance.Rank.GetKeeperRankName(keeperRank));
		// Rank numbers shown to the player start at one: enum value 0 becomes "rank 1".
		text = text.Replace("{currentRankNr}", "rank " + (((int) keeperRank) + 1));
		text = text.Replace("{nextRank}", PlayerController.Instance.Rank.GetKeeperRankName(PlayerController.Instance.Rank.GetNextKeeperRank()));
		text = text.Replace("{championsRequired}", PlayerController.Instance.Rank.GetChampionsRequiredForNextRank().ToString());
		text = text.Replace("{championsDefeated}", ProgressManager.Instance.ChampionScores.Count.ToString());
		// With no familiar, the {FamiliarTypeName} placeholder is left in the text unchanged.
		if(PlayerController.Instance.Monsters.Familiar != null)
		{
			text = text.Replace("{FamiliarTypeName}", Utils.LocalizeString(PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().FamiliarTypeName));
		}

		this.currentText = this.Text.FormatText(text).Replace("\r\\n\n", "\r\n");
		
		Bounds size = this.Text.GetEstimatedMeshBoundsForString(this.currentText.Replace("{", string.Empty).Replace("}", string.Empty));
		// The previous target becomes the new starting height, so an open box animates from its
		// old size. When the box was closed, the start is reset to the target, so the box appears
		// at full height straight away.
		this.startTextHeight = this.targetTextHeight;
		// The height is at least 24, so even a short single line gets a box of that minimum size.
		this.targetTextHeight = Mathf.Max(size.size.y, 24f);

		this.Text.color = GameDefines.Gray;
		this.Background.GetComponent<MeshRenderer>().enabled = !this.useNarrationBackground;
		this.Header.SetActive(!this.useNarrationBackground);
		this.TextBackground.GetComponent<MeshRenderer>().enabled = !this.useNarrationBackground;
		this.NarrationBackground.gameObject.SetActive(this.useNarrationBackground);
		if(this.useNarrationBackground)
		{
			ColorTween.StartTween(this.NarrationBackground.gameObject, GameDefines.BlackZeroA, new Color(0.0f, 0.0f, 0.0f, 0.75f), 0.5f);
		}
		if(!this.IsOpen)
		{
			this.startTextHeight = this.targetTextHeight;
		}
		this.UpdateBackgroundSize();

		// The portrait and title are rebuilt only when the speaker changes; lines in a row from
		// the same NPC keep them.
		if(this.currentNpc != npc && npc != null)
		{
			this.Portrait.SetActive(true);
			// A follower NPC is shown with the player's familiar sprite and animation, facing the
			// same way as the follower.
			if(npc.GetComponent<PlayerFollower>() != null)
			{
				this.PortraitSprite.SetSprite(PlayerController.Instance.Monsters.Familiar.Sprite.Collection, PlayerController.Instance.Monsters.Familiar.Sprite.spriteId);
				Utils.SetPortraitRect(this.PortraitSprite, PlayerController.Instance.Monsters.Familiar.PortraitOffset, PlayerController.Instance.Follower.Direction);
				this.Portrait.GetComponent<MonsterPortrait>().Animator.Library = PlayerController.Instance.Monsters.Familiar.Animator.Library;
				this.Portrait.GetComponent<MonsterPortrait>().Animator.Play("idle");
			}
			else
			{
				this.PortraitSprite.SetSprite(npc.GetComponent<tk2dBaseSprite>().Collection, npc.GetComponent<tk2dBaseSprite>().spriteId);
				Utils.SetPortraitRect(this.PortraitSprite, npc.PortraitOffset, npc.transform.localScale.x);
				if(npc.GetComponent<tk2dSpriteAnimator>() != null && npc.GetComponent<tk2dSpriteAnimator>().GetClipByName("idle") != null)
				{
					this.Portrait.GetComponent<MonsterPortrait>().Animator.Library = npc.GetComponent<tk2dSpriteAnimator>().Library;
					this.Portrait.GetComponent<MonsterPortrait>().Animator.Play("idle");
				}
				else
				{
					this.Portrait.GetComponent<MonsterPortrait>().Animator.Stop();
				}
			}
			// A non-empty title passed in overrides the NPC's name.
			if(title != null && title != string.Empty)
			{
				this.Title.text = title;
			}
			else
			{
				this.Title.text = npc.GetName();
			}
		}
		this.UpdateTextboxPos(npc, offset);

		// The opening animation plays again for a new speaker and for every line that has no NPC.
		if(this.currentNpc != npc || npc == null)
		{
			this.OpeningAnim.Open(true);
		}

		this.currentNpc = npc;
		// Without an NPC the portrait is hidden, the title moves 36 units left and the box goes
		// back to its original position.
		if(this.currentNpc == null)
		{
			this.Title.text = title;
			this.Title.transform.localPosition = this.originTitlePos + Vector3.left * 36f;
			this.Portrait.SetActive(false);
			this.transform.localPosition = this.originPos;
		}
		else
		{
			this.Title.transform.localPosition = this.originTitlePos;
		}

		// The cinematic starts only when the box is not already open; EndDialogue ends it once.
		if(!this.IsOpen)
		{
			GameStateManager.Instance.StartCinematic(this, false);
		}
		this.IsOpen = true;
	}

	protected void UpdateTextboxPos(NPC npc, Vector3 offset)
	{
		// The fixed position is used when there is no NPC, the NPC is a prefab, combat is running,
		// or the caller passed useNpcPos false.
		if(npc == null || Utils.IsPrefab(npc.gameObject) || GameStateManager.Instance.IsCombat() || !this.useNpcPos)
		{
			this.transform.localPosition = this.originPos + offset;
			this.OpeningAnim.OriginalRootPos = this.transform.localPosition;
		}
		else
		{
			Vector2 talkingHeadSize;
			Monster monster = npc.GetComponent<Monster>();
			if(monster != null)
			{
				talkingHeadSize = monster.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;
			}
			else
			{
				talkingHeadSize = npc.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;
			}
			Vector3 diff = npc.transform.position - CameraController.Instance.transform.position;
			// The box sits above the NPC relative to the camera. With a box height of 60 and a
			// sprite height of 32, y = diff.y + 30 + 16 + 4 = diff.y + 50.
			this.transform.localPosition = new Vector3(Mathf.RoundToInt(diff.x), Mathf.RoundToInt(diff.y + this.Background.dimensions.y / 2f + talkingHeadSize.y / 2f + 4f), this.transform.localPosition.z) + offset;
			// Clamps x so the box edges stay between -232 and 232. A box 200 wide can have x from
			// -132 to 132.
			this.transform.localPosition = this.transform.localPosition.VectorChangeX(Mathf.Clamp(this.transform.localPosition.x, -232f + this.Background.dimensions.x / 2f, 232f - this.Background.dimensions.x / 2f));
			this.OpeningAnim.OriginalRootPos = this.transform.localPosition;
		}
	}

	public void Close()
	{
		// With the narration background, the text and background fade out and a timer calls
		// EndDialogue after one second; otherwise the box closes and ends immediately.
		if(this.useNarrationBackground)
		{
			ColorTween.StartTween(this.NarrationBackground.gameObject, new Color(0.0f, 0.0f, 0.0f, 0.75f), GameDefines.BlackZeroA, 1.0f);
			ColorTween.StartTween(this.Text.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 1.0f);
			Timer.StartTimer(this.gameObject, 1.0f, EndDialogue, false);
		}
		else
		{
			this.OpeningAnim.Close(false);
			EndDialogue();
		}
		this.IsOpen = false;
		this.isConfirmed = false;
	}

	protected void EndDialogue()
	{
		GameStateManager.Instance.EndCinematic(this);
		currentNpc = null;
		// The confirm delegate runs here only for narration; for normal boxes, Update calls it
		// when the player continues.
		if(this.confirmDelegate != null && this.useNarrationBackground)
		{
			this.confirmDelegate();
			this.confirmDelegate = null;
		}
	}

	protected void UpdateBackgroundSize()
	{
		// Mathf.Lerp clamps its factor, so after 0.1 seconds the height stays at the target. With
		// start 24 and target 48, at 0.05 seconds the height is 36.
		float targetHeight = Mathf.Lerp(startTextHeight, targetTextHeight, timeSinceStart * 10f);
		this.Background.dimensions = new Vector2(this.Background.dimensions.x, targetHeight + this.BaseHeight);
		this.TextBackground.dimensions = new Vector2(this.TextBackground.dimensions.x, targetHeight + this.BaseTextboxHeight);
		this.Header.transform.localPosition = this.Header.transform.localPosition.VectorChangeY(targetHeight / 2f + this.HeaderOffset);
		this.Text.transform.localPosition = this.Text.transform.localPosition.VectorChangeY(targetHeight / 2f);
	}

	protected void Update()
	{
		if(this.IsOpen && !this.isConfirmed)
		{
			this.timeSinceStart += Time.deltaTime;
			this.UpdateBackgroundSize();
			this.UpdateTextboxPos(this.currentNpc, this.offset);

			// Narration waits 0.5 seconds before the first letter appears; normal boxes wait 0.2
			// seconds.
			float startDelay = this.useNarrationBackground ? 0.5f : 0.2f;
			// Max stops the count from going down when a newly found pause adds delay. At 50
			// letters per second, at time 1.0 with a 0.2 start delay and one pause, (1.0 - 0.2 -
			// 0.6) * 50 = 10 letters.
			this.charsDisplayed = (int)Mathf.Max(this.charsDisplayed, (this.timeSinceStart - startDelay - 0.6f * this.pauseEncountered) * this.LettersPerSecond);
			this.charsDisplayed = Mathf.Min(this.charsDisplayed, this.currentText.Length);
			string intermediateText = this.currentText.Substring(0, this.charsDisplayed);
			intermediateText = GameDefines.ReplaceTextHighlights(intermediateText);
			this.Text.text = intermediateText;

			// Each revealed '.', '?' or '!' counts as one pause. The regex removes a '!' that is
			// directly followed by a word character, so it adds no pause.
			this.pauseEncountered = this.Text.text.Count(f => f == '.') + this.Text.text.Count(f => f == '?') + this.Text.text.Count(f => f == '!') - Regex.Matches(this.Text.text, @"\b?!\b").Count;
			// A '?' whose next hidden character is '!' is not counted yet, so the reveal does not
			// pause between the two marks.
			if(this.Text.text.Length > 0 && this.Text.text[this.Text.text.Length - 1] == '?' && this.currentText.Length > this.Text.text.Length && this.currentText[this.Text.text.Length] == '!')
			{
				this.pauseEncountered--;
			}

			if(this.autoCloseTime > 0f)
			{
				if(timeSinceStart > this.autoCloseTime)
				{
					// On auto-close, a narration delegate is left for EndDialogue to run.
					// Otherwise the delegate is cleared, Close runs, and then the delegate is
					// called.
					DialogueDelegate func = this.useNarrationBackground ? null : this.confirmDelegate;
					if(func != null)
					{
						this.confirmDelegate = null;
					}
					this.Close();
					if(func != null)
					{
						func();
					}
				}
			}
			else if(InputController.Instance.GetContinueDown())
			{
				if(this.charsDisplayed >= this.currentText.Length)
				{
					Timer.StartTimer(this.gameObject, 0.05f, Close, false);
					// isConfirmed stops all Update work during the 0.05-second wait before Close.
					this.isConfirmed = true;
					SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
					// The field is cleared before the delegate runs. If the delegate opens a new
					// line, Open cancels the scheduled Close, resets isConfirmed and sets the new
					// line's own delegate.
					if(this.confirmDelegate != null && !this.useNarrationBackground)
					{
						DialogueDelegate func = this.confirmDelegate;
						this.confirmDelegate = null;
						func();
					}
				}
				else
				{
					// Sets the time to 10 seconds. At 50 letters per second with no pauses, the
					// next frame shows up to 490 characters.
					this.timeSinceStart = 10f;
				}
			}
		}
	}

	/// <summary>
	/// Parameterless callback that runs when the player confirms a line or, for narration, after
	/// the fade ends.
	/// </summary>
	public delegate void DialogueDelegate();
}
