/*
 * Shows one monster's card in the start-of-combat lineup, mirrored for the side given by
 * direction, and tracks whether it has been picked and in which order. SetMonster fills the card
 * and flips its child elements to the matching side. It then grows the card from zero height while
 * sliding it in from 205 units beyond its resting spot, and Close slides it back out. SetSelected
 * writes the pick number, recolours the card, and tells the ColorTweenOverwriter the new base
 * colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterStartCombatSummary : MonoBehaviour {

	public tk2dSprite MonsterSprite;
	public tk2dSprite Background;
	public tk2dSpriteAnimator MonsterAnimator;
	public ElementView ElementView;
	public tk2dTextMesh Name;
	public tk2dTextMesh Level;
	public tk2dTextMesh Order;
	public GameObject Root;
	public MenuListItem MenuItem;
	public tk2dSprite ConfirmOverlay;
	public Color ActiveBackgroundColor;
	public Color InactiveBackgroundColor;
	public Monster Monster
	{
		get;
		protected set;
	}

	public int SelectedMonsterIndex
	{
		get;
		protected set;
	}

	public float ElementOffsetNormal;
	public float ElementOffsetMirrored;

	protected Vector3 originPosition;

	protected MonsterVisuals monsterVisuals;

	protected ColorTweenOverwriter overwriter;

	protected int direction;
	protected List<tk2dSprite> skills = new List<tk2dSprite>();

	// Use this for initialization
	void Awake ()
	{
		originPosition = transform.localPosition;
		// A MonsterVisuals is added to the sprite's object at runtime, so each card has its own
		// instance.
		monsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
		overwriter = GetComponent<ColorTweenOverwriter>();
	}

	// Update is called once per frame
	void Update ()
	{

	}

	public void SetMonster (Monster monster, float delay, int direction)
	{
		// A null monster hides Root, but the background flip and the slide-in below still run, so
		// an empty slot still animates in.
		Root.SetActive(monster != null);
		this.direction = direction;
		Monster = monster;
		if (monster != null)
		{
			MonsterSprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
			MonsterAnimator.Library = monster.Animator.Library;
			// The animation starts from a frame equal to the monster's index among the enemies, so
			// neighbouring cards show different frames. A monster that is not in that list gives
			// -1.
			MonsterAnimator.PlayFromFrame("idle", CombatController.Instance.Enemies.IndexOf(monster));
			ElementView.SetMonster(monster, direction);
			Name.text = monster.GetName();
			Level.text = "Lvl " + monster.Level;

			monsterVisuals.Init(Monster, MonsterAnimator, true);

			ConfirmOverlay.FlipX = direction == -1;
			// Each child's x is set to its absolute value times direction, so repeated calls land
			// on the same side instead of flipping back and forth.
			MonsterSprite.transform.localPosition = Utils.VectorChangeX(MonsterSprite.transform.localPosition, Mathf.Abs(MonsterSprite.transform.localPosition.x) * direction);
			MenuItem.boundingSprite.transform.localPosition = Utils.VectorChangeX(MenuItem.boundingSprite.transform.localPosition, Mathf.Abs(MenuItem.boundingSprite.transform.localPosition.x) * direction);
			Name.transform.localPosition = Utils.VectorChangeX(Name.transform.localPosition, Mathf.Abs(Name.transform.localPosition.x) * direction);
			Order.transform.localPosition = Utils.VectorChangeX(Order.transform.localPosition, Mathf.Abs(Order.transform.localPosition.x) * direction);
			Level.transform.localPosition = Utils.VectorChangeX(Level.transform.localPosition, Mathf.Abs(Level.transform.localPosition.x) * direction);
			ElementView.transform.localPosition = Utils.VectorChangeX(ElementView.transform.localPosition, direction > 0 ? ElementOffsetNormal : ElementOffsetMirrored);
			foreach (var skill in skills)
			{
				skill.gameObject.SetActive(false);
			}

			MonsterSprite.transform.localScale = Utils.VectorChangeX(MonsterSprite.transform.localScale, direction);
		}
		Background.FlipX = direction == -1;

		Vector3 backgroundOffsetLeft = originPosition;
		Vector3 backgroundOffsetRight = originPosition;
		// For example, an origin x of -300 with direction 1 gives a start x of -505 and a resting
		// x of -300. Direction -1 gives 505 and 300.
		backgroundOffsetLeft.x = Mathf.Abs(backgroundOffsetLeft.x) + 205;
		backgroundOffsetLeft.x *= -direction;
		backgroundOffsetRight.x = Mathf.Abs(backgroundOffsetRight.x);
		backgroundOffsetRight.x *= -direction;

		Vector2 originSize = new Vector2(1, 0);
		// The card starts squashed to zero height and is tweened to full scale after delay, at the
		// same time as the slide.
		transform.localScale = originSize;
		transform.localPosition = backgroundOffsetLeft;
		ScaleTween.StartTween(gameObject, originSize, Vector2.one, 0.2f, ScaleTween.Type.Linear, delay);
		PositionTween.StartTween(gameObject, backgroundOffsetLeft, backgroundOffsetRight, 0.2f, PositionTween.Type.Decelerated, delay);
	}

	public void Close ()
	{
		Vector3 backgroundOffsetLeft = originPosition;
		Vector3 backgroundOffsetRight = originPosition;
		backgroundOffsetLeft.x = Mathf.Abs(backgroundOffsetLeft.x) + 205;
		backgroundOffsetLeft.x *= -direction;
		backgroundOffsetRight.x = Mathf.Abs(backgroundOffsetRight.x);
		backgroundOffsetRight.x *= -direction;

		// The same two points are rebuilt from the direction stored by the last SetMonster, and
		// the slide runs in reverse.
		PositionTween.StartTween(gameObject, backgroundOffsetRight, backgroundOffsetLeft, 0.1f, PositionTween.Type.Linear, 0);
		monsterVisuals.Disable();
	}

	public void SetSelected (int index)
	{
		SelectedMonsterIndex = index;
		if (Monster != null)
		{
			if (index >= 0)
			{
				Order.text = (SelectedMonsterIndex + 1).ToString();
			}
			else
			{
				// A negative index means the monster is not picked, so the order label is left
				// empty.
				Order.text = string.Empty;
			}
		}

		UpdateVisuals();
	}


	private void UpdateVisuals ()
	{
		Color spriteColor = SelectedMonsterIndex >= 0 ? Color.gray : new Color(0.35f, 0.35f, 0.35f);
		MonsterSprite.color = spriteColor;
		Name.color = spriteColor;
		Level.color = spriteColor;


		if (SelectedMonsterIndex >= 0)
		{
			ElementView.SetHighlighted(true);
			Background.color = ActiveBackgroundColor;
		}
		else
		{
			ElementView.SetHighlighted(false);
			Background.color = InactiveBackgroundColor;
		}

		overwriter.UpdateOriginColor();
	}
}
