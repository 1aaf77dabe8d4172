using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The journal of the ingame menu: a grid of every monster in GameController.MonsterJournalList.
/// Monsters the player has not met yet are black silhouettes without a name; for met ones the
/// hovered entry shows its name, whether it was hatched, its lore and the items received from it.
/// </summary>
public class MonsterJournal : MonoBehaviour
{
	public MenuList MenuList;
	public GameObject MonsterButtonPrefab;
	public GameObject MonsterButtonRoot;
	public int MonstersPerRow = 10;

	public tk2dTextMesh NameText;
	public tk2dTextMesh InfoText;
	public tk2dTextMesh BioText;
	public tk2dTextMesh CountText;

	protected List<MonsterButton> monsterButtons = new List<MonsterButton>();

	private void Awake()
	{
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
	}

	private void Start()
	{
		gameObject.SetActive(false);
	}

	public void Open()
	{
		gameObject.SetActive(true);
		UIController.Instance.ShadeLayer.Show(gameObject);
		FillMonsters();
		MenuList.Open(true);
		ShowEntry(MenuList.CurrentSelected);
	}

	public void Close()
	{
		UIController.Instance.ShadeLayer.Hide(gameObject);
		MenuList.Close();
		gameObject.SetActive(false);
		// Unlocks the base menu, which was locked when the journal was chosen.
		UIController.Instance.IngameMenu.ReturnFromSubmenu();
	}

	protected void FillMonsters()
	{
		List<GameObject> journal = GameController.Instance.MonsterJournalList;
		Vector2 buttonDimensions = MonsterButtonPrefab.GetComponent<MonsterButton>().Background.dimensions;
		int metCount = 0;
		int hatchedCount = 0;

		for (int i = 0; i < journal.Count; i++)
		{
			// Buttons are made once and reused on every opening; each column is one list of the
			// menu, so up and down move through a column.
			if (i >= monsterButtons.Count)
			{
				GameObject buttonObject = Instantiate(MonsterButtonPrefab);
				buttonObject.transform.SetParent(MonsterButtonRoot.transform, false);
				buttonObject.transform.localPosition = new Vector3((i % MonstersPerRow) * (buttonDimensions.x + 2), -(i / MonstersPerRow) * (buttonDimensions.y + 2), -0.1f);
				MenuList.AddMenuItem(buttonObject.GetComponent<MenuListItem>(), i % MonstersPerRow);
				monsterButtons.Add(buttonObject.GetComponent<MonsterButton>());
			}

			Monster monster = journal[i].GetComponent<Monster>();
			bool met = ProgressManager.Instance.HasMonterEntry(monster.ID);
			monsterButtons[i].SetMonster(monster, 1);
			monsterButtons[i].SetMonsterBlack(!met);
			if (met)
			{
				metCount++;
				if (ProgressManager.Instance.GetMonsterData(monster.ID).Hatched)
				{
					hatchedCount++;
				}
			}
		}

		if (CountText != null)
		{
			CountText.text = Utils.LOCA("Met") + ": " + GameDefines.FormatTextAsInfo(metCount + "/" + journal.Count)
				+ "   " + Utils.LOCA("Hatched") + ": " + GameDefines.FormatTextAsInfo(hatchedCount + "/" + journal.Count);
		}
	}

	protected void ShowEntry(MenuListItem item)
	{
		MonsterButton button = item != null ? item.GetComponent<MonsterButton>() : null;
		if (button == null || button.Monster == null)
		{
			return;
		}

		Monster monster = button.Monster;
		if (!ProgressManager.Instance.HasMonterEntry(monster.ID))
		{
			NameText.text = "???";
			InfoText.text = Utils.LOCA("Not encountered yet");
			if (BioText != null)
			{
				BioText.text = string.Empty;
			}
			return;
		}

		MonsterData data = ProgressManager.Instance.GetMonsterData(monster.ID);
		NameText.text = monster.GetName();

		string info = data.Hatched ? Utils.LOCA("Hatched") : Utils.LOCA("Encountered");
		if (data.ReceivedItems != null && data.ReceivedItems.Count > 0)
		{
			info += "\n" + Utils.LOCA("Received items") + ":";
			foreach (BaseItem receivedItem in data.ReceivedItems)
			{
				info += "\n  - " + receivedItem.GetName();
			}
		}
		InfoText.text = info;

		if (BioText != null)
		{
			MonsterLore lore = monster.GetComponent<MonsterLore>();
			BioText.text = lore != null ? Utils.LocalizeString(lore.Bio) + "\n\n" + Utils.LocalizeString(lore.History) : string.Empty;
		}
	}

	private void OnItemHovered(MenuListItem item)
	{
		ShowEntry(item);
	}

	private void OnSelectionCancelled()
	{
		Close();
	}
}
