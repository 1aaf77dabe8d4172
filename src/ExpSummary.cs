/*
 * Shows one party monster on the exp screen: sprite playing its idle animation, level, current and
 * needed exp, an exp bar and a level cap label. SetMonster binds the monster, or hides Root for
 * null; AddExp passes exp to the monster and spawns level-up and skill point effects with a sound
 * when its level changes; UpdateExpValues refreshes texts and bar. The MonsterVisuals component is
 * added in Awake and initialized per monster.
 */
using UnityEngine;

public class ExpSummary : MonoBehaviour
{
	public tk2dTextMesh ExpValue;
	public tk2dTextMesh NextValue;
	public tk2dTextMesh Level;
	public tk2dSprite MonsterSprite;
	public tk2dSpriteAnimator MonsterAnimator;
	public tk2dSlicedSprite ExpBar;
	public GameObject Root;
	public GameObject LevelUpAnimPrefab;
	public GameObject SkillPointAnimPrefab;
	public AudioClip SFXLevelUp;
	public tk2dTextMesh LevelCap;

	protected Monster monster;
	protected MonsterVisuals monsterVisuals;

	public void SetMonster(Monster monster)
	{
		Root.SetActive(monster != null);
		this.monster = monster;
		if (monster != null)
		{
			MonsterSprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
			MonsterAnimator.Library = monster.Animator.Library;
			MonsterAnimator.Play("idle");
			Vector3 pos = MonsterSprite.transform.localPosition;
			// Half the untrimmed height minus 10, rounded to a whole unit; a height of 48 gives y
			// = 14.
			pos.y = Mathf.RoundToInt(MonsterSprite.GetUntrimmedBounds().size.y / 2 - 10);
			MonsterSprite.transform.localPosition = pos;
			monsterVisuals.Init(monster, MonsterAnimator, true);
		}

		UpdateExpValues();
    }

	public void AddExp(int expGain)
    {
		if (monster!=null)
        {
			int level = monster.Level;
			monster.AddExp(expGain);
			// Level is compared before and after, so a gain spanning several levels still spawns
			// one set of effects.
			if (monster.Level != level)
            {
				// spawn level up animation
				GameObject anim = Instantiate(LevelUpAnimPrefab);
				anim.transform.SetParent(transform, false);
				anim.transform.localPosition = new Vector3(0, 0, -1);

				SFXController.Instance.PlaySFX(SFXLevelUp, 1.0f, 1.0f);

				// spawn skill anim
				GameObject skillAnim = Instantiate(SkillPointAnimPrefab);
				skillAnim.transform.SetParent(transform, false);
				skillAnim.transform.localPosition = new Vector3(0, -10, -1);
			}
        }
    }

	public void UpdateExpValues()
	{ 
		if (monster != null)
        {
			ExpValue.text = monster.CurrentExp.ToString();
			NextValue.text = monster.ExpNeeded.ToString();
			Level.text = "Lvl " + monster.Level;
			LevelCap.gameObject.SetActive(monster.Level>=GameController.LevelCap);

			// The float cast avoids integer division; 30 of 120 exp scales the bar to 0.25.
			float percent = (float)monster.CurrentExp / monster.ExpNeeded;
			ExpBar.scale = new Vector3(percent, 1.0f, 1.0f);
		}
	}

	public void Close()
	{
		monsterVisuals.Disable();
	}

    void Awake()
    {
		monsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
    }
}
