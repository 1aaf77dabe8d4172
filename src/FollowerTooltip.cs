/*
 * Fills the tooltip with the name and description of a monster's explore ability, read from the
 * ExploreAbility component on its ExploreAction, then shows the tooltip.
 */
using UnityEngine;

public class FollowerTooltip : MonoBehaviour
{

	public tk2dTextMesh AbilityName;
	public tk2dTextMesh Description;

	protected Vector3 originalPosition;

	private void Awake()
	{
		originalPosition = transform.localPosition;
	}
	public void Open(Monster monster)
	{
		AbilityName.text = Utils.LOCA("Explore Ability", ELoca.UI) + "\n" + GameDefines.FormatTextAsInfo(monster.ExploreAction.GetComponent<ExploreAbility>().GetName());
		Description.text = monster.ExploreAction.GetComponent<ExploreAbility>().GetDescription();

		gameObject.SetActive(true);
	}
	public void Close()
	{
	}
}
