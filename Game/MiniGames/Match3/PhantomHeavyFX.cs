/*
 * Plays the heavy phantom's attack effects. SetupEffects caches the game reference and must run
 * before OnAttackPlayerFX. An attack shakes the camera, shows the heavy hit effect and applies the
 * hit to the player 0.2 seconds later through a coroutine.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.Match3
{
public class PhantomHeavyFX : MonoBehaviour
{
    private Match3GameManager _game = null;
    
    public void SetupEffects(EnemyPhantom inEnemy) {
        _game = MiniGameBase<Match3GameManager, Match3Data>.instance;
    }

    void OnAttackPlayerFX() {   
        CameraShake();

        _game.attackManager.ShowPlayerHitFX(PhantomType.Heavy);

        // Let the effects hit the player after a short delay: 
        StartCoroutine(DelayedPlayerHit(0.2f));
    }

    void CameraShake() {
        // The shake time and per-axis scale are fixed here, and the curve comes from the attack
        // manager.
        float shakeTime = 1.330f;
        Vector3 shakeIntensityScale = new Vector3(0.150f, 0.5f, 0.1f);

        ObjectShaker.Shake(_game.gameCamera.gameObject, shakeTime, 0.0f, shakeIntensityScale, _game.attackManager.shakeCurve);
    }

    IEnumerator DelayedPlayerHit(float inTime) {
        yield return new WaitForSeconds(inTime);
        _game.attackManager.PlayerHit();
    }

    void OnAttackBoardFX() {
        
    }
}
}
