/*
 * Slides an item tooltip in from below and fills it with the item's icon, name, type and
 * description, switching to an attack and magic layout for weapons. Awake captures the resting
 * position. Open and Close tween between that position and off-screen positions, and isVisible
 * keeps a repeated Open from replaying the slide.
 */
using UnityEngine;

public class ItemTooltip : MonoBehaviour {
    public tk2dSlicedSprite Root;
    public tk2dSprite Icon;
    public tk2dSprite AttackIcon;
    public tk2dSprite MagicIcon;
    public tk2dTextMesh Name;
    public tk2dTextMesh Description;
    public tk2dTextMesh DescriptionWeapon;
    public tk2dTextMesh AttackValue;
    public tk2dTextMesh MagicValue;
    public tk2dTextMesh ItemType;
    public float AdditionalCloseOffset;

    private Vector3 originPos;
    private bool isVisible;

    public void Open(BaseItem item, int variation=0) {
        // A null item closes the tooltip instead of showing it.
        if (item == null) {
            Close();
            return;
        }
        gameObject.SetActive(true);
        if (!isVisible) {
            Vector3 startPos = originPos;
            // The start y sits half the panel height below -135, so a 50-high panel starts at y =
            // -160.
            startPos.y = -135f - Root.dimensions.y / 2;
            PositionTween.StartTween(gameObject, startPos, originPos);
        }
        isVisible = true;

        if (Icon != null) {
            // Variation only affects eggs: 1 selects the light sprite and name, and any other
            // nonzero value selects the dark ones.
            if (variation != 0 && item is Egg) {
                Icon.SetSprite(item.GetIcon() + (variation == 1 ? "_light" : "_dark"));
            }else{
                Icon.SetSprite(item.GetIcon());
            }
        }
        if (Name != null) {
            if (variation != 0 && item is Egg) {
                if (variation == 1) {
                    Name.text = string.Format(Utils.LOCA("Light-shifted {0}", ELoca.UI), item.GetName());
                }else{
                    Name.text = string.Format(Utils.LOCA("Dark-shifted {0}", ELoca.UI), item.GetName());
                }
            }else{
                Name.text = item.GetName();
            }
        }
        if (ItemType != null) {
            ItemType.text = item.GetItemType();
        }
        // Weapons show attack and magic values in the weapon description field. Other items clear
        // and hide that field and use the plain description.
        if (item is Equipment && ((Equipment) item).Type == Equipment.EquipmentType.Weapon) {
            Equipment e = (Equipment) item;
            AttackIcon.gameObject.SetActive(true);
            MagicIcon.gameObject.SetActive(true);
            DescriptionWeapon.gameObject.SetActive(true);
            Description.gameObject.SetActive(false);
            AttackValue.text = e.Attack.ToString();
            MagicValue.text = e.Magic.ToString();
            DescriptionWeapon.text = e.GetTooltip(variation);
        }else{
            AttackIcon.gameObject.SetActive(false);
            MagicIcon.gameObject.SetActive(false);
            DescriptionWeapon.text = string.Empty;
            DescriptionWeapon.gameObject.SetActive(false);
            Description.gameObject.SetActive(true);
            Description.text = item.GetTooltip(variation);
        }
    }

    public void Close() {
        if (isVisible) {
            Vector3 endPos = originPos;
            // Slides down by the panel height less AdditionalCloseOffset; with height 60 and
            // offset 10 it ends 50 below the origin. The object stays active.
            endPos.y += (-Root.dimensions.y + AdditionalCloseOffset);
            PositionTween.StartTween(gameObject, originPos, endPos);
            isVisible = false;
        }
    }


	void Awake() {
        originPos = transform.localPosition;
	}
	
	void Start() {
        // The tooltip stays hidden until the first Open activates it.
        gameObject.SetActive(false);
	}
	
	void Update() {
		
	}
}
