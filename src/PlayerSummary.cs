/*
 * Shows the player's gold, name and localized keeper rank on three text meshes, set only when
 * UpdateData is called; Start and Update do nothing.
 */
using UnityEngine;

public class PlayerSummary : MonoBehaviour {

    public tk2dTextMesh Name;
    public tk2dTextMesh Rank;
    public tk2dTextMesh Gold;

    public void UpdateData () {
        Gold.text = PlayerController.Instance.Gold + GameDefines.FormatTextAsGold("G");
        Name.text = PlayerController.Instance.PlayerName;
        Rank.text = Utils.LOCA("Rank") + ": " + PlayerController.Instance.Rank.GetKeeperRankName(PlayerController.Instance.Rank.GetKeeperRank());
    }

    void Start() {

    }

    // Update is called once per frame
    void Update () {
	}
}
