/*
 * Cheat submenu that collects the bool variable names used by script nodes, interactables,
 * bool-switch doors and offset components. It lists each name with its current true or false value
 * and flips a value when its entry is selected. Open rebuilds the name list from scratch each
 * time, and UpdateMenu redraws the text from ProgressManager. Cancelling closes the menu and
 * unlocks the parent cheat menu's list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class BoolsMenu : MonoBehaviour
{
	public MenuList MenuList;
	public tk2dTiledSprite Header;
	public tk2dSlicedSprite Background;
	public CheatMenu CheatMenu;

	/// <summary>
	/// Names are kept in the order they are first found; the Contains check before each Add keeps
	/// duplicates out.
	/// </summary>
	protected List<String> boolsList = new List<String>();

	public bool IsOpen { get; protected set; }

	private void Start()
	{
		this.gameObject.SetActive(false);
		this.MenuList.OnItemSelected += this.OnItemSelected;
		this.MenuList.OnSelectionCancelled += this.OnSelectionCancelled;
	}

	public void Open()
	{
		if(IsOpen)
		{
			return;
		}
		this.gameObject.SetActive(true);
		IsOpen = true;
		boolsList.Clear();
		// Snapshot of the scene's active GameObjects, which is searched further down for door and
		// offset components.
		UnityEngine.Object[] objects = FindObjectsOfType(typeof(GameObject));
		foreach(ScriptOwner owner in GameController.Instance.ScriptOwners)
		{
			foreach(ScriptNode node in owner.Nodes)
			{
				if(node is SetBoolAction)
				{
					SetBoolAction action = node as SetBoolAction;
					if(!boolsList.Contains(action.VariableName))
					{
						boolsList.Add(action.VariableName);
					}
				}
				if(node is BoolCondition)
				{
					BoolCondition action = node as BoolCondition;
					if(!boolsList.Contains(action.VariableName))
					{
						boolsList.Add(action.VariableName);
					}
				}
			}
			Interactable interactable = owner.GetComponent<Interactable>();
			if(interactable != null)
			{
				// An empty name means the interactable has no appear or disappear bool, so it is
				// skipped.
				if(interactable.AppearBool != string.Empty && !boolsList.Contains(interactable.AppearBool))
				{
					boolsList.Add(interactable.AppearBool);
				}
				if(interactable.DisappearBool != string.Empty && !boolsList.Contains(interactable.DisappearBool))
				{
					boolsList.Add(interactable.DisappearBool);
				}
			}
		}
		foreach(GameObject gameObject in objects)
		{
			BoolSwitchDoor boolDoor = gameObject.GetComponent<BoolSwitchDoor>();
			if(boolDoor != null)
			{
				if(!boolsList.Contains(boolDoor.BoolSwitchName))
				{
					boolsList.Add(boolDoor.BoolSwitchName);
				}
				foreach(string additionalName in boolDoor.AdditionalBoolSwitchNames)
				{
					if(!boolsList.Contains(additionalName))
					{
						boolsList.Add(additionalName);
					}
				}
			}
			OffsetByBoolSwitch offset = gameObject.GetComponent<OffsetByBoolSwitch>();
			if(offset != null)
			{
				foreach(string name in offset.BoolSwitchNames)
				{
					if(!boolsList.Contains(name))
					{
						boolsList.Add(name);
					}
				}
			}
		}
		
		this.UpdateMenu();
		// With an empty list the resize is skipped, so the background and header keep their
		// previous sizes.
		if(this.boolsList.Count > 0)
		{
			Utils.AdjustSizeToMenu(this.MenuList, this.Background, this.Header);
		}
		this.MenuList.Open(true, 0f);
	}

	private void UpdateMenu()
	{
		this.MenuList.Clear();
		foreach(string item in boolsList)
		{
			bool value = ProgressManager.Instance.GetBool(item);
			if(value)
			{
				this.MenuList.AddTextItem(item + ":" + "true".FormatTextAsGreen(), -1);
			}
			else
			{
				this.MenuList.AddTextItem(item + ":" + "false".FormatTextAsRed(), -1);
			}
		}
	}

	public void Close()
	{
		this.MenuList.Close(true, false);
		this.IsOpen = false;
	}

	protected void OnItemSelected(MenuListItem menuItem)
	{
		// Gets the variable name back from the item text, which UpdateMenu builds as name + ':' +
		// coloured value. For example, "doorOpen:true" gives "doorOpen".
		string name = menuItem.Text.text.Substring(0, menuItem.Text.text.IndexOf(':'));
		ProgressManager.Instance.SetBool(name, !ProgressManager.Instance.GetBool(name));
		// Interactables recheck their visibility because the bool that controls their appearing or
		// disappearing may just have changed.
		foreach(ScriptOwner owner in GameController.Instance.ScriptOwners)
		{
			if(owner.GetComponent<Interactable>() != null)
			{
				owner.GetComponent<Interactable>().CheckVisibility();
			}
		}
		// Redraws the list so the flipped value is shown.
		this.UpdateMenu();
	}

	protected void OnSelectionCancelled()
	{
		this.Close();
		this.CheatMenu.MenuList.SetLocked(false);
	}
}
