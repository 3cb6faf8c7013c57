/*
 * Scrolls a background by moving its material's texture offset horizontally. MStart registers the
 * component on the game manager as bgParallax, and LongShotPlayer then sets the scroll speed on
 * every physics step. Only while the game has started does the offset advance by speed times frame
 * time, wrapping back to zero at 1. SwitchSky swaps between the normal and bonus sky materials.
 */
using UnityEngine;

namespace MiniGames.LongShot
{
    public class LongShotParallax : MiniGameObject
    {
        LongShotGameManager gameManager;

        public MeshRenderer cRenderer;

        public float speed;
        public float currentLocation;

        public Material sky;
        public Material skyBonus;

        public override void MStart()
        {
            base.MStart();

            gameManager = LongShotGameManager.instance;
            gameManager.bgParallax = this;
            cRenderer = GetComponent<MeshRenderer>();

            Reset();
        }

        public void Reset()
        {
            // Clears both the position and the speed, so the texture stays still until a new speed
            // is set.
            currentLocation = 0.0f;
            SetParallaxSpeed(0.0f);

            cRenderer.material.mainTextureOffset = Vector2.zero;
        }

        public void SwitchSky(bool inSwitch)
        {
            if (inSwitch)
            {
                // Replacing the material does not carry the offset over; the next MUpdate writes
                // it again from currentLocation.
                cRenderer.material = skyBonus;
            }
            else
            {
                cRenderer.material = sky;
            }
        }

        public void SetParallaxSpeed(float inSpeed)
        {
            speed = inSpeed;
        }

        public override void MUpdate()
        {
            base.MUpdate();

            if (gameManager.gameStart)
            {
                currentLocation += speed * Time.deltaTime;

                // The value wraps to 0 instead of subtracting 1, so any overshoot is lost. For
                // example, 0.98 + 0.05 gives 1.03, which becomes 0.
                if (currentLocation >= 1.0f)
                {
                    currentLocation = 0.0f;
                }

                cRenderer.material.mainTextureOffset = new Vector2(currentLocation, 0);
            }
            else
            {
                // Before the game starts, the offset is held at the stored location.
                cRenderer.material.mainTextureOffset = new Vector2(currentLocation, 0);
            }
        }
    }
}
