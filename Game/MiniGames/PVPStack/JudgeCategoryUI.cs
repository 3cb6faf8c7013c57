/*
 * Shows which player won a judging category by switching on that player's mark and playing its
 * tween group. OnEnable hides both marks every time the object is enabled, so a reused category
 * panel starts blank before RevealWinner is called.
 */
using UnityEngine;

namespace MiniGames.PVPStack {
/// <summary>
/// Attached to JudgingCategory UI object, used to highlight the correct player.
/// </summary>
public class JudgeCategoryUI : MonoBehaviour {

    public GameObject       player1Mark;
    public GameObject       player2Mark;
	
    // -------------------
    void OnEnable() {
        player1Mark.gameObject.SetActive(false);
        player2Mark.gameObject.SetActive(false);
    }
    
    // -------------------
    /// <summary>
    /// Revealing the judge winner.
    /// </summary>
    public void RevealWinner(PVPPlayer inPlayer) {
        // PVPPlayer.Both shows and animates both marks. Any value not matched here leaves the
        // marks as OnEnable set them.
        switch (inPlayer) {
            case PVPPlayer.Player1:
                player1Mark.gameObject.SetActive(true);
                UIUtils.PlayTweenGroup(player1Mark.gameObject, 0);
                break;
            case PVPPlayer.Player2:
                player2Mark.gameObject.SetActive(true);
                UIUtils.PlayTweenGroup(player2Mark.gameObject, 0);
                break;
            case PVPPlayer.Both:
                player1Mark.gameObject.SetActive(true);
                player2Mark.gameObject.SetActive(true);
                UIUtils.PlayTweenGroup(player1Mark.gameObject, 0);
                UIUtils.PlayTweenGroup(player2Mark.gameObject, 0);
                break;
        }
    }
    
}
}
