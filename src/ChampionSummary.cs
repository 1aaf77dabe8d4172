/*
 * Fills a menu row with a champion's level, name, idle-animated sprite and star rating. SetMonster
 * copies all of this from the given monster and hides the row root when the monster is null. Awake
 * adds the MonsterVisuals component that SetMonster later initialises, so Awake must run first.
 * Update makes the first score stars pulse and greys out the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChampionSummary : MonoBehaviour
{
	public tk2dTextMesh Level;
	public tk2dTextMesh Name;
	public tk2dSprite MonsterSprite;
	public tk2dSpriteAnimator MonsterAnimator;
	public UnityEngine.GameObject Root;
	public MenuListItem MenuItem;
	public tk2dSlicedSprite Background;
	public List<tk2dSprite> Stars;

	public Monster Monster { get; protected set; }
	public int LevelValue { get; protected set; }
	public MonsterVisuals MonsterVisuals { get; protected set; }

	protected int score;

	public void SetMonster(Monster monster)
	{
		this.Root.gameObject.SetActive(monster != null);
		this.Monster = monster;

		if(monster != null)
		{
			this.MonsterSprite.gameObject.SetActive(true);
			this.Level.gameObject.SetActive(true);
			// For example, passive level 12 with spawn level 15 gives "Lvl 15", so the shown level
			// is never below the player's spawn level.
			this.LevelValue = Mathf.Max(monster.GetComponent<SkillManager>().GetChampionPassive().EncounterLevel, PlayerController.Instance.CurrentSpawnLevel);
			this.Level.text = "Lvl " + this.LevelValue;
			this.Name.text = monster.GetName();
			this.MonsterSprite.SetSprite(monster.GetComponent<tk2dBaseSprite>().spriteId);
			this.MonsterAnimator.Library = monster.GetComponent<tk2dSpriteAnimator>().Library;
			this.MonsterAnimator.Play("idle");
			Vector3 pos = this.MonsterSprite.transform.localPosition;
			// Moves the sprite vertically based on its height. An untrimmed height of 64 gives y =
			// 32 - 22 = 10.
			pos.y = Mathf.RoundToInt(this.MonsterSprite.GetUntrimmedBounds().size.y / 2f - 22f);
			this.MonsterSprite.transform.localPosition = pos;
			this.MonsterVisuals.Init(monster, this.MonsterAnimator, true);
			this.score = ProgressManager.Instance.GetChampionScore(monster);
		}
	}

	private void Awake()
	{
		this.MonsterVisuals = this.MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
	}

	private void Update()
	{
		for(int i = 0; i < this.Stars.Count; i++)
		{
			if(i < this.score)
			{
				// Each star pulses at its own speed and phase, so its green value moves between
				// 0.2 and 0.4 out of step with the other stars.
				float brightness = Mathf.Sin(Time.timeSinceLevelLoad * (3 + i) + i);
				this.Stars[i].color = new Color(0.5f, 0.3f + 0.1f * brightness, 0f);
			}
			else
			{
				this.Stars[i].color = GameDefines.Gray;
			}
		}
	}
}
