/*
 * Shows a running combo counter and the matching damage percentage in a panel that slides in from
 * a direction-dependent side, like the combo banner. After UpdateHits, Update raises the displayed
 * hits by UpdateSpeed per second until it reaches the combo meter's hit counter, so the number
 * rolls up instead of jumping. Hide slides the panel out and can schedule Show again 0.2 s later,
 * which resets the count and recomputes the side for the new turn.
 */
using UnityEngine;

public class ComboView : MonoBehaviour
{

	public tk2dTextMesh Hits = null;
	public tk2dTextMesh Damage = null;
	public tk2dTiledSprite Background = null;

	public float UpdateSpeed = 4.0f;

	protected float displayedHits;
	protected bool isUpdating;

	protected Vector3 originPos;

	protected int direction;

	public bool IsVisible
	{
		get;
		protected set;
	}

	protected void Start()
	{
		gameObject.SetActive(false);
	}

	void Awake()
	{
		originPos = transform.localPosition;
	}

	public void Show()
	{
		IsVisible = true;

		gameObject.SetActive(true);
		// Resets the count before the panel slides in, so it starts at combo 0 and 100%.
		Clear();

		direction = CombatController.Instance.Direction;
		if (!CombatController.Instance.IsPlayerTurn)
			direction *= -1;

		if(direction==1)
		{
			// move to left
			Hits.anchor = TextAnchor.MiddleLeft;
			Damage.anchor = TextAnchor.MiddleLeft;
		}
		else
		{
			// move to right
			Hits.anchor = TextAnchor.MiddleRight;
			Damage.anchor = TextAnchor.MiddleRight;
		}

		Hits.transform.localPosition = Utils.VectorChangeX(Hits.transform.localPosition, direction * -Mathf.Abs(Hits.transform.localPosition.x));
		Damage.transform.localPosition = Utils.VectorChangeX(Damage.transform.localPosition, direction * -Mathf.Abs(Damage.transform.localPosition.x));

		originPos.x = Mathf.Abs(originPos.x) * -direction;

		Vector3 startPos = originPos;
		startPos.x += Background.dimensions.x*-direction;
		PositionTween.StartTween(gameObject, startPos, originPos, 0.1f);
	}

	public void Hide(bool showAfterwards=false)
	{
		Vector3 endPos = originPos;
		endPos.x += Background.dimensions.x * -direction;
		PositionTween.StartTween(gameObject, originPos, endPos, 0.1f);
		IsVisible = false;

		if (showAfterwards)
			Timer.StartTimer(gameObject, 0.2f, Show);
	}

	public void UpdateHits()
	{
		isUpdating = true;
	}

	protected void Update()
	{
		if (isUpdating)
		{
			displayedHits += Time.deltaTime * UpdateSpeed;
			// On overshoot the display snaps to the real counter and counting stops.
			if (displayedHits > CombatController.Instance.ComboMeter.HitCounter)
			{
				displayedHits = CombatController.Instance.ComboMeter.HitCounter;
				isUpdating = false;
			}

			UpdateText();
		}
	}

	protected void UpdateText()
	{
		Hits.text = Utils.LOCA("Combo", ELoca.UI) + ": " + GameDefines.FormatTextAsInfo(Mathf.CeilToInt(displayedHits).ToString());
		// Damage is 100% plus 5% per displayed hit, rounded up: 2.3 hits shows combo 3 and
		// ceil(111.5) = 112%.
		Damage.text = Utils.LOCA("Damage", ELoca.UI) + ": " + GameDefines.FormatTextAsInfo((Mathf.CeilToInt(100f + displayedHits * 5)) + "%");
		return;
	}

	public void Clear()
	{
		displayedHits = 0;
		isUpdating = false;
		UpdateText();
	}

}
