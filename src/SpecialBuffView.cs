/*
 * Places one buff icon in a two-column grid and shows its stack count.
 */
using UnityEngine;

public class SpecialBuffView : MonoBehaviour {

    public SpecialBuff SpecialBuff { get; set; }
    public int VisibleStacks { get; set; }

    public tk2dSprite Icon;
    public tk2dTextMesh Stacks;
    
    public void UpdateVisuals( int index, int totalBuffs )
    {
        Vector3 position;

        // Pairs sit at x -6 and 6 in rows 11 apart, and an odd last buff is centred. With 3 buffs:
        // (-6,0), (6,0), (0,11).
        if (totalBuffs % 2 == 1 && index == totalBuffs - 1)
        {
            position.x = 0;
        }
        else
        {
            position.x = index % 2 == 0 ? -6 : 6;
        }

        position.y = index / 2 * 11;
        position.z = -0.1f;

        transform.localPosition = position;

        Icon.SetSprite(SpecialBuff.Icon);
        // The count text only shows above one stack.
        Stacks.gameObject.SetActive(SpecialBuff.Stacks > 1);
        Stacks.text = SpecialBuff.Stacks.ToString();

        VisibleStacks = SpecialBuff.Stacks;
    }
    
}
