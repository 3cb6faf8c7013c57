/*
 * Plays the spiky phantom's attack effects. SetupEffects caches the game reference, and an attack
 * shows the spiky hit effect, then applies the hit half a second later with no camera shake.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.Match3
{
public class PhantomSpikyFX: MonoBehaviour
{
    private Match3GameManager _game = null;
    
    public void SetupEffects(EnemyPhantom inEnemy) {
        _game = MiniGameBase<Match3GameManager, Match3Data>.instance;
    }

    void OnAttackPlayerFX() {   
        _game.attackManager.ShowPlayerHitFX(PhantomType.Spiky);

        // Let the effects hit the player after a short delay: 
        StartCoroutine(DelayedPlayerHit(0.5f));

    }

    IEnumerator DelayedPlayerHit(float inTime) {
        yield return new WaitForSeconds(inTime);
        _game.attackManager.PlayerHit();
    }

    void OnAttackBoardFX() {
        
    }
}
}
