/*
 * Shows one monster's skill trees and base skills, lets the player move a selection cursor over
 * them, and learns tree skills after a confirmation popup. SelectMonster fills pooled views: each
 * skill tree gets a five-row FullSkillTreeView, and non-action base skills plus any shift passive
 * get BaseSkillIcons. The trees are then laid out side by side around x = 0, and the background is
 * sized to match. Open starts a 0.3 second delay, and Update then selects the first skill and
 * turns on input. Navigation, tooltips and learning all act on CurrentSelected, which holds either
 * a SkillTreeIcon or a BaseSkillIcon and is cast by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillMenu : MonoBehaviour
{
	/// <summary>
	/// One skill tree's five tier rows. As a struct it is copied out of TreeViews, but its fields
	/// are component references, so a copy still reaches the same row objects.
	/// </summary>
	public struct FullSkillTreeView
	{
		public SkillTreeView Tier1;

		public SkillTreeView Tier2;

		public SkillTreeView Tier3;

		public SkillTreeView Tier4;

		public SkillTreeView Tier5;

		/// <summary>
		/// Tier is 0-based, so 0 gives Tier1 and 4 gives Tier5. Any value outside 0 to 4 falls back
		/// to Tier1 and does not throw.
		/// </summary>
		public SkillTreeView GetByTier(int tier)
		{
			switch (tier)
			{
			case 0:
				return Tier1;
			case 1:
				return Tier2;
			case 2:
				return Tier3;
			case 3:
				return Tier4;
			case 4:
				return Tier5;
			default:
				return Tier1;
			}
		}

		/// <summary>
		/// Gives every tier row the same local x and keeps each row's own y and z, so the tree
		/// stays one vertical column centred on newPos.
		/// </summary>
		public void SetXPos(float newPos)
		{
			for (int i = 0; i < SkillTree.TierCount; i++)
			{
				SkillTreeView by = GetByTier(i);
				Vector3 localPosition = by.transform.localPosition;
				localPosition.x = newPos;
				by.transform.localPosition = localPosition;
			}
		}
	}

	public GameObject SkillBackgroundPrefab;

	public GameObject BaseSkillPrefab;

	public GameObject SkillTreeRoot;

	public UIOpeningAnim OpeningAnim;

	public GameObject TierCaptions;

	public GameObject MonsterData;

	public tk2dSlicedSprite Header;

	public tk2dSprite Monster;

	public tk2dSpriteAnimator Animator;

	public tk2dTextMesh Level;

	public tk2dTextMesh Skillpoints;

	public tk2dSlicedSprite Background;

	public GameObject BaseSkillsContainer;

	public SkillTooltip Tooltip;

	public tk2dTextMesh Name;

	public BaseStatsView BaseStatsView;

	public float MinWidth;

	public tk2dTextMesh CurrentAttack;

	public tk2dTextMesh CurrentMagic;

	public tk2dTextMesh CurrentDefense;

	public tk2dTextMesh CurrentHealth;

	public tk2dTextMesh CurrentMana;

	public tk2dTextMesh CurrentCritChance;

	public tk2dTextMesh CurrentCritDmg;

	public tk2dTextMesh CurrentManaRegen;

	/// <summary>
	/// Monster currently shown. SelectMonster sets it, and every stats, skill point and learn step
	/// reads it.
	/// </summary>
	private Monster monster;

	/// <summary>
	/// Pool of tree views indexed by tree position. SetupSkillTree grows it, nothing shrinks it,
	/// and entries at or past skillTreeCount belong to no tree of the current monster.
	/// </summary>
	private List<FullSkillTreeView> TreeViews = new List<FullSkillTreeView>();

	/// <summary>
	/// Pool of base skill icons. Only the first baseSkillCount entries are in use for the current
	/// monster.
	/// </summary>
	private List<BaseSkillIcon> BaseSkills = new List<BaseSkillIcon>();

	private int baseSkillCount;

	private int skillTreeCount;

	private ISelectionViewSelectable CurrentSelected;

	private SelectionView selectionView;

	private bool isSelecting;

	/// <summary>
	/// Seconds left before the first skill is auto-selected after Open. Zero or less means no
	/// countdown is running.
	/// </summary>
	private float selectDelay;

	private MonsterVisuals monsterVisuals;

	/// <summary>
	/// Tier row kept from the last vertical move. A horizontal jump into another tree tries this
	/// row first, and a monster change resets it to 0.
	/// </summary>
	private int previousHorizontalTier;

	private void Awake()
	{
		// Both helper components are added at runtime, so they need no prefab setup; Start and
		// SelectMonster use them.
		selectionView = base.gameObject.AddComponent<SelectionView>();
		selectionView.UseRecursiveColorTween = false;
		monsterVisuals = Monster.gameObject.AddComponent<MonsterVisuals>();
		// Close deactivates the tooltip again.
		Tooltip.gameObject.SetActive(true);
	}

	private void Start()
	{
		base.gameObject.SetActive(false);
		selectionView.Init();
	}

	/// <summary>
	/// Picks the first tree whose Tier1 row holds any skill, or tree 0 if none do. It passes
	/// animate false so the cursor jumps straight there.
	/// </summary>
	private void SelectFirstSkill()
	{
		int firstTreeIndex = 0;
		for (int i = 0; i < TreeViews.Count; i++)
		{
			if (TreeViews[i].Tier1.SkillCount > 0)
			{
				firstTreeIndex = i;
				break;
			}
		}
		SelectSkill(TreeViews[firstTreeIndex].Tier1.GetLeftmostActiveSkill(), false);
	}

	private void Update()
	{
		// The countdown runs before the input check, so it still elapses while menu input is
		// blocked. It fires once, because the value stays at or below zero afterwards.
		if (selectDelay > 0f)
		{
			selectDelay -= Time.deltaTime;
			if (selectDelay <= 0f)
			{
				SelectFirstSkill();
				SetSelecting(true);
			}
		}
		if (!GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.IngameMenu))
		{
			return;
		}
		// Stays false during the opening delay, so every key is ignored until the first skill is
		// selected.
		if (isSelecting)
		{
			if (InputController.Instance.GetKeyDown(EInputType.LeftMonster))
			{
				// GetNextMonster takes -1 or 1 as its step. Rebuilding for the new monster makes
				// the old selection and the remembered tier stale, so both are reset.
				SelectMonster(PlayerController.Instance.Monsters.GetNextMonster(monster, -1));
				SelectFirstSkill();
				previousHorizontalTier = 0;
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterTurn);
				// Must run after SelectMonster, because a monster with more trees adds views to
				// the pool and those need to join the opening animation.
				UpdateOpeningAnim();
				OpeningAnim.Open(false);
			}
			else if (InputController.Instance.GetKeyDown(EInputType.RightMonster))
			{
				SelectMonster(PlayerController.Instance.Monsters.GetNextMonster(monster, 1));
				SelectFirstSkill();
				previousHorizontalTier = 0;
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterTurn);
				UpdateOpeningAnim();
				OpeningAnim.Open(false);
			}
			else if (InputController.Instance.GetKeyDown(EInputType.Confirm))
			{
				TryToLearnSkill();
			}
			else if (InputController.Instance.GetKeyDown(EInputType.Cancel))
			{
				Close();
				GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel);
			}
			// The tier step is the negated axis value, so an axis of 1 gives dir -1, toward Tier1.
			// CreateNewSkillTreeView places Tier1 highest.
			int verticalAxisContinuous = InputController.Instance.GetVerticalAxisContinuous();
			if (verticalAxisContinuous != 0)
			{
				SelectSkill(GetNextSkillVertically(-verticalAxisContinuous));
				// Records the row reached so a later horizontal jump into a neighbouring tree
				// lands on the same row.
				if (CurrentSelected is SkillTreeIcon)
				{
					previousHorizontalTier = ((SkillTreeIcon)CurrentSelected).SkillTreeView.Tier;
				}
				GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate);
			}
			// Both axes can act in one frame: the vertical move is applied first, and the
			// horizontal move starts from its result.
			int horizontalAxisContinuous = InputController.Instance.GetHorizontalAxisContinuous();
			if (horizontalAxisContinuous != 0)
			{
				SelectSkill(GetNextSkillHorizontaly(horizontalAxisContinuous));
				GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate);
			}
		}
	}

	/// <summary>
	/// Checks run in a fixed order: already learned, then level, then skill points, then
	/// prerequisite. Only the first failing check is reported. Selecting a base skill gives just
	/// the cancel sound.
	/// </summary>
	private void TryToLearnSkill()
	{
		if (CurrentSelected is SkillTreeIcon)
		{
			SkillTreeIcon skillTreeIcon = (SkillTreeIcon)CurrentSelected;
			if (skillTreeIcon.Skill.Learned)
			{
				GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel);
				PopupController.Instance.ShowMessage(Utils.LOCA("Can't Learn"), Utils.LOCA("Already learned"));
			}
			else if (skillTreeIcon.GetRequiredLevel() > monster.Level)
			{
				GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel);
				PopupController.Instance.ShowMessage(Utils.LOCA("Can't Learn"), string.Format(Utils.LOCA("Requires Level {0}"), skillTreeIcon.GetRequiredLevel()));
			}
			else if (monster.SkillManager.SkillPoints == 0)
			{
				GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel);
				PopupController.Instance.ShowMessage(Utils.LOCA("Can't Learn"), Utils.LOCA("No skillpoints left"));
			}
			else if (!skillTreeIcon.IsLearnable)
			{
				GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel);
				PopupController.Instance.ShowMessage(Utils.LOCA("Can't Learn"), Utils.LOCA("Didn't learn prerequisite skill"));
			}
			else
			{
				GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuConfirm);
				// LearnSkill runs later, as the popup's confirm callback.
				PopupController.Instance.ShowRequest(Utils.LOCA("Learn Skill"), string.Format(Utils.LOCA("Learn {0}?"), skillTreeIcon.Skill.Skill.GetFullName()), LearnSkill);
			}
		}
		else
		{
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel);
		}
	}

	/// <summary>
	/// As a popup callback, this relies on CurrentSelected still being a SkillTreeIcon when the
	/// player confirms; otherwise the cast throws.
	/// </summary>
	private void LearnSkill()
	{
		SkillTreeIcon skillTreeIcon = (SkillTreeIcon)CurrentSelected;
		monster.SkillManager.LearnSkill(skillTreeIcon.Skill);
		skillTreeIcon.SetSkill(skillTreeIcon.SkillTreeView, skillTreeIcon.Skill, skillTreeIcon.SkillTreeView.Tier, skillTreeIcon.HasLowerConnector, true);
		// Only the rows directly above and below are rebuilt, each from its own stored tree, tier
		// and width, so their icons reflect the newly learned skill. Rows further away are left as
		// they are.
		if (skillTreeIcon.SkillTreeView.Tier > 0)
		{
			SkillTreeView byTier = GetFullSkillTreeView(skillTreeIcon.SkillTreeView).GetByTier(skillTreeIcon.SkillTreeView.Tier - 1);
			byTier.Init(monster, byTier.SkillTree, byTier.Tier, byTier.MaxSkills);
		}
		if (skillTreeIcon.SkillTreeView.Tier < 4)
		{
			SkillTreeView byTier2 = GetFullSkillTreeView(skillTreeIcon.SkillTreeView).GetByTier(skillTreeIcon.SkillTreeView.Tier + 1);
			byTier2.Init(monster, byTier2.SkillTree, byTier2.Tier, byTier2.MaxSkills);
		}
		UpdateSkillpoints();
		UpdateStats();
		// A stat highlight happens only for passive stat skills that raise a base stat.
		if (skillTreeIcon.Skill.Skill is PassiveImproveStat)
		{
			PassiveImproveStat passiveImproveStat = (PassiveImproveStat)skillTreeIcon.Skill.Skill;
			if (passiveImproveStat.IsBaseStat())
			{
				BaseStatsView.HighlightLastStat(passiveImproveStat.Stat);
			}
		}
	}

	/// <summary>
	/// Builds the views for the monster but leaves selection off. selectDelay makes Update pick the
	/// first skill 0.3 seconds later.
	/// </summary>
	public void Open(Monster monster)
	{
		UIController.Instance.ShadeLayer.Show(base.gameObject);
		SelectMonster(monster);
		previousHorizontalTier = 0;
		SetSelecting(false);
		selectDelay = 0.3f;
		UpdateOpeningAnim();
		OpeningAnim.Open(true);
	}

	/// <summary>
	/// Rebuilds the animation's element list from scratch. Each tier row of every pooled tree is
	/// added under its tree index, including pooled trees the current monster does not use.
	/// </summary>
	private void UpdateOpeningAnim()
	{
		OpeningAnim.SubElements.Clear();
		int treeIndex = 0;
		foreach (FullSkillTreeView treeView in TreeViews)
		{
			for (int i = 0; i < SkillTree.TierCount; i++)
			{
				OpeningAnim.Add(treeView.GetByTier(i).gameObject, treeIndex);
			}
			treeIndex++;
		}
	}

	/// <summary>
	/// Clearing CurrentSelected means the next SelectSkill has no stale icon to recolour.
	/// </summary>
	public void Close()
	{
		UIController.Instance.ShadeLayer.Hide(base.gameObject);
		OpeningAnim.Close(false);
		isSelecting = false;
		UIController.Instance.IngameMenu.ReturnFromSubmenu();
		Tooltip.Hide();
		Tooltip.gameObject.SetActive(false);
		CurrentSelected = null;
		monsterVisuals.Disable();
	}

	/// <summary>
	/// The width starts with 2 units per gap between trees, then adds each tree's Tier1 width. For
	/// Tier1 widths 40, 30 and 50 that is 4 + 120 = 124. SetupSkillTree must run first, because it
	/// may create TreeViews[i].
	/// </summary>
	public void SelectMonster(Monster monster)
	{
		this.monster = monster;
		SkillTree[] skillTrees = monster.SkillManager.SkillTrees;
		skillTreeCount = skillTrees.Length;
		float totalWidth = (skillTrees.Length - 1) * 2;
		for (int i = 0; i < skillTrees.Length; i++)
		{
			SetupSkillTree(skillTrees[i], i);
			totalWidth += TreeViews[i].Tier1.TotalWidth;
		}
		SetupPositions(totalWidth);
		SetupBaseSkills();
		monsterVisuals.Init(monster, Animator);
		Name.text = monster.GetName();
		Level.text = Utils.LOCA("Level") + " " + monster.Level;
		UpdateSkillpoints();
		Monster.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
		Animator.Library = monster.Animator.Library;
		Animator.Play("idle");
		UpdateStats();
	}

	private void UpdateStats()
	{
		BaseStatsView.DisplayBaseStats(monster);
		CurrentAttack.text = monster.CurrentStats.attack.ToString();
		CurrentMagic.text = monster.CurrentStats.magic.ToString();
		CurrentDefense.text = monster.CurrentStats.defense.ToString();
		CurrentHealth.text = monster.CurrentStats.health.ToString();
		CurrentMana.text = monster.CurrentStats.mana.ToString();
		// The crit values are fractions turned into whole percents, so a crit chance of 0.153
		// shows as "15%".
		CurrentCritChance.text = Mathf.RoundToInt(monster.CurrentStats.critChance * 100f) + "%";
		CurrentCritDmg.text = "+" + Mathf.RoundToInt(monster.CurrentStats.critDamage * 100f) + "%";
		CurrentManaRegen.text = monster.ManaRegeneration.ToString();
	}

	private void UpdateSkillpoints()
	{
		Skillpoints.text = Utils.LOCA("Skillpoints") + " " + GameDefines.ColorCodeTextHighlight + monster.SkillManager.SkillPoints;
	}

	/// <summary>
	/// treeX comes from the unclamped width, so the trees stay centred on their real span; the
	/// clamp to MinWidth only widens the frame. For widths 40, 30, 50 and a total of 124, the
	/// centres are -42, -5 and 37.
	/// </summary>
	private void SetupPositions(float totalWidth)
	{
		SkillTree[] skillTrees = monster.SkillManager.SkillTrees;
		float treeX = (0f - totalWidth) / 2f;
		if (totalWidth < MinWidth)
		{
			totalWidth = MinWidth;
		}
		for (int i = 0; i < TreeViews.Count; i++)
		{
			// Pooled trees the current monster does not use are deactivated instead of positioned.
			if (i < skillTrees.Length)
			{
				TreeViews[i].SetXPos(treeX + TreeViews[i].Tier1.TotalWidth / 2f);
				treeX += TreeViews[i].Tier1.TotalWidth + 2f;
				continue;
			}
			for (int j = 0; j < SkillTree.TierCount; j++)
			{
				TreeViews[i].GetByTier(j).gameObject.SetActive(value: false);
			}
		}
		// The background is 44 units wider than the trees and the header 38 units wider, using the
		// clamped width.
		Background.dimensions = new Vector2(totalWidth + 44f, Background.dimensions.y);
		Header.dimensions = new Vector2(totalWidth + 38f, Header.dimensions.y);
		TierCaptions.transform.localPosition = new Vector3((0f - totalWidth) / 2f - 15f, TierCaptions.transform.localPosition.y, -0.1f);
		MonsterData.transform.localPosition = new Vector3((0f - totalWidth) / 2f + 5f, TierCaptions.transform.localPosition.y, -0.1f);
	}

	/// <summary>
	/// Icons are laid out from the centre at 20-unit spacing. With one or two icons they form a
	/// single row. With more, the first two sit at y 10, and the rest share y -10 as the second
	/// row's icons.
	/// </summary>
	private void SetupBaseSkills()
	{
		baseSkillCount = 0;
		for (int i = 0; i < monster.SkillManager.BaseSkills.Count; i++)
		{
			// Base skills whose component is a BaseAction get no icon.
			if (monster.SkillManager.BaseSkills[i].GetComponent<BaseSkill>() is BaseAction)
			{
				continue;
			}
			if (baseSkillCount >= BaseSkills.Count)
			{
				GameObject iconObject = UnityEngine.Object.Instantiate(BaseSkillPrefab);
				BaseSkillIcon icon = iconObject.GetComponent<BaseSkillIcon>();
				iconObject.transform.SetParent(BaseSkillsContainer.transform, worldPositionStays: false);
				BaseSkills.Add(icon);
			}
			BaseSkills[baseSkillCount].SetSkill(monster.SkillManager.BaseSkills[i].GetComponent<BaseSkill>());
			baseSkillCount++;
		}
		// Any shift passive is placed after the other base skills.
		if (monster.SkillManager.GetShiftPassive() != null)
		{
			if (baseSkillCount >= BaseSkills.Count)
			{
				GameObject iconObject = UnityEngine.Object.Instantiate(BaseSkillPrefab);
				BaseSkillIcon icon = iconObject.GetComponent<BaseSkillIcon>();
				iconObject.transform.SetParent(BaseSkillsContainer.transform, worldPositionStays: false);
				BaseSkills.Add(icon);
			}
			BaseSkills[baseSkillCount].SetSkill(monster.SkillManager.GetShiftPassive());
			baseSkillCount++;
		}
		for (int j = 0; j < baseSkillCount; j++)
		{
			if (baseSkillCount > 2)
			{
				int column = j % 2;
				int row = j / 2;
				// Worked case: with 3 icons, index 2 is alone in row 1, so its x is (0 - 0.5) * 20
				// + 10 = 0 and its y is -10.
				int iconsInRow = ((row == 0) ? 2 : (baseSkillCount - 2));
				BaseSkills[j].transform.localPosition = new Vector3((column - iconsInRow / 2f) * 20f + 10f, 10 - row * 20, -0.1f);
			}
			else
			{
				BaseSkills[j].transform.localPosition = new Vector3((j - baseSkillCount / 2f) * 20f + 10f, 0f, -0.1f);
			}
		}
		// Extra pooled icons are hidden, not destroyed, so a later monster with more base skills
		// can reuse them.
		for (int k = baseSkillCount; k < BaseSkills.Count; k++)
		{
			BaseSkills[k].gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Every row gets the widest tier's skill count, so all five rows of a tree are sized on the
	/// same basis.
	/// </summary>
	private void SetupSkillTree(SkillTree skillTree, int index)
	{
		if (index >= TreeViews.Count)
		{
			FullSkillTreeView item = new FullSkillTreeView
			{
				Tier1 = CreateNewSkillTreeView(0),
				Tier2 = CreateNewSkillTreeView(1),
				Tier3 = CreateNewSkillTreeView(2),
				Tier4 = CreateNewSkillTreeView(3),
				Tier5 = CreateNewSkillTreeView(4)
			};
			TreeViews.Add(item);
		}
		FullSkillTreeView fullSkillTreeView = TreeViews[index];
		int maxSkillCount = skillTree.Tier1Skills.Count;
		maxSkillCount = Math.Max(maxSkillCount, skillTree.Tier2Skills.Count);
		maxSkillCount = Math.Max(maxSkillCount, skillTree.Tier3Skills.Count);
		maxSkillCount = Math.Max(maxSkillCount, skillTree.Tier4Skills.Count);
		maxSkillCount = Math.Max(maxSkillCount, skillTree.Tier5Skills.Count);
		fullSkillTreeView.Tier1.Init(monster, skillTree, 0, maxSkillCount);
		fullSkillTreeView.Tier2.Init(monster, skillTree, 1, maxSkillCount);
		fullSkillTreeView.Tier3.Init(monster, skillTree, 2, maxSkillCount);
		fullSkillTreeView.Tier4.Init(monster, skillTree, 3, maxSkillCount);
		fullSkillTreeView.Tier5.Init(monster, skillTree, 4, maxSkillCount);
	}

	private SkillTreeView CreateNewSkillTreeView(int tier)
	{
		GameObject treeViewObject = UnityEngine.Object.Instantiate(SkillBackgroundPrefab);
		treeViewObject.transform.SetParent(SkillTreeRoot.transform, worldPositionStays: false);
		// Row y values are 45, 15, -15, -45 and -75 for tiers 0 to 4, so Tier1 is at the top.
		// Tier1 is lowered by a further 3 to y 42.
		Vector3 localPosition = new Vector3(0f, (3 - tier) * 30 - 45, -0.1f);
		if (tier == 0)
		{
			localPosition.y -= 3f;
		}
		treeViewObject.transform.localPosition = localPosition;
		return treeViewObject.GetComponent<SkillTreeView>();
	}

	/// <summary>
	/// The previous icon is recoloured after the cursor leaves it. Any target that is not a
	/// SkillTreeIcon is treated as a BaseSkillIcon for the tooltip.
	/// </summary>
	private void SelectSkill(ISelectionViewSelectable skill, bool animate = true)
	{
		ISelectionViewSelectable currentSelected = CurrentSelected;
		CurrentSelected = skill;
		selectionView.SetTarget(CurrentSelected, animate);
		selectionView.ResetAnim();
		if (currentSelected != null && currentSelected is SkillTreeIcon)
		{
			((SkillTreeIcon)currentSelected).UpdateColor();
		}
		if (skill is SkillTreeIcon)
		{
			Tooltip.ShowTooltip(((SkillTreeIcon)skill).Skill.Skill, monster);
		}
		else
		{
			Tooltip.ShowTooltip(((BaseSkillIcon)skill).Skill, monster);
		}
	}

	private void SetSelecting(bool selecting)
	{
		isSelecting = selecting;
		selectionView.SetEnabled(selecting);
	}

	/// <summary>
	/// Leaving Tier1 with dir -1 or Tier5 with dir 1 goes to the base skills, if there are any.
	/// Otherwise the tier wraps through GetNextTier. Without base skills, empty rows are skipped;
	/// with base skills, an empty target row sends the cursor to them.
	/// </summary>
	private ISelectionViewSelectable GetNextSkillVertically(int dir)
	{
		if (CurrentSelected is SkillTreeIcon)
		{
			SkillTreeIcon skillTreeIcon = (SkillTreeIcon)CurrentSelected;
			int tier = skillTreeIcon.SkillTreeView.Tier;
			if (baseSkillCount > 0 && ((dir == -1 && tier == 0) || (dir == 1 && tier == 4)))
			{
				return MapTreeSkillToBaseSkill(dir);
			}
			tier = GetNextTier(tier, dir);
			SkillTreeView byTier = GetFullSkillTreeView(skillTreeIcon.SkillTreeView).GetByTier(tier);
			while (baseSkillCount == 0 && byTier.SkillCount == 0)
			{
				tier = GetNextTier(tier, dir);
				byTier = GetFullSkillTreeView(skillTreeIcon.SkillTreeView).GetByTier(tier);
			}
			if (byTier.SkillCount == 0)
			{
				return MapTreeSkillToBaseSkill(dir);
			}
			// The cursor keeps its column when the icon there is active. Otherwise it snaps to the
			// nearer side's end, with column 3 and up counting as the right side.
			if (byTier.Icons[skillTreeIcon.Index].gameObject.activeSelf)
			{
				return byTier.Icons[skillTreeIcon.Index];
			}
			if (skillTreeIcon.Index < 3)
			{
				return byTier.GetLeftmostActiveSkill();
			}
			return byTier.GetRightmostActiveSkill();
		}
		// Base icons form rows of two. dir 1 from the first row moves down a row, clamped to the
		// last icon; with 3 icons, index 1 moves to index 2. Any other move enters the trees, at
		// tier index 0 for dir 1 and tier index 3 for dir -1, starting at the first skill in the
		// chain.
		BaseSkillIcon baseSkillIcon = (BaseSkillIcon)CurrentSelected;
		int baseSkillIndex = BaseSkills.IndexOf(baseSkillIcon);
		if (baseSkillCount > 2)
		{
			if (baseSkillIndex < 2 && dir == 1)
			{
				return BaseSkills[Mathf.Min(baseSkillCount - 1, baseSkillIndex + 2)];
			}
			if (baseSkillIndex >= 2 && dir == -1)
			{
				return BaseSkills[baseSkillIndex - 2];
			}
		}
		return MapBaseSkillToTreeSkill(baseSkillIcon, 0, (dir == 1) ? 0 : 3);
	}

	/// <summary>
	/// Because of short-circuiting, the neighbour icon is looked up only when the cursor is not at
	/// index 0 moving left or index 4 moving right.
	/// </summary>
	private ISelectionViewSelectable GetNextSkillHorizontaly(int dir)
	{
		if (CurrentSelected is SkillTreeIcon)
		{
			SkillTreeIcon skillTreeIcon = (SkillTreeIcon)CurrentSelected;
			int tier = skillTreeIcon.SkillTreeView.Tier;
			if ((skillTreeIcon.Index == 0 && dir == -1) || ((skillTreeIcon.Index == 4 && dir == 1) || !skillTreeIcon.SkillTreeView.Icons[skillTreeIcon.Index + dir].gameObject.activeSelf))
			{
				// Moving out of a row jumps to the next tree, wrapping around. It starts at the
				// remembered row and steps to higher tiers until it finds a non-empty one,
				// stopping at tier 4.
				tier = previousHorizontalTier;
				int fullSkillTreeIndex = GetFullSkillTreeIndex(skillTreeIcon.SkillTreeView);
				FullSkillTreeView nextViableSkillTreeView = GetNextViableSkillTreeView(fullSkillTreeIndex, dir, tier);
				previousHorizontalTier = tier;
				while (nextViableSkillTreeView.GetByTier(tier).SkillCount == 0 && tier < 4)
				{
					tier++;
				}
				// Entering from the left lands on the new row's leftmost skill, and entering from
				// the right lands on its rightmost.
				if (dir == 1)
				{
					return nextViableSkillTreeView.GetByTier(tier).GetLeftmostActiveSkill();
				}
				return nextViableSkillTreeView.GetByTier(tier).GetRightmostActiveSkill();
			}
			return skillTreeIcon.SkillTreeView.Icons[skillTreeIcon.Index + dir];
		}
		BaseSkillIcon baseSkillIcon = (BaseSkillIcon)CurrentSelected;
		int baseSkillIndex = BaseSkills.IndexOf(baseSkillIcon);
		// Moves within a row pair: 0 and 1 swap, 2 and 3 swap, and indexes of 3 or more go to 2.
		// Targets are clamped to the last icon, so with 3 icons index 2 stays on 2.
		return baseSkillIndex switch
		{
			0 => BaseSkills[Mathf.Min(baseSkillCount - 1, 1)], 
			1 => BaseSkills[0], 
			2 => BaseSkills[Mathf.Min(baseSkillCount - 1, 3)], 
			_ => BaseSkills[2], 
		};
	}

	/// <summary>
	/// Wraps at both ends: 4 + 1 gives 0 and 0 - 1 gives 4.
	/// </summary>
	private int GetNextTier(int tier, int dir)
	{
		int nextTier = tier + dir;
		if (nextTier >= SkillTree.TierCount)
		{
			nextTier = 0;
		}
		else if (nextTier < 0)
		{
			nextTier = 4;
		}
		return nextTier;
	}

	/// <summary>
	/// Finds the tree that owns view by comparing references at the view's tier. If no tree
	/// matches, it returns tree 0.
	/// </summary>
	public FullSkillTreeView GetFullSkillTreeView(SkillTreeView view)
	{
		foreach (FullSkillTreeView treeView in TreeViews)
		{
			if (treeView.GetByTier(view.Tier) == view)
			{
				return treeView;
			}
		}
		return TreeViews[0];
	}

	private int GetFullSkillTreeIndex(SkillTreeView view)
	{
		for (int i = 0; i < TreeViews.Count; i++)
		{
			if (TreeViews[i].GetByTier(view.Tier) == view)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// dir 1 (past the last tier) always gives the first icon. dir -1 gives index 2, the start of
	/// the second row, when there are at least 3 icons.
	/// </summary>
	private BaseSkillIcon MapTreeSkillToBaseSkill(int dir)
	{
		if (dir == 1 || baseSkillCount < 3)
		{
			return BaseSkills[0];
		}
		return BaseSkills[2];
	}

	/// <summary>
	/// Skill counts of a tier are chained across trees, and index is a position in that chain. lastTreeWithSkills
	/// ends up as the last tree with skills in that tier. Trees up to lastTreeWithSkills are checked, and the
	/// rest falls back to that tree's leftmost skill.
	/// </summary>
	private SkillTreeIcon MapBaseSkillToTreeSkill(BaseSkillIcon icon, int index, int tier)
	{
		int totalSkillCount = 0;
		int skillsBefore = 0;
		int lastTreeWithSkills = 0;
		for (int i = 0; i < TreeViews.Count; i++)
		{
			if (i < skillTreeCount)
			{
				totalSkillCount += TreeViews[i].GetByTier(tier).SkillCount;
			}
			if (i < skillTreeCount && TreeViews[i].GetByTier(tier).SkillCount > 0)
			{
				lastTreeWithSkills = i;
			}
		}
		for (int j = 0; j < lastTreeWithSkills; j++)
		{
			FullSkillTreeView fullSkillTreeView = TreeViews[j];
			if (index < skillsBefore + fullSkillTreeView.GetByTier(tier).SkillCount)
			{
				// Active icons are centred in the row, so the first one sits at (1 + icons -
				// skills) / 2. With 5 icons and 3 skills the offset is 1, and the skills occupy
				// icons 1 to 3.
				int firstIconOffset = (1 + fullSkillTreeView.GetByTier(tier).Icons.Count - fullSkillTreeView.GetByTier(tier).SkillCount) / 2;
				int iconIndex = index - skillsBefore + firstIconOffset;
				return fullSkillTreeView.GetByTier(tier).Icons[iconIndex];
			}
			skillsBefore += fullSkillTreeView.GetByTier(tier).SkillCount;
		}
		return TreeViews[lastTreeWithSkills].GetByTier(tier).GetLeftmostActiveSkill();
	}

	/// <summary>
	/// Steps one tree in dir and wraps within the current monster's trees. With 3 trees, index 2 +
	/// 1 gives 0 and index 0 - 1 gives 2.
	/// </summary>
	private FullSkillTreeView GetNextViableSkillTreeView(int index, int dir, int tier)
	{
		int nextIndex = (index += dir);
		if (nextIndex < 0)
		{
			nextIndex = skillTreeCount - 1;
		}
		else if (nextIndex >= skillTreeCount)
		{
			nextIndex = 0;
		}
		return TreeViews[nextIndex];
	}
}
