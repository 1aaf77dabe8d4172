/*
 * Shows a floating number or label that drifts away, then fades out and destroys itself. Awake
 * builds a two-state machine: Float lasts FloatDuration, then Fade lasts FadeDuration. InitText or
 * InitDamage must follow, since they set the text and enter Float. Update advances the machine and
 * moves the object by CurrentSpeed, which FloatAcceleration changes each frame.
 */
using UnityEngine;

public class DamageNumber : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite Indicator;

    [SerializeField]
    private float PulseDuration = 0.2f;

    [SerializeField]
    private float FloatDuration = 1.0f;

    [SerializeField]
    private float FadeDuration = 1.0f;

    [SerializeField]
    private Vector2 FloatSpeed = new Vector2(10, 50);

    [SerializeField]
    private Vector2 FloatAcceleration = new Vector2(0, -30);

    [SerializeField]
    private float PulseScale = 2.0f;

    private tk2dTextMesh text;
    private StateMachine<States> state;
    /// <summary>
    /// Multiplies horizontal speed and acceleration, so its sign picks which way the number drifts.
    /// </summary>
    private int direction;

    public Vector2 CurrentSpeed { get; set; }

    public enum IndicatorType
    {
        Weak,
        Neutral,
        Resist
    }

	protected enum States
    {
        Float,
        Fade,
    }

    void Awake()
    {
        text = GetComponent<tk2dTextMesh>();

        state = new StateMachine<States>();

        // Float has no callbacks; on timeout it moves on to Fade.
        state.GetState(States.Float).FollowUpState = States.Fade;
        state.GetState(States.Float).StateDefaultDuration = FloatDuration;

        state.GetState(States.Fade).StateEnterFunction = OnFadeStart;
        state.GetState(States.Fade).TimeoutFunction = OnFadeFinished;
        state.GetState(States.Fade).StateDefaultDuration = FadeDuration;
    }

    public void InitText(string text, int direction, Color color, bool pulse, IndicatorType indicatorType = IndicatorType.Neutral)
    {
        this.text.text = text;
        this.direction = direction;
        this.text.color = color;

        state.SetState(States.Float);

        if (pulse)
        {
            ScaleTween.StartTween(gameObject, Vector2.one, Vector2.one * PulseScale, PulseDuration, ScaleTween.Type.PulseOnce);
        }

        CurrentSpeed = new Vector2(FloatSpeed.x * direction, FloatSpeed.y);

        if (Indicator != null)
        {
            // Neutral hides the indicator; the sprite is still set to ResistanceSign but not
            // shown.
            Indicator.gameObject.SetActive(indicatorType != IndicatorType.Neutral);

            Indicator.SetSprite(indicatorType == IndicatorType.Weak ? "WeaknessSign" : "ResistanceSign");

            // Placed right of the text, at half the estimated width of the passed string plus 5
            // units; the weakness sign sits one unit higher than the resistance sign.
            Indicator.transform.localPosition = new Vector3(Mathf.RoundToInt(this.text.GetEstimatedMeshBoundsForString(text).size.x / 2) + 5,
                indicatorType == IndicatorType.Weak ? 0 : -1, 0);
        }
    }

    public void InitDamage(int number, int direction, float damageModifier = 1.0f, bool showMiss = true)
    {
        IndicatorType indicatorType = IndicatorType.Neutral;

        // A modifier of 1.5 marks a weakness, 0.5 a resistance, and 1.0 neither.
        if (damageModifier > 1.2f)
        {
            indicatorType = IndicatorType.Weak;
        }
        else if (damageModifier < 0.8f)
        {
            indicatorType = IndicatorType.Resist;
        }

        // Zero shows the localized miss text unless showMiss is false, in which case it shows 0;
        // both keep the current text colour.
        if (number != 0 || !showMiss)
        {
            InitText(number.ToString(), direction, this.text.color, true, indicatorType);
        }
        else
        {
            // Use default neutral color for miss text
            InitText(Utils.LOCA("miss", ELoca.UI), direction, this.text.color, true, IndicatorType.Neutral);
        }
    }

    void Start()
    {
    }

    void Update()
    {
        state.Update();

        Vector2 thisAcceleration = FloatAcceleration;
        thisAcceleration.x *= direction;
        // Example: FloatSpeed (10, 50), acceleration (0, -30) and direction -1 start at (-10, 50);
        // after one second the upward speed is 20.
        CurrentSpeed += thisAcceleration * Time.deltaTime;

        transform.position = transform.position + new Vector3(CurrentSpeed.x * Time.deltaTime, CurrentSpeed.y * Time.deltaTime, 0);
    }

    public void OnFadeStart()
    {
        Color newColor = text.color;
        newColor.a = 0f;

        // Tweens alpha to zero over FadeDuration, matching the Fade state, whose timeout then
        // destroys the object.
        ColorTween.StartTween(gameObject, text.color, newColor, FadeDuration, ColorTween.Type.Linear);
        if (Indicator != null)
        {
            ColorTween.StartTween(Indicator.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, FadeDuration, ColorTween.Type.Linear);
        }
    }

    public void OnFadeFinished()
    {
        Destroy(gameObject);
    }
}
