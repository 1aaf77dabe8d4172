/*
 * Shows one save file in a list: the player's name and sprite plus up to six party monsters, or an
 * empty tag when there is no data. Selection switches the player between walk and idle animations,
 * and expansion decides whether a long name is cut.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveGameSlot : MonoBehaviour {

    public tk2dSprite PlayerSprite;
    public tk2dSpriteAnimator PlayerAnimator;
    public tk2dTextMesh PlayerName;
    public tk2dTextMesh EmptyTag;
    public GameObject Root;
    public List<SaveGameMonster> Monsters;
    public MenuListItem MenuListItem;

    public SaveGameData SaveData { get; protected set;}

    public void SetData(SaveGameData saveData) {
        EmptyTag.gameObject.SetActive(saveData == null);
        Root.SetActive(saveData != null);
        PlayerSprite.gameObject.SetActive(saveData != null);
        SaveData = saveData;
        if (saveData != null) {
            PlayerName.text = saveData.PlayerName;
            
            // Exactly six slots are filled, so Monsters needs at least six entries; party members
            // past the sixth are not shown.
            for (int i = 0; i < 6; i++) {
                if (saveData.ActiveMonster.Count > i) {
                    Monsters[i].SetMonster(saveData.ActiveMonster[i]);
                }else{
                    Monsters[i].SetMonster(null);
                }
            }
        }
    }

    public void SetSelected(bool isSelected) {
        if (isSelected) {
            PlayerAnimator.Play("walk");
        }else{
            PlayerAnimator.Play("idle");
        }
    }

    public void SetExpanded(bool isExpanded) {
        if (SaveData != null) {
            // Names of 8 or more characters are cut to 6 characters plus "..", so "Wanderer"
            // becomes "Wander..", unless the slot is expanded.
            if (isExpanded || SaveData.PlayerName.Length < 8) {
                PlayerName.text = SaveData.PlayerName;
            }else{
                PlayerName.text = SaveData.PlayerName.Substring(0, 6) + "..";
            }
        }
    }

}
