using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The torches that need to be enkindled in one room (by attacking them)
/// </summary>
public class Torch : Interactable
{
    #region inspector

    /// <summary>
    /// How quick the gameobject changes objects while it's burning
    /// </summary>
    public float SpeedMultiplier = 1f;

    /// <summary>
    /// How quick the inner objects flicker
    /// </summary>
    public float InnerSpeedMultiplier = 5f;

    /// <summary>
    /// Contribution of the inner light waves to the maximal intensity of the gameobject
    /// becomes 0 to 1
    /// </summary>
    public float InnerIntensity = 0.25f;

    /// <summary>
    /// How strong the light-object flickers.
    /// becomes 0 to 1
    /// </summary>
    public float AlphaFlickerRange = 0.1f;

    ///<summary>
    /// How strong the Background light flickers
    /// becomes 0 to 1
    /// </summary>
    public float BackgroundFlickerRange = 0.1f;

    ///<summary>
    /// How strong the enkindled object changes size while it burns
    /// becomes 0 to 1
    ///</summary>
    public float SizeFlickerRange = 0.1f;

    ///<summary>
    /// how strong the flickering rate changes
    /// becomes 0 to 1
    ///</summary>
    public float FlickerSpeedRange = 0.3f;

    ///<summary>
    /// How quick the flickeringRateRange changes (0 = never, 1 = a lot)
    /// Becomes 0 to 1
    ///</summary>
    public float FlickerSpeedRate = 1.5f;

    public float timeOffset;

    public tk2dSprite BrightTorch;

    public tk2dSprite TorchLight;

    public tk2dSprite Background;

    public List<ParticleSystem> Particles;

    public bool IsEnkindled = true;

    /// <summary>
    /// The bool set when the torch is enkindled
    /// </summary>
    public string ActivatesBoolOnEnkindle = string.Empty;

    #endregion

    #region Protected members

    protected Color lightColor;
    protected Color backgroundColor;

    protected float time;

    #endregion

    #region Properties

    public float EnkindlingTime { get; protected set; } // how long after being enkindled the bool gets set that activates the bridge (Kein Plan warum, als Platzhalter so)

    #endregion

    #region Public methodes

    public override bool CanInteract()
    {
        return false;
    }

    #endregion

    #region Protected methodes

    protected override void Start()
    {
        base.Start();

        if (GameController.Instance == null)
            return;

        // Colours are captured before any hiding below, because they are the targets the enkindle
        // tweens fade back to.
        lightColor = TorchLight.color;
        
        
        if (Background != null)
            backgroundColor = Background.color;

        time = timeOffset;


        // Registration happens only when a GameController exists; without one Start returns early
        // and the torch is never listed.
        GameController.Instance.Torches.Add(this);
        
        // light out system
        if (!IsEnkindled)
        { 
            // hot fix, sollte an sich nicht passieren, dass ein gebrannter nochmal ausgemacht wird
            if (PlayerController.Instance.Minimap.CurrentEntry.IsInteractableActivated(ID))
            {
                IsEnkindled = true;
            }
            else 
            {
                if (Particles != null)
                    foreach(var p in Particles)
                        p.Stop();


                if (Background != null)
                    Background.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, 0);

                BrightTorch.color = new Color(BrightTorch.color.r, BrightTorch.color.g, BrightTorch.color.b, 0);

                TorchLight.color = new Color(lightColor.r, lightColor.g, lightColor.b, 0);
            }
        }
        // hot fix, sollte an sich nicht passieren, dass eine unbrennende Fackel eine Dialogvariable auf true setzt
        if (IsEnkindled && ActivatesBoolOnEnkindle != string.Empty)
        {
            ProgressManager.Instance.SetBool(ActivatesBoolOnEnkindle, true);
        }

    }

    protected override void Update()
    {

        if (IsEnkindled)
        {

            // Normalised flicker value in 0..1: main wave (1+sin) spans 0..2, the inner wave adds
            // 0..2*InnerIntensity, so dividing by 2+2*InnerIntensity keeps the sum in range.
            // Example with InnerIntensity 0.25: both peaks give (2+0.5)/2.5 = 1.
            float innerIntensityNormelized = (1 + Mathf.Sin(time * SpeedMultiplier) + (1 + Mathf.Sin(time * InnerSpeedMultiplier * SpeedMultiplier)) * InnerIntensity) / (2 + 2 * InnerIntensity);


            // Light shrinks as intensity rises; with SizeFlickerRange 0.1 the scale stays between
            // 0.9 and 1.
            float newSize = 1 - SizeFlickerRange * innerIntensityNormelized;
            TorchLight.transform.localScale = new Vector3(newSize, newSize, newSize);
                
            

            // While the enkindle countdown runs, time does not advance and colours are left to the
            // tweens started in Enkindle, so flicker only resumes once the fade-in is done.
            if (EnkindlingTime > 0)
            {
                EnkindlingTime -= Time.deltaTime;
                // The story flag is set only once, on the frame the countdown crosses zero, and
                // only when a flag name is configured.
                if (EnkindlingTime <= 0 && ActivatesBoolOnEnkindle != string.Empty)
                {
                    ProgressManager.Instance.SetBool(ActivatesBoolOnEnkindle, true);
                }
            }
            else
            {
                // Flicker speed itself oscillates; with FlickerSpeedRange 0.3 time advances at
                // 0.7x to 1.3x real time.
                float flickeringRate = 1 + Mathf.Sin(time * FlickerSpeedRate) * FlickerSpeedRange;

                time += Time.deltaTime * flickeringRate;

                BrightTorch.color = new Color(BrightTorch.color.r, BrightTorch.color.g,BrightTorch.color.b, 1 - innerIntensityNormelized);
                
                // Alpha is scaled from the colour captured in Start, so the flicker never exceeds
                // the authored alpha.
                TorchLight.color = new Color(lightColor.r, lightColor.g, lightColor.b, lightColor.a * (1 - AlphaFlickerRange * innerIntensityNormelized));
                
                if (Background != null)
                {
                    Background.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, backgroundColor.a * (1 - BackgroundFlickerRange * innerIntensityNormelized));
                }
            }

        }
    }

    

    #endregion

    public override void TriggeredByAttack(AttackAbility action)
    {
        if (!IsEnkindled)
        {
            Enkindle();
            

        }
    }







    #region Private methods

    void Enkindle()
    {
        IsEnkindled = true;

        // One-second delay before the flag is set; matches the one-second background and
        // bright-torch tweens.
        EnkindlingTime = 1;

        foreach(var p in Particles)
            p.Play();
        
        
        if (Background != null)
            ColorTween.StartTween(Background.gameObject, Background.color, backgroundColor, 1, ColorTween.Type.Linear, 0f);

        ColorTween.StartTween(BrightTorch.gameObject, BrightTorch.color, new Color(BrightTorch.color.r, BrightTorch.color.g, BrightTorch.color.b), 1, ColorTween.Type.Linear, 0f);

        ColorTween.StartTween(TorchLight.gameObject, TorchLight.color, lightColor, 0.5f, ColorTween.Type.Linear, 0f);
        
        
        // Recording the activation on the minimap entry is what makes Start keep this torch lit
        // next time.
        PlayerController.Instance.Minimap.CurrentEntry.ActivateInteractable(ID);

    }

    #endregion
}
