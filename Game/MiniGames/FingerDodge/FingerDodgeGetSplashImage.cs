/*
 * Hides the splash texture and asks the game manager, through a coroutine on GCR.instance, to load
 * the game's splash image from a bundle; the texture is shown only if a non-null one comes back.
 */
using MiniGames;
using UnityEngine;

namespace MiniGames.FingerDodge
{
    public class FingerDodgeGetSplashImage : MonoBehaviour
    {
        public UITexture splashUITexture;

        private void Start()
        {
            splashUITexture.gameObject.SetActive(false);
            GCR.instance.StartCoroutine(MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance.GetGameSplashImageFromBundle((loadedTexture) =>
            {
                if (loadedTexture != null)
                {
                    splashUITexture.gameObject.SetActive(true);
                    splashUITexture.mainTexture = loadedTexture;
                }
            }));
        }
    }
}
