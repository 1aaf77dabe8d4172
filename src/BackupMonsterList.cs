using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Portraits of one side's backup monsters in a keeper battle, shown beside the combat UI: the
/// remaining backups first, then the fallen ones darkened.
/// </summary>
public class BackupMonsterList : MonoBehaviour
{
	public List<MonsterPortrait> Portraits;

	protected List<Monster> backups;
	protected List<Monster> dead;
	protected int shownBackupCount = -1;
	protected int shownDeadCount = -1;

	private void Start()
	{
		gameObject.SetActive(false);
	}

	private void Update()
	{
		// The lists are the combat controller's own, so a backup entering or a monster falling
		// shows up here on the next frame.
		if (backups != null && (backups.Count != shownBackupCount || dead.Count != shownDeadCount))
		{
			UpdatePortraits();
		}
	}

	public void Init(List<Monster> backups, List<Monster> dead, bool isPlayer)
	{
		this.backups = backups;
		this.dead = dead;

		// Each side's list sits on that side of the screen; the player's side is mirrored like the
		// combat menu.
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Abs(pos.x) * CombatController.Instance.Direction * (isPlayer ? -1f : 1f);
		transform.localPosition = pos;

		gameObject.SetActive(true);
		UpdatePortraits();
	}

	public void Clear()
	{
		backups = null;
		dead = null;
		shownBackupCount = -1;
		shownDeadCount = -1;
		foreach (MonsterPortrait portrait in Portraits)
		{
			portrait.gameObject.SetActive(false);
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Hiding lasts until shown again; outside keeper battles the list stays hidden either way.
	/// </summary>
	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible && backups != null);
	}

	protected void UpdatePortraits()
	{
		shownBackupCount = backups.Count;
		shownDeadCount = dead.Count;
		for (int i = 0; i < Portraits.Count; i++)
		{
			Monster monster = null;
			bool alive = i < backups.Count;
			if (alive)
			{
				monster = backups[i];
			}
			else if (i - backups.Count < dead.Count)
			{
				monster = dead[i - backups.Count];
			}

			Portraits[i].gameObject.SetActive(monster != null);
			if (monster != null)
			{
				Portraits[i].SetMonster(monster);
				Portraits[i].SetSelected(alive);
			}
		}
	}
}
