/*
 * Animates a GameObject's local Z rotation from a start angle to an end angle over a duration,
 * with an optional delay, one of three easing curves and a first-in, first-out queue of follow-up
 * tweens. The static helpers get or add the component and call Init, which either replaces the
 * running tween through SetCurrentTween or appends to QueuedTweens. Update counts down the delay,
 * then advances dTimeAcc each frame. Once dTimeAcc reaches the duration it calls EndTween, which
 * snaps to the end angle and then starts the next queued tween or disables the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RotationTween : MonoBehaviour
{
    [Serializable]
    public class RotationTweenData
    {
        public float startRotation;
        public float endRotation;
        public float duration;
        public RotationTween.Type type;
        public float delay;

        public RotationTweenData()
        {
        }
    }

    public enum Type
    {
        Linear,
        Accelerated,
        Decelerated
    }

    /// <summary>
    /// When set, Awake starts this tween at once, so a component configured this way plays without
    /// any Init call.
    /// </summary>
    public RotationTween.RotationTweenData TweenData;

    /// <summary>
    /// Tweens waiting to run in order; EndTween takes index 0 each time a tween finishes. A queued
    /// tween's delay only starts counting once it becomes current.
    /// </summary>
    public List<RotationTween.RotationTweenData> QueuedTweens;

    private RotationTween.RotationTweenData currentTween;
    
    /// <summary>
    /// Awake sets this to 0 and nothing here changes it, so EndTween(true) always returns the
    /// rotation to zero degrees.
    /// </summary>
    private float originalRotation;
    /// <summary>
    /// Seconds elapsed in the current tween after its delay; dividing by duration gives the 0..1
    /// progress.
    /// </summary>
    private float dTimeAcc;
    private float currentDelay;

    public RotationTween.RotationTweenData CurrentTween => currentTween;

    /// <summary>
    /// Builds a new tween record on each call. Enabling is needed because EndTween disables the
    /// component when the queue runs dry. With queued false the running tween is replaced and its
    /// progress is discarded, but QueuedTweens are kept and still follow it.
    /// </summary>
    public void Init(float startRotation, float endRotation, float duration, RotationTween.Type type = RotationTween.Type.Linear, float delay = 0.0f, bool queued = false)
    {
        RotationTween.RotationTweenData tween = new RotationTween.RotationTweenData();
        tween.endRotation = endRotation;
        tween.startRotation = startRotation;
        tween.duration = duration;
        tween.type = type;
        tween.delay = delay;
        this.enabled = true;

        if (queued)
        {
            if (QueuedTweens == null)
            {
                QueuedTweens = new List<RotationTween.RotationTweenData>();
            }
            QueuedTweens.Add(tween);
        }
        else
        {
            this.SetCurrentTween(tween);
        }


    }

    /// <summary>
    /// Resets elapsed time so the new tween starts at progress 0. With no delay the start angle is
    /// applied now; otherwise the rotation holds until Update's countdown applies it. A negative
    /// delay skips both the countdown and this snap, so the first Update moves straight from
    /// startRotation.
    /// </summary>
    protected void SetCurrentTween(RotationTween.RotationTweenData tween)
    {
        this.currentTween = tween;
        this.dTimeAcc = 0.0f;
        if (tween.delay == 0.0f)
        {
            this.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, tween.startRotation);
            this.currentDelay = 0.0f;
        }
        else
        {
            this.currentDelay = tween.delay;
        }
    }

    /// <summary>
    /// Snaps to the final or reset angle before moving on, so an interrupted tween never stops
    /// partway.
    /// </summary>
    public void EndTween(bool resetRotation = false)
    {
        if (resetRotation)
        {
            this.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, originalRotation);
        }
        else
        {
            this.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, this.currentTween.endRotation);
        }

        if (QueuedTweens != null && QueuedTweens.Count > 0)
        {
            this.SetCurrentTween(QueuedTweens[0]);
            QueuedTweens.RemoveAt(0);
        }
        else
        {
            // Stops Update from running; Init turns it back on.
            this.enabled = false;
        }
    }

    

    private void Awake()
    {
        originalRotation = 0.0f;

        if (TweenData != null)
        {
            this.SetCurrentTween(this.TweenData);
        }
    }

    private void Start()
    {
        
    }

    private void OnDisable()
    {
        EndTween(this.gameObject);
    }

    private void Update()
    {
        // When the countdown crosses zero the start angle is applied and the frame still returns.
        // Interpolation begins next frame, and the overshoot below zero is not counted toward
        // progress.
        if (this.currentDelay > 0f)
        {
            this.currentDelay -= Time.deltaTime;
            if (this.currentDelay <= 0f)
            {
                this.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, this.currentTween.startRotation);
            }

            return;
        }

        this.dTimeAcc += Time.deltaTime;
        switch (this.currentTween.type)
        {
            case RotationTween.Type.Linear:
                // Mathf.Lerp clamps its fraction to 0..1, so the last frame's overshoot past
                // duration lands exactly on endRotation.
                this.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(this.currentTween.startRotation, this.currentTween.endRotation, this.dTimeAcc / this.currentTween.duration));
                if (this.dTimeAcc >= this.currentTween.duration)
                {
                    this.EndTween(false);
                    break;
                }
                break;
            case RotationTween.Type.Accelerated:
                // Quadratic ease-in: at half the duration, 0.5 squared is 0.25 of the way to the
                // end angle.
                float lerp1 = Mathf.Pow(this.dTimeAcc / this.currentTween.duration, 2f);
                this.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(this.currentTween.startRotation, this.currentTween.endRotation, lerp1));
                if (this.dTimeAcc >= this.currentTween.duration)
                {
                    this.EndTween(false);
                    break;
                }
                break;
            case RotationTween.Type.Decelerated:
                // Cubic ease-out: at half the duration, 1 - 0.5^3 = 0.875 of the way. Past the
                // duration the value exceeds 1, which Lerp clamps.
                lerp1 = 1.0f - Mathf.Pow(1.0f - this.dTimeAcc / this.currentTween.duration, 3f);
                this.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(this.currentTween.startRotation, this.currentTween.endRotation, lerp1));
                if (this.dTimeAcc >= this.currentTween.duration)
                {
                    this.EndTween(false);
                    break;
                }
                break;
        }
    }

    public static void QueueTween(
        GameObject gameObject,
        float startRotation,
        float endRotation,
        float duration,
        RotationTween.Type type = RotationTween.Type.Linear,
        float delay = 0.0f)
    {
        RotationTween tween = gameObject.GetComponent<RotationTween>();
        if (tween == null)
        {
            tween = gameObject.AddComponent<RotationTween>();

        }
        tween.Init(startRotation, endRotation, duration, type, delay, true);

    }

    /// <summary>
    /// Replaces the running tween at once. When the component is added here on an active object,
    /// its Awake runs inside AddComponent, before Init overrides what Awake set.
    /// </summary>
    public static void StartTween(
        GameObject gameObject,
        float startRotation,
        float endRotation,
        float duration,
        RotationTween.Type type = RotationTween.Type.Linear,
        float delay = 0.0f)
    {

        RotationTween tween = gameObject.GetComponent<RotationTween>();
        if (tween == null)
        {
            tween = gameObject.AddComponent<RotationTween>();
            
        }
        tween.Init(startRotation, endRotation, duration, type, delay);

    }

    /// <summary>
    /// Returns without touching the rotation when the object has no RotationTween or the component
    /// is already disabled.
    /// </summary>
    public static void EndTween(GameObject gameObject, bool resetRotation = false)
    {
        RotationTween component = gameObject.GetComponent<RotationTween>();
        if (!(component != null) || !component.enabled)
        {
            return;
        }

        component.EndTween(resetRotation);
        
    }

    
}
