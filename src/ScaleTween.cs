/*
 * Animates a GameObject's local scale between two sizes, with an optional delay, five curve types
 * including a one-shot and an endless pulse, and a first-in, first-out queue of follow-up tweens.
 * Static helpers get or add the component and call Init, which replaces the running tween or
 * appends to QueuedTweens. Update counts down the delay, then advances dTimeAcc and evaluates the
 * curve. Every type except PulseEndless calls EndTween once dTimeAcc reaches the duration.
 * EndTween snaps to the final scale and then starts the next queued tween or disables the
 * component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScaleTween : MonoBehaviour
{
    [Serializable]
    public class ScaleTweenData
    {
        public Vector3 startScale;
        public Vector3 endScale;
        public float duration;
        public ScaleTween.Type type;
        public float delay;

        public ScaleTweenData()
        {
        }
    }

    public enum Type
    {
        Linear,
        PulseOnce,
        PulseEndless,
        Accelerated,
        Decelerated
    }

    public ScaleTween.ScaleTweenData TweenData;

    /// <summary>
    /// Tweens waiting to run in order; EndTween takes index 0 when the current tween finishes, and
    /// its delay only then starts counting.
    /// </summary>
    public List<ScaleTween.ScaleTweenData> QueuedTweens;

    private ScaleTween.ScaleTweenData currentTween;
    
    /// <summary>
    /// Awake sets this to Vector3.one and nothing here changes it, so EndTween(true) restores unit
    /// scale, not the scale the object had before the tween.
    /// </summary>
    private Vector3 originScale;
    /// <summary>
    /// Seconds elapsed after the delay; divided by duration to get progress.
    /// </summary>
    private float dTimeAcc;
    private float currentDelay;

    public ScaleTween.ScaleTweenData CurrentTween => currentTween;

    /// <summary>
    /// The 2D inputs convert to Vector3 with z = 0, so z is forced to 1 to keep the object from
    /// being scaled flat on that axis. Tweens assigned to TweenData directly do not pass through
    /// this step. Enabling restarts Update after EndTween has disabled it.
    /// </summary>
    public void Init(Vector2 startScale, Vector2 endScale, float duration, ScaleTween.Type type = ScaleTween.Type.Linear, float delay = 0.0f, bool queued = false)
    {
        ScaleTween.ScaleTweenData tween = new ScaleTween.ScaleTweenData();
        tween.endScale = (Vector3)endScale;
        tween.endScale.z = 1f;
        tween.startScale = (Vector3)startScale;
        tween.startScale.z = 1f;
        tween.duration = duration;
        tween.type = type;
        tween.delay = delay;
        this.enabled = true;

        if (queued)
        {
            if (QueuedTweens == null)
            {
                QueuedTweens = new List<ScaleTween.ScaleTweenData>();
            }
            QueuedTweens.Add(tween);
        }
        else
        {
            this.SetCurrentTween(tween);
        }


    }

    /// <summary>
    /// Resets progress to 0. With no delay the start scale is applied now; otherwise Update applies
    /// it when the countdown reaches zero.
    /// </summary>
    protected void SetCurrentTween(ScaleTween.ScaleTweenData tween)
    {
        this.currentTween = tween;
        this.dTimeAcc = 0.0f;
        if (tween.delay == 0.0f)
        {
            this.transform.localScale = tween.startScale;
            this.currentDelay = 0.0f;
        }
        else
        {
            this.currentDelay = tween.delay;
        }
    }

    /// <summary>
    /// Pulse tweens finish where they began, so they snap to startScale instead of endScale.
    /// EndTween is the only way a PulseEndless tween stops, and until it does, later queued tweens
    /// wait.
    /// </summary>
    public void EndTween(bool resetScale = false)
    {
        if (resetScale)
        {
            this.transform.localScale = originScale;
        }
        else if (this.currentTween.type == ScaleTween.Type.PulseEndless || this.currentTween.type == ScaleTween.Type.PulseOnce)
        {
            this.transform.localScale = this.currentTween.startScale;
        }
        else
        {
            this.transform.localScale = this.currentTween.endScale;
        }

        if (QueuedTweens != null && QueuedTweens.Count > 0)
        {
            this.SetCurrentTween(QueuedTweens[0]);
            QueuedTweens.RemoveAt(0);
        }
        else
        {
            this.enabled = false;
        }
    }

    private void Awake()
    {
        originScale = Vector3.one;

        if (TweenData != null)
        {
            this.SetCurrentTween(this.TweenData);
        }
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        if (currentDelay > 0f)
        {
            // When the countdown crosses zero the start scale is applied, and interpolation begins
            // on the next frame.
            currentDelay -= Time.deltaTime;
            if (currentDelay <= 0f)
            {
                transform.localScale = currentTween.startScale;
            }

            return;
        }
        else
        {
            dTimeAcc += Time.deltaTime;
            switch (this.currentTween.type)
            {
                case ScaleTween.Type.Linear:
                    // Vector3.Lerp clamps its fraction, so the last frame's overshoot lands
                    // exactly on endScale.
                    this.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, this.dTimeAcc / this.currentTween.duration);
                    if (this.dTimeAcc >= this.currentTween.duration)
                    {
                        this.EndTween(false);
                        break;
                    }
                    break;
                // The first half of the duration grows from start to end and the second half
                // shrinks back. Example: duration 1 and dTimeAcc 0.75 give dt1 0.75, so the second
                // branch lerps from end to start with 0.5, halfway back.
                case ScaleTween.Type.PulseOnce:
                    float dt1 = this.dTimeAcc / this.currentTween.duration;
                    if (dt1 < 0.5f)
                    {
                        this.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, dt1 * 2f);
                    }
                    else
                    {
                        this.transform.localScale = Vector3.Lerp(this.currentTween.endScale, this.currentTween.startScale, (dt1 - 0.5f) * 2f);
                    }

                    if (this.dTimeAcc >= this.currentTween.duration)
                    {
                        this.EndTween(false);
                        break;
                    }
                    break;
                case ScaleTween.Type.PulseEndless:
                    // Cosine wave mapped to 0..1: 0 at dTimeAcc 0, 1 at half the duration, 0 again
                    // at the full duration, then repeating. No completion check follows, so the
                    // pulse runs until EndTween is called.
                    float dt2 = 0.5f - 0.5f * Mathf.Cos(this.dTimeAcc / this.currentTween.duration * 2f * Mathf.PI);
                    this.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, dt2);
                    break;
                case ScaleTween.Type.Accelerated:
                    // Quadratic ease-in: half the duration gives 0.25 of the way.
                    float dt3 = Mathf.Pow(this.dTimeAcc / this.currentTween.duration, 2f);
                    this.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, dt3);
                    if (this.dTimeAcc >= this.currentTween.duration)
                    {
                        this.EndTween(false);
                        break;
                    }
                    break;
                case ScaleTween.Type.Decelerated:
                    // Cubic ease-out: half the duration gives 1 - 0.125 = 0.875 of the way. Values
                    // past 1 after the duration are clamped by Lerp.
                    float dt4 = 1f - Mathf.Pow(1.0f - this.dTimeAcc / this.currentTween.duration, 3f);
                    this.transform.localScale = Vector3.Lerp(this.currentTween.startScale, this.currentTween.endScale, dt4);
                    if (this.dTimeAcc >= this.currentTween.duration)
                    {
                        this.EndTween(false);
                        break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Appends after the tweens already queued, adding the component first if the object lacks one.
    /// </summary>
    public static void QueueTween(
        GameObject gameObject,
        Vector2 startScale,
        Vector2 endScale,
        float duration,
        ScaleTween.Type type = ScaleTween.Type.Linear,
        float delay = 0.0f)
    {
        ScaleTween tween = gameObject.GetComponent<ScaleTween>();
        if (tween == null)
        {
            tween = gameObject.AddComponent<ScaleTween>();

        }
        tween.Init(startScale, endScale, duration, type, delay, true);

    }

    /// <summary>
    /// Replaces the running tween at once; any queued tweens still follow it.
    /// </summary>
    public static void StartTween(
        GameObject gameObject,
        Vector2 startScale,
        Vector2 endScale,
        float duration,
        ScaleTween.Type type = ScaleTween.Type.Linear,
        float delay = 0.0f)
    {

        ScaleTween tween = gameObject.GetComponent<ScaleTween>();
        if (tween == null)
        {
            tween = gameObject.AddComponent<ScaleTween>();
            
        }
        tween.Init(startScale, endScale, duration, type, delay);

    }

    /// <summary>
    /// Returns without changing the scale when the object has no ScaleTween or the component is
    /// already disabled.
    /// </summary>
    public static void EndTween(GameObject gameObject, bool resetScale = false)
    {
        ScaleTween component = gameObject.GetComponent<ScaleTween>();
        if (!(component != null) || !component.enabled)
        {
            return;
        }

        component.EndTween(resetScale);
        
    }

    
}
