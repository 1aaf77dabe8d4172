/*
 * Shows a one- or two-button input hint with a localized caption and pauses play through a
 * cinematic while it is up. Open sets the button keys, the layout and the text, then starts the
 * cinematic. While the popup is open, Update watches for the continue input. Close then ends the
 * cinematic and invokes the delegate that was given to Open.
 */
using UnityEngine;

public class ButtonPopup : MonoBehaviour
{
	public delegate void ConfirmDelegate();
	
	public enum PopupType
	{
		MonsterAbility,
		SwitchMonsters
	}
	
	protected PopupType currentPopupType;
	protected bool isOpen;
	protected ConfirmDelegate confirmDelegate;
	
	public UIOpeningAnim OpeningAnim;
	public ButtonView Button1;
	public ButtonView Button2;
	public tk2dTextMesh Description;
	
	protected Vector3 originalButtonPos;
	
	private void Awake()
	{
		// This position is captured before Start deactivates the object. SetButtonCountVisible
		// therefore always offsets from the laid-out spot and never from an earlier offset.
		originalButtonPos = Button1.transform.localPosition;
	}
	
	//
	// MonoBehaviour implementation
	//
	private void Start()
	{
		gameObject.SetActive(false);
	}
	
	public void Open(PopupType popupType, ConfirmDelegate confirmDelegate)
	{
		this.confirmDelegate = confirmDelegate;
		
		isOpen = true;
		gameObject.SetActive(true);
		
		OpeningAnim.Open(true);
		
		currentPopupType = popupType;
		switch (popupType)
		{
		case PopupType.MonsterAbility:
			Button1.SetKeyType(EInputType.Interact);
			SetButtonCountVisible(1);
			Description.text = Utils.LOCA("Use monster ability", ELoca.UI);
			break;
		case PopupType.SwitchMonsters:
			Button1.SetKeyType(EInputType.LeftMonster);
			Button2.SetKeyType(EInputType.RightMonster);
			SetButtonCountVisible(2);
			Description.text = Utils.LOCA("Change following monster", ELoca.UI);
			break;
		}
		
		// This object is the cinematic's owner, and Close passes the same object to EndCinematic.
		GameController.Instance.GameState.StartCinematic(this, false);
	}
	
	protected void SetButtonCountVisible(int count)
	{
		Button2.gameObject.SetActive(count >= 2);
		
		if (count == 1)
			Button1.transform.localPosition = originalButtonPos;
		else
		{
			// With two buttons, each sits 30 units to one side of the single-button spot.
			Button1.transform.localPosition = originalButtonPos + Vector3.left * 30;
			Button2.transform.localPosition = originalButtonPos + Vector3.right * 30;
		}
	}
	
	public void Close()
	{
		isOpen = false;
		
		OpeningAnim.Close(false);
		
		GameController.Instance.GameState.EndCinematic(this);
		
		// This call is made on every close, so Open must receive a non-null delegate or the call
		// throws.
		confirmDelegate();
	}
	
	private void Update()
	{
		if (isOpen)
		{
			if (InputController.Instance.GetContinueDown())
			{
				Close();
			}
		}
	}
}
