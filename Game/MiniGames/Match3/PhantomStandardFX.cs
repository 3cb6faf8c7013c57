/*
 * Sets up and plays the standard phantom's effects. SetupEffects caches the game and the phantom,
 * turns off each child named Smoke that has a particle system, and registers it with the phantom
 * animator's toggle behaviour. An attack shows the hit effect and applies the hit at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.Match3
{
public class PhantomStandardFX : MonoBehaviour
{
    private Match3GameManager _game = null;
    // Phantom FX:
    EnemyPhantom _phantom = null;
    /// <summary>
    /// Found once in SetupEffects and given every Smoke particle system found on this object.
    /// </summary>
    ObjectToggleSMB _togglerSMB = null;
    
    public void SetupEffects(EnemyPhantom inEnemy) {
        _game = MiniGameBase<Match3GameManager, Match3Data>.instance;

        _phantom = inEnemy;
        // With a null enemy only the game reference is set, and the smoke is left as it is.
        if(_phantom) {
            // Setup the effects:
            _togglerSMB = _phantom.phantomAnimator.GetBehaviour<ObjectToggleSMB>();
            
            // Find all "Smoke" children of this object:
            List<Transform>  invincibleSmoke = transform.FindChildrenByName("Smoke");
                
            foreach(Transform child in invincibleSmoke) {
                ParticleSystem  childSmoke = child.GetComponent<ParticleSystem>();
                if(childSmoke) {
                    // Turn OFF the smoke:
                    childSmoke.gameObject.SetActive(false);
                        
                    // Let the animator behaviour toggle the smoke:
                    _togglerSMB.AddTrailFXToToggle(childSmoke);
                }
            }
        }
    }

    void OnAttackPlayerFX() {
        _game.attackManager.ShowPlayerHitFX(PhantomType.Standard);
        // Unlike the heavy and spiky variants, the hit is applied in the same call as the effect.
        _game.attackManager.PlayerHit();
    }

    void OnAttackBoardFX() {
        
    }
}
}
