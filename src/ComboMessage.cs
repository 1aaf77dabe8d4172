/*
 * Shows a combo banner with the combo count, an action word and a damage bonus of five percent per
 * combo step. ShowMessage picks a side from the battle direction and whose turn it is, aligns and
 * mirrors both texts, tweens the banner in from one background width further out over 0.1 s and
 * schedules Hide after 3 s; Hide tweens it back out. originPos, saved in Awake, and direction are
 * shared by both calls, so Hide relies on a prior ShowMessage.
 */
using UnityEngine;

public class ComboMessage : MonoBehaviour
{

	public enum ComboType
	{
		Damage,
		Heal,
		Buffs,
		Shield,
		RemoveDebuff
	}

	public tk2dTextMesh Title = null;
	public tk2dTextMesh Info = null;
	public tk2dSlicedSprite Background = null;

	protected Vector3 originPos;

	protected int direction;

	protected void Awake()
	{
		originPos = transform.localPosition;
	}
    protected void Start()
    {
		gameObject.SetActive(false);
    }

    public void ShowMessage(int comboCount, ComboType type)
	{
		// The battle direction is flipped on the enemy turn; a resulting 1 anchors the texts left
		// and places the banner at negative x.
		direction = CombatController.Instance.Direction;
		if (!CombatController.Instance.IsPlayerTurn)
			direction *= -1;

		gameObject.SetActive(true);
		Title.text = comboCount + " " + GameDefines.FormatTextAsInfo(GetTitleByType(comboCount, type)) + "!";
		// The bonus is five percent per combo step, so a count of 4 shows "+ 20%".
		Info.text = Utils.LOCA("Damage", ELoca.UI) + " + " + GameDefines.FormatTextAsInfo((comboCount*5) + "%");

		if (direction==1)
        {
			// move to left
			Title.anchor = TextAnchor.MiddleLeft;
			Info.anchor = TextAnchor.MiddleLeft;
		}
		else
        {
			// move to right
			Title.anchor = TextAnchor.MiddleRight;
			Info.anchor = TextAnchor.MiddleRight;
		}

		Title.transform.localPosition = Utils.VectorChangeX(Title.transform.localPosition, direction * -Mathf.Abs(Title.transform.localPosition.x));
		Info.transform.localPosition = Utils.VectorChangeX(Info.transform.localPosition, direction * -Mathf.Abs(Info.transform.localPosition.x));

		// Only the magnitude is kept so the banner is re-placed each call: with direction 1 a
		// stored x of 50 becomes -50 and the tween starts at -50 minus the background width,
		// further out on that side.
		originPos.x = Mathf.Abs(originPos.x) * -direction;

		Vector3 startPos = originPos;
		startPos.x += Background.dimensions.x*-direction;
		PositionTween.StartTween(gameObject, startPos, originPos, 0.1f);
		Timer.StartTimer(gameObject, 3.0f, Hide);
	}

	public void Hide()
	{
		Vector3 endPos = originPos;
		endPos.x += Background.dimensions.x * -direction;
		PositionTween.StartTween(gameObject, originPos, endPos, 0.1f);
	}

	protected string GetTitleByType(int comboCount, ComboType type)
	{
		// Counts above 1 get localized plural words; a count of 1 or less gets plain singular
		// strings, and an unmatched type falls through to an empty string.
		if (comboCount > 1)
		{
			switch (type)
			{
				case ComboType.Damage:
					return Utils.LOCA("Hits", ELoca.UI);
				case ComboType.Heal:
					return Utils.LOCA("Heals", ELoca.UI);
				case ComboType.Buffs:
					return Utils.LOCA("Buffs", ELoca.UI);
				case ComboType.Shield:
					return Utils.LOCA("Shields", ELoca.UI);
				case ComboType.RemoveDebuff:
					return Utils.LOCA("Debuffs removed", ELoca.UI);
			}
		}
		else
		{
			switch (type)
			{
				case ComboType.Damage:
					return "Hit";
				case ComboType.Heal:
					return "Heal";
				case ComboType.Buffs:
					return "Buff";
				case ComboType.Shield:
					return "Shield";
				case ComboType.RemoveDebuff:
					return "Debuff removed";
			}
		}
		return string.Empty;
	}

}
