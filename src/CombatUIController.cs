/*
 * Groups the combat screen's UI sub views behind a static Instance that returns the CombatUI held
 * by UIController instead of keeping its own reference. Awake activates the sub views so each runs
 * its own Awake and Start; several, such as CombatMenu, ComboMessage, ComboView, ExpScreen and
 * LevelSelectMenu, deactivate themselves again in Start. StartCombat mirrors the menu and combo
 * view horizontally to match the battle direction.
 */
using UnityEngine;

public class CombatUIController : MonoBehaviour
{
	public static CombatUIController Instance
	{
		get
		{
			return UIController.Instance.CombatUI;
		}
	}

	// sub components
	public CombatMenu Menu = null;
	public ResultScreen ResultScreen = null;
	public ExpScreen ExpScreen = null;
	public VictoryScreen VictoryScreen = null;
	public SkillTooltip Tooltip = null;
	public ComboView ComboView = null;
	public MonsterInfo MonsterInfo = null;
	public ActionTitle ActionTitle = null;
	public TurnTitle TurnTitle = null;
	public CombatItemMenu ItemMenu = null;
	public LevelSelectMenu LevelSelect = null;
	public ItemTooltip ItemTooltip = null;
	public ComboMessage ComboMessage = null;
	public StartCombatMenu StartMenu;
	public AllSelectionProxy AllSelectionProxy;
	public BackupMonsterList PlayerBackupMonsters = null;
	public BackupMonsterList EnemyBackupMonsters = null;

	protected void Awake()
	{
		// will be deactivated on start
		Menu.gameObject.SetActive(true);
		ResultScreen.gameObject.SetActive(true);
		ExpScreen.gameObject.SetActive(true);
		VictoryScreen.gameObject.SetActive(true);
		Tooltip.gameObject.SetActive(true);
		ComboView.gameObject.SetActive(true);
		MonsterInfo.gameObject.SetActive(true);
		ActionTitle.gameObject.SetActive(true);
		TurnTitle.gameObject.SetActive(true);
		ItemMenu.gameObject.SetActive(true);
		ItemTooltip.gameObject.SetActive(true);
		ComboMessage.gameObject.SetActive(true);
		StartMenu.gameObject.SetActive(true);
		LevelSelect.gameObject.SetActive(true);
		PlayerBackupMonsters.gameObject.SetActive(true);
		EnemyBackupMonsters.gameObject.SetActive(true);

	}
	
	public void StartCombat()
	{
		// mirror everything
		Vector3 menuPos = Menu.transform.localPosition;
		// Only the magnitude of the stored x is kept, so repeated calls land on the same side for
		// a given direction: with Direction 1 an x of 40 or -40 becomes -40, with Direction -1 it
		// becomes 40.
		menuPos.x = Mathf.Abs(menuPos.x) * GameController.Instance.Combat.Direction * -1.0f;
		Menu.transform.localPosition = menuPos;

		Vector3 comboPos = ComboView.transform.localPosition;
		// Same formula as the menu, so for a given direction the combo view sits on the same side
		// as the menu.
		comboPos.x = Mathf.Abs(comboPos.x) * -GameController.Instance.Combat.Direction;
		ComboView.transform.localPosition = comboPos;
	}

	protected void Start()
	{
	}

	protected void Update()
	{
	}

}
