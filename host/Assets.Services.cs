using System.Collections.Generic;
using UnityEngine;

// The NPC services' prefabs: the entries of their menus (an upgrade entry with the wearer's portrait, a monster entry with a
// portrait, a duel challenge with its tick, a champion summary with its stars), the army's monster view, and the keepers' art.
public static partial class Assets
{
	public static GameObject UpgradeEntry;
	public static GameObject PortraitEntry;
	public static GameObject DuelEntry;
	public static GameObject ChampionEntry;
	public static GameObject ArmyView;
	public static tk2dSpriteCollectionData KeeperArt;
	public static GameObject KeeperClips;
	public static GameObject NinkiNankaChampion;

	static partial void CreateServices()
	{
		// A third champion, so that the keeper ranks (three champions make a Keeper Novice) can be earned in the town.
		NinkiNankaChampion = Passive<PassiveChampion>("Ninki Nanka Champion", "icon_champion", "Champion: {0%} more Health, {1%} more Attack, acts {3} times a turn");
		NinkiNanka.GetComponent<SkillManager>().ChampionSkills = L(NinkiNankaChampion);

		KeeperArt = Art("Keeper", new Vector2(16f, 24f), "keeper");
		KeeperClips = Clips("KeeperClips", KeeperArt, new[] { "idle", "walk" }, new string[0]);

		// An equipment entry: the portrait of the monster that wears it (hidden for carried equipment).
		UpgradeEntry = Build.Prefab("UpgradeEntry", typeof(MenuListItem), typeof(UpgradeMenuItem));
		UpgradeEntry.GetComponent<UpgradeMenuItem>().Portrait = Build.Add<MonsterPortrait>("Portrait", UpgradeEntry.transform);

		// A monster entry whose icon is the monster's portrait.
		PortraitEntry = Build.Prefab("PortraitEntry", typeof(MenuListItem));
		PortraitEntry.GetComponent<MenuListItem>().IconGO = Build.Add<MonsterPortrait>("Portrait", PortraitEntry.transform).gameObject;

		// A challenge entry; its tick carries a label, so that the screen tells a done challenge.
		DuelEntry = Build.Prefab("DuelEntry", typeof(MenuListItem), typeof(DuelChallengeMenuItem));
		DuelChallengeMenuItem duel = DuelEntry.GetComponent<DuelChallengeMenuItem>();
		duel.CompleteIcon = Build.Add<tk2dSprite>("CompleteIcon", DuelEntry.transform);
		Build.Add<tk2dTextMesh>("Tick", duel.CompleteIcon.transform).text = "(done)";

		// A champion's summary is its own menu entry; the entry's text is the summary's name line, its score three stars.
		ChampionEntry = Build.Prefab("ChampionEntry", typeof(MenuListItem), typeof(ChampionSummary));
		ChampionSummary champion = ChampionEntry.GetComponent<ChampionSummary>();
		champion.Root = Build.Obj("Root", ChampionEntry.transform);
		champion.Name = Build.Add<tk2dTextMesh>("Name", champion.Root.transform);
		champion.Level = Build.Add<tk2dTextMesh>("Level", champion.Root.transform);
		champion.MonsterSprite = Build.Add<tk2dSprite>("Monster", champion.Root.transform);
		champion.MonsterAnimator = Build.Add<tk2dSpriteAnimator>(champion.MonsterSprite);
		champion.Stars = Build.Many<tk2dSprite>(3, "Star", champion.Root.transform);
		champion.MenuItem = ChampionEntry.GetComponent<MenuListItem>();
		champion.MenuItem.Text = champion.Name;

		ArmyView = Build.Prefab("ArmyView", typeof(MonsterArmyView));
		MonsterArmyView view = ArmyView.GetComponent<MonsterArmyView>();
		view.Monster = Build.Add<tk2dSprite>("Monster", ArmyView.transform);
		view.Animator = Build.Add<tk2dSpriteAnimator>(view.Monster);
		view.Level = Build.Add<tk2dTextMesh>("Level", ArmyView.transform);
	}
}
