/*
 * Shows one party monster in a save slot: its level text and an idle animation. The animation uses
 * the sprite and animation library of the world's reference monster with the saved ID, tinted by
 * the saved shift. Awake attaches the MonsterVisuals component that SetMonster later configures.
 */
using UnityEngine;

public class SaveGameMonster : MonoBehaviour {

    public tk2dSprite MonsterSprite;
    public tk2dTextMesh Level;
    public tk2dSpriteAnimator MonsterAnimator;

    protected MonsterVisuals monsterVisuals;

    void Awake() {
        monsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
    }

    public void SetMonster(MonsterSaveGameData monsterData) {
        // Null data hides the slot.
        gameObject.SetActive(monsterData != null);
        if (monsterData != null) {
            Monster monster = GameController.Instance.WorldData.GetReferenceable<Monster>(monsterData.ID);
            Level.text = "Lvl " + monsterData.Level;
            MonsterSprite.spriteId = monster.GetComponent<tk2dClippedSprite>().spriteId;
            // The y position is half the untrimmed sprite height minus 16, rounded, so a 48-high
            // sprite gets y = 8.
            MonsterSprite.transform.localPosition = Utils.VectorChangeY(MonsterSprite.transform.localPosition, Mathf.RoundToInt((MonsterSprite.GetUntrimmedBounds().size.y / 2) - 16));
            
            MonsterSprite.Shift = (EShift) monsterData.Shift;
            // The shift is set on both the sprite and the visuals override, then the visuals are
            // initialized last, after the animator has its library.
            monsterVisuals.ShiftOverride = (EShift) monsterData.Shift;

            MonsterAnimator.Library = monster.GetComponent<tk2dSpriteAnimator>().Library;
            MonsterAnimator.Play("idle");
            monsterVisuals.Init(monster, MonsterAnimator, true);
        }
    }

}
