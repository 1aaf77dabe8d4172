/*
 * Shows one buff, special buff or debuff entry as an icon, a name and a description, and fades it
 * in or out. Each Show method fills the fields and then calls Open, which sets IsOpen; the overlay
 * checks that flag to close entries before reuse. The description's line spacing is chosen from
 * how many lines its formatted text takes.
 */
using UnityEngine;
using System.Linq;

public class BuffInfo : MonoBehaviour {
    public tk2dSprite Icon;
    public tk2dTextMesh Name;
    public tk2dTextMesh Description;
    
    public bool IsOpen { get; protected set; }

    public void ShowBuff(BuffManager.BuffType buffType, bool animate) {
        Icon.SetSprite(BuffManager.GetBuffIcon(buffType));
        Name.text = BuffManager.GetBuffName(buffType);
        SetDescriptionText(BuffManager.GetBuffDescription(buffType));
        Open(animate);
    }

    public void ShowSpecialBuff(SpecialBuff specialBuff, bool animate) {
        Icon.SetSprite(specialBuff.Icon);
        Name.text = specialBuff.Name;
        SetDescriptionText(specialBuff.Description);
        Open(animate);
    }

    public void ShowDebuff(BuffManager.DebuffType debuffType, bool animate) {
        Icon.SetSprite(BuffManager.GetDebuffIcon(debuffType));
        Name.text = BuffManager.GetDebuffName(debuffType);
        SetDescriptionText(BuffManager.GetDebuffDescription(debuffType));
        Open(animate);
    }

    /// <summary>
    /// When animated, the background fades in at once and the icon, name and description follow
    /// after 0.1 s. All colors are set transparent immediately, so nothing is visible before its
    /// tween starts.
    /// </summary>
    protected void Open(bool animate) {
        if (animate) {
            ColorTween.StartTween(gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.1f, ColorTween.Type.Linear, 0);
            ColorTween.StartTween(Icon.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.1f, ColorTween.Type.Linear, 0.1f);
            ColorTween.StartTween(Name.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.1f, ColorTween.Type.Linear, 0.1f);
            ColorTween.StartTween(Description.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.1f, ColorTween.Type.Linear, 0.1f);
            Icon.color = GameDefines.GrayZeroA;
            Name.color = GameDefines.GrayZeroA;
            Description.color = GameDefines.GrayZeroA;
            GetComponent<tk2dBaseSprite>().color = GameDefines.GrayZeroA;
        }else{
            Icon.color = GameDefines.Gray;
            Name.color = GameDefines.Gray;
            Description.color = GameDefines.Gray;
            GetComponent<tk2dBaseSprite>().color = GameDefines.Gray;
        }
        IsOpen = true;
    }

    /// <summary>
    /// Highlight markup is replaced before the line spacing is measured, so the line count matches
    /// the text that is shown.
    /// </summary>
    protected void SetDescriptionText(string text) {
        Description.text = GameDefines.ReplaceTextHighlights(text);
        UpdateLineSpacing();
    }

    /// <summary>
    /// Closing reverses the order: the children fade out first and the background 0.1 s later.
    /// IsOpen drops at once, even while the fade is still running.
    /// </summary>
    public void Close(bool animate=true) {
        if (animate) {
            ColorTween.StartTween(gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.1f, ColorTween.Type.Linear, 0.1f);
            ColorTween.StartTween(Icon.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.1f, ColorTween.Type.Linear, 0f);
            ColorTween.StartTween(Name.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.1f, ColorTween.Type.Linear, 0f);
            ColorTween.StartTween(Description.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.1f, ColorTween.Type.Linear, 0f);
        }else{
            Icon.color = GameDefines.GrayZeroA;
            Name.color = GameDefines.GrayZeroA;
            Description.color = GameDefines.GrayZeroA;
            GetComponent<tk2dBaseSprite>().color = GameDefines.GrayZeroA;
        }
        IsOpen = false;
    }

    /// <summary>
    /// The line count is the number of newlines plus one in the formatted text. Three or more lines
    /// get the tighter spacing of -4; one or two lines get -2.
    /// </summary>
    protected void UpdateLineSpacing() {
        string s = Description.FormatText(Description.text);
        int lines = s.Count(f => f == '\n') + 1;
        if (lines > 2) {
            Description.LineSpacing = -4f;
        }else{
            Description.LineSpacing = -2f;
        }
    }
}
