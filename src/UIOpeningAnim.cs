/*
 * Plays a staggered open animation on a menu. The root element unfolds and slides in first. Then
 * each element of SubElements and of any extra Columns unfolds from zero height and slides in from
 * 30 units to the right, each one later by a fixed step. Close ends the element slides, folds the
 * root and slides it away, and can deactivate it after the 0.1 s fold. Init lazily makes
 * SubElements non-null and records the root's resting local position once; the root's slides are
 * measured from that position.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOpeningAnim : MonoBehaviour {

    public float StartDelay;
    public float FollowUpDelay = 0.02f;
    public float NewColumnDelay = 0.04f;

    // Root is the only element in the first column
    public GameObject RootElement;

    // All elements of the second column. If there are more columns use Add() with the correct parameter
    public List<GameObject> SubElements;

    /// <summary>
    /// Filled only through Add; column 0 starts at the same time as SubElements, not after it.
    /// </summary>
    protected List<List<GameObject>> Columns = new List<List<GameObject>>();
    public Vector3 OriginalRootPos { get; set; }

    protected float currentTime;
    protected bool initialized;

	void Awake () {

	}

    public bool IsOpen { get; protected set; }

    public void Open(bool animateRoot=true)
    {
        Init();
        Timer.EndTimers(gameObject);

        if (RootElement != null && animateRoot)
        {
            RootElement.SetActive(true);
            AnimateElement(RootElement, StartDelay);
        }

        IsOpen = true;

        float startTime = StartDelay;
        if (animateRoot)
        {
            // The extra 0.1 s matches the root's 0.1 s animation. Example: with StartDelay 0,
            // FollowUpDelay 0.02 and NewColumnDelay 0.04, SubElements[2] starts at 0.14 and
            // Columns[1][1] at 0.1 + 0.04 + 0.02 = 0.16.
            startTime += 0.1f;
        }

        for (int i = 0; i < SubElements.Count; i++)
        {
            AnimateElement(SubElements[i], startTime + (i * FollowUpDelay));
        }

        for (int i = 0; i < Columns.Count; i++)
        {
            for (int j = 0; j < Columns[i].Count; j++)
            {
                AnimateElement(Columns[i][j], startTime + (i * NewColumnDelay + j * FollowUpDelay));
            }
        }

        // Unlike the guarded call above, this line requires RootElement to be set.
        RootElement.SetActive(true);
    }

    public void Close(bool disableGameObject = false)
    {
        for (int i = 0; i < SubElements.Count; i++)
        {
            PositionTween.EndTween(SubElements[i], false);
        }

        for (int i = 0; i < Columns.Count; i++)
        {
            for (int j = 0; j < Columns[i].Count; j++)
            {
                PositionTween.EndTween(Columns[i][j], false);
            }
        }


        if (RootElement != null)
        {
            ScaleTween.StartTween(RootElement, new Vector2(1,1), new Vector2(1, 0), 0.1f, ScaleTween.Type.Linear, 0.0f);
            PositionTween.StartTween(RootElement, OriginalRootPos, OriginalRootPos + Vector3.left * 100, 0.1f, PositionTween.Type.Linear, 0.0f);
        }

        IsOpen = false;

        if (disableGameObject)
        {
            // The timer length equals the 0.1 s fold, so the root is deactivated once the fold has
            // run.
            Timer.StartTimer(RootElement, 0.1f, CloseFinished);
        }
    }

    protected void CloseFinished()
    {
        RootElement.SetActive(false);
    }

    /// <summary>
    /// Searches Columns first, then SubElements; Init guarantees SubElements is non-null.
    /// </summary>
    public bool Contains(GameObject element)
    {
        Init();
        for (int i = 0; i < Columns.Count; i++)
        {
            for (int j = 0; j < Columns[i].Count; j++)
            {
                if (Columns[i][j] == element)
                {
                    return true;
                }

            }
        }

        return SubElements.Contains(element);
    }

    /// <summary>
    /// Elements already in any column or in SubElements are ignored, and missing columns up to the
    /// index are created empty. Example: Add(x, 2) with no columns creates three and puts x in the
    /// third.
    /// </summary>
    public void Add(GameObject element, int column = 0)
    {
        if (Contains(element))
        {
            return;
        }

        Init();
        while(Columns.Count <= column)
        {
            Columns.Add(new List<GameObject>());
        }

        Columns[column].Add(element);
    }

    /// <summary>
    /// Columns keep their count but are emptied, so later Add calls reuse them.
    /// </summary>
    public void Clear()
    {
        Init();
        SubElements.Clear();
        foreach (List<GameObject> column in Columns)
        {
            column.Clear();
        }
    }

    /// <summary>
    /// Each element starts at zero height and scales to full size over 0.1 s after the delay. The
    /// root slides in from 100 units right of OriginalRootPos, and every other element from 30
    /// units right of its current local position.
    /// </summary>
    public virtual void AnimateElement(GameObject element, float delay = 0f)
    {
        Vector2 scaleSquashed = new Vector2(1, 0);
        element.transform.localScale = scaleSquashed;
        ScaleTween.StartTween(element, scaleSquashed, Vector2.one, 0.1f, ScaleTween.Type.Linear, delay);
        
        if (element == RootElement)
        {
            PositionTween.StartTween(element, OriginalRootPos + Vector3.right * 100, OriginalRootPos, 0.1f, PositionTween.Type.Linear, delay);
        }
        else
        {
            Vector3 original = element.transform.localPosition;
            PositionTween.StartTween(element, original + Vector3.right * 30, original, 0.1f, PositionTween.Type.Linear, delay);
        }
    }

    /// <summary>
    /// Runs its body once; if the root is moved later, UpdateOriginalRootPos must be called to
    /// refresh the resting position.
    /// </summary>
    private void Init()
    {
        if (!initialized)
        {
            if (SubElements == null)
            {
                SubElements = new List<GameObject>();
            }

            UpdateOriginalRootPos();

            initialized = true;
        }
    }

    public void UpdateOriginalRootPos()
    {
        if (RootElement != null)
        {
            OriginalRootPos = RootElement.transform.localPosition;
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
