/*
 * Places a popup panel above a chosen monster, with an arrow pointing at it, and fills it with the
 * monster's level, name, health, mana, and element weaknesses and resistances. Awake records the
 * starting layout of the panel and its background, so each ShowMonsterInfo can work from those
 * values; Start then hides the panel. The first show after Hide slides the panel in from the side
 * set by the combat direction. Later shows move it straight to the new spot. Hide slides it back
 * out and clears the monster.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterInfo : MonoBehaviour {

	public tk2dTiledSprite Background;
	public BaseStatsView Stats;
	public MonsterPortrait MonsterPortrait;
	public tk2dTextMesh Headline;
	public tk2dTextMesh Health;
	public tk2dTextMesh Mana;
	public List<ResistView> Weaknesses;
	public List<ResistView> Resistances;
	public tk2dSprite Arrow;
	public float SkillSpacing = 15;
	public float OffsetAboveMonster = 32;
	
	protected Monster monster;
	private Vector3 originPos;
	private Vector2 originalBackgroundSize;
	private Vector2 originalBackgroundPosition;

	private List<SkillMenuItem> skills = new List<SkillMenuItem>();

	public void ShowMonsterInfo (Monster monster)
	{
		gameObject.SetActive(true);
		float xOffset = 0;
		Vector3 pos = originPos;
		pos.x = Mathf.Abs(pos.x) * GameController.Instance.Combat.Direction;
		Vector3 localCamPosition = monster.transform.position - CameraController.Instance.transform.position;
		pos.y = Mathf.RoundToInt(localCamPosition.y + OffsetAboveMonster + (monster.Sprite.GetUntrimmedBounds().extents.y + Background.dimensions.y) / 2);
		float arrowXOffset = Mathf.RoundToInt(localCamPosition.x - pos.x);
		// xOffset is zero or negative. For example, pos.x 120 and arrowXOffset 90 give min(0,
		// 120-90-50) = -20. With direction 1, the panel then moves in to 100 and the arrow moves
		// out to 110, so the arrow still lands on the monster at 210.
		xOffset = Mathf.Min(0, Mathf.Abs(pos.x) - Mathf.Abs(arrowXOffset) - 50);
		pos.x += xOffset * GameController.Instance.Combat.Direction;
		arrowXOffset -= xOffset * GameController.Instance.Combat.Direction;

		float arrowYOffet = Mathf.RoundToInt((-Background.dimensions.y - Arrow.GetUntrimmedBounds().size.y) / 2);

		Arrow.transform.localPosition = new Vector3(arrowXOffset, arrowYOffet, 0);

		if (this.monster == null)
		{
			Vector3 initialPosition = pos;

			// This only happens on the first show. The background grows by -xOffset and shifts by
			// half of that, so it still reaches its outer edge after the panel is pulled in.
			Background.dimensions = new Vector2(originalBackgroundSize.x - xOffset, Background.dimensions.y);
			Background.transform.localPosition = Utils.VectorChangeX(Background.transform.localPosition, originalBackgroundPosition.x - (xOffset / 2f * GameController.Instance.Combat.Direction));

			initialPosition.x += Background.dimensions.x * GameController.Instance.Combat.Direction;
			PositionTween.StartTween(gameObject, initialPosition, pos, 0.1f, PositionTween.Type.Linear, 0);
		}
		else
		{
			transform.localPosition = pos;
		}
		
		UpdateMonsterInfo(monster);
		// The monster is stored after the update, so that the null check above can tell whether
		// the panel was hidden.
		this.monster = monster;
	}

	protected void UpdateMonsterInfo (Monster monster)
	{
		Stats.DisplayBaseStats(monster);
		MonsterPortrait.SetMonster(monster);
		MonsterPortrait.SetSelected(true);

		Headline.text = "Lvl " + GameDefines.FormatTextAsInfo(monster.Level.ToString()) + " " + monster.GetName();
		Health.text = GameDefines.FormatTextAsGreen(monster.CurrentHealth.ToString()) + "/" + monster.MaxHealth;
		Mana.text = GameDefines.FormatTextAsMana(monster.CurrentMana.ToString()) + "/" + monster.MaxMana;

		foreach (SkillMenuItem skill in skills)
		{
			skill.SetSkill(null);
		}

		int resistanceCount = 0;
		int weaknessCount = 0;
		// Each PassiveElementModifier with a positive Modifier fills the next Weaknesses slot, and
		// every other one fills the next Resistances slot. Each list must hold at least as many
		// slots as there are passives of its kind.
		foreach (var skill in monster.SkillManager.Passives)
		{
			PassiveElementModifier ele = skill as PassiveElementModifier;
			if (ele != null)
			{
				if (ele.Modifier > 0)
				{
					Weaknesses[weaknessCount].SetElement(ele);
					Weaknesses[weaknessCount].gameObject.SetActive(true);
					weaknessCount++;
				}
				else
				{
					Resistances[resistanceCount].SetElement(ele);
					Resistances[resistanceCount].gameObject.SetActive(true);
					resistanceCount++;
				}
			}

		}

		// Unused slots are hidden, so entries from a monster shown earlier don't stay on screen.
		for (int i = weaknessCount; i < Weaknesses.Count; i++)
		{
			Weaknesses[i].gameObject.SetActive(false);
		}

		for (int i = resistanceCount; i < Resistances.Count; i++)
		{
			Resistances[i].gameObject.SetActive(false);
		}

	}

	public void Hide ()
	{
		if (monster != null)
		{
			Vector3 end = transform.localPosition;
			end.x += Background.dimensions.x * GameController.Instance.Combat.Direction;
			PositionTween.StartTween(gameObject, transform.localPosition, end, 0.1f, PositionTween.Type.Linear, 0);
			monster = null;
		}
	}

	// Use this for initialization
	void Awake () {
		originPos = transform.localPosition;
		originalBackgroundSize = Background.dimensions;
		originalBackgroundPosition = Background.transform.localPosition;
	}

	void Start ()
	{
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
