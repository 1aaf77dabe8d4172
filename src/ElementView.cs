/*
 * Shows a monster's element weaknesses and resistances, taken from its passives, and the damage
 * kinds its actions deal. SetMonster hides all icon slots, mirrors their x offsets to the given
 * direction, and fills slots from the front using running counters. It then shifts each group's
 * label icon by 6 units per filled slot. SetHighlighted switches every icon between gray and a
 * darker tone.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElementView : MonoBehaviour {

    public List<tk2dSprite> Weaknesses;
    public List<tk2dSprite> Resists;
    public List<tk2dSprite> Attacks;
    public tk2dSprite PhysicalIcon;
    public tk2dSprite MagicalIcon;
    public tk2dSprite WeaknessIcon;
    public tk2dSprite ResistIcon;
    public GameObject AttackElementContainer;

    protected int weaknessCounter;
    protected int resistCounter;
    protected int attackCounter;

    void Awake() {
    }

    public void SetMonster(Monster monster, int direction) {
        // Slots are hidden and counters reset on each call, so a previous monster's icons never
        // remain.
        ClearElements(Weaknesses, direction);
        ClearElements(Resists, direction);
        ClearElements(Attacks, direction);
        weaknessCounter = 0;
        resistCounter = 0;
        attackCounter = 0;

        foreach (PassiveSkill p in monster.SkillManager.Passives) {
            PassiveElementModifier m = p as PassiveElementModifier;
            if (m != null) {
                // A positive modifier counts as a weakness; zero or negative counts as a
                // resistance. Slots are filled by counter, so each list needs as many sprites as
                // there are element passives of that kind.
                if (m.Modifier > 0) {
                    SetIcon(Weaknesses, weaknessCounter, m.Element);
                    weaknessCounter++;
                }else{
                    SetIcon(Resists, resistCounter, m.Element);
                    resistCounter++;
                }
            }
        }
        // Slots 1 to 4 mark elements by their enum value, slot 5 marks physical damage and slot 6
        // magical damage. Each element is counted once, however many actions use it.
        bool[] present = new bool[7];
        int elementCount = 0;
        foreach(BaseAction action in monster.SkillManager.Actions) {
            ActionDamage damageAction = action.GetComponent<ActionDamage>();
            if (damageAction != null) {
                present[5] |= damageAction.Type == EDamageType.Physical;
                present[6] |= damageAction.Type == EDamageType.Magical;
                if (damageAction.Element != EElement.None && !present[(int) damageAction.Element]) {
                    elementCount++;
                    present[(int) damageAction.Element] = true;
                }
            }
        }
        PhysicalIcon.gameObject.SetActive(present[5]);
        MagicalIcon.gameObject.SetActive(present[6]);
        // The magical icon sits 8 units toward the direction side only when the physical icon also
        // shows; otherwise it sits at zero.
        MagicalIcon.transform.localPosition = present[5] ? new Vector3(-8 * direction, 0, 0) : new Vector3(0, 0, 0);
        // The absolute x is taken and the sign of direction reapplied, so a repeated call with the
        // same direction does not flip the icon back.
        PhysicalIcon.transform.localPosition = Utils.VectorChangeX(
            PhysicalIcon.transform.localPosition, Mathf.Abs(PhysicalIcon.transform.localPosition.x) * direction
            );
        // Only elements 1 to 4 get attack icons, placed in enum order.
        for (int i = 1; i < 5; i++) {
            if (present[i]) {
                SetIcon(Attacks, attackCounter, (EElement) i);
                attackCounter++;
            }
        }
        // With 3 weaknesses and direction 1, the weakness label moves to x = -18; direction -1
        // mirrors it to 18.
        WeaknessIcon.transform.localPosition = new Vector3(weaknessCounter * -6 * direction, WeaknessIcon.transform.localPosition.y, 0);
        ResistIcon.transform.localPosition = new Vector3(resistCounter * -6 * direction, ResistIcon.transform.localPosition.y, 0);
        AttackElementContainer.transform.localPosition = new Vector3(attackCounter * -6 * direction, AttackElementContainer.transform.localPosition.y, 0);
    }

    void SetIcon(List<tk2dSprite> elements, int index, EElement icon) {
        // The caller's counter picks the slot, so filled slots are always contiguous from index 0.
        elements[index].gameObject.SetActive(true);
        elements[index].SetSprite(GameDefines.GetElementIconString(icon));
    }

    void ClearElements(List<tk2dSprite> elements, int direction) {
        foreach (tk2dSprite e in elements) {
            e.transform.localPosition = Utils.VectorChangeX(e.transform.localPosition, Mathf.Abs(e.transform.localPosition.x) * direction);
            e.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The highlighted state uses Gray for every element sprite and label; otherwise all of them
    /// use the same dimmer 0.35 gray.
    /// </summary>
    public void SetHighlighted(bool highlighted) {
        SetElementsHighlighted(Weaknesses, highlighted);
        SetElementsHighlighted(Resists, highlighted);
        SetElementsHighlighted(Attacks, highlighted);
        PhysicalIcon.color = highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f);
        MagicalIcon.color = highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f);
        ResistIcon.color = highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f);
        WeaknessIcon.color = highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f);
    }

    void SetElementsHighlighted(List<tk2dSprite> elements, bool highlighted) {
        foreach (tk2dSprite e in elements) {
            e.color = highlighted ? GameDefines.Gray : new Color(0.35f, 0.35f, 0.35f);
        }
    }
}
