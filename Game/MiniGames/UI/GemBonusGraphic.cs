/*
 * Shows a gem-multiplier badge each time this component is enabled and the running mini-game
 * reports a multiplier above 1. It reads the multiplier and the awarded currency from
 * MiniGameBase.baseInstance. It creates the prefab instance once under this transform, reuses it
 * on later enables, and finds its label, sprite and texture children by the configured object
 * names. The label gets "x<multiplier>", and either the gem sprite or the ticket texture is shown,
 * depending on whether tickets were awarded. The design placeholder is hidden on every enable,
 * even when no mini-game instance exists.
 */
using UnityEngine;

namespace MiniGames.UI
{
    public class GemBonusGraphic : MonoBehaviour
    {
        public GameObject gemBonusPrefab;
        public string textMultiplierObjectName;
        public string spriteGemObjectName;
        public string spriteTicketObjectName;

        public GameObject tempGraphicForDesign;

        public GameObject[] uiToHide;

        /// <summary>
        /// Instance of gemBonusPrefab, created on the first enable that has a bonus and reused
        /// afterwards.
        /// </summary>
        GameObject gemBonusGraphic;
        UILabel bonusMultiplierText;
        UISprite gemSprite;
        UITexture ticketSprite;

        void OnEnable()
        {
            if (MiniGameBase.baseInstance)
            {
                int multiplier = MiniGameBase.baseInstance.FindGemMultiplier();

                //only display the graphic if the multiplier bonus is greater than 1
                if (multiplier > 1)
                {
                    bool awardedTickets = MiniGameBase.baseInstance.CurrencyAwarded == CurrencyType.Tickets;
                    //create graphic if it doesn't already exist
                    if (gemBonusGraphic == null)
                        gemBonusGraphic = Instantiate(gemBonusPrefab, transform);
                    // Reactivated every time because a later enable with a multiplier of 1 or less
                    // deactivates it.
                    gemBonusGraphic.SetActive(true);

                    //find which components are what
                    UILabel[] labels = gemBonusGraphic.GetComponentsInChildren<UILabel>(true);
                    // The search includes inactive children, and the last child with a matching
                    // name wins. A field found on an earlier enable is kept if nothing matches
                    // now.
                    foreach (var label in labels)
                    {
                        if (label.gameObject.name == textMultiplierObjectName)
                            bonusMultiplierText = label;
                    }

                    UISprite[] uISprites = gemBonusGraphic.GetComponentsInChildren<UISprite>(true);
                    foreach (var sprite in uISprites)
                    {
                        if (sprite.gameObject.name == spriteGemObjectName)
                            gemSprite = sprite;
                    }
                    UITexture[] uITextures = gemBonusGraphic.GetComponentsInChildren<UITexture>(true);
                    foreach (var texture in uITextures)
                    {
                        if (texture.gameObject.name == spriteTicketObjectName)
                            ticketSprite = texture;
                    }

                    //setup components
                    if (bonusMultiplierText)
                        bonusMultiplierText.text = string.Format("x{0}", multiplier);
                    // When tickets were awarded, the ticket texture is shown and the gem sprite
                    // hidden; otherwise it is the reverse.
                    if (gemSprite)
                        gemSprite.gameObject.SetActive(!awardedTickets);
                    if (ticketSprite)
                        ticketSprite.gameObject.SetActive(awardedTickets);

                    // These objects are hidden only when a bonus is shown, and nothing here turns
                    // them back on.
                    foreach (var item in uiToHide)
                    {
                        item.SetActive(false);
                    }
                }
                else if (gemBonusGraphic != null)
                    gemBonusGraphic.SetActive(false);
            }

            if (tempGraphicForDesign)
            {
                tempGraphicForDesign.SetActive(false);
            }
        }
    }
}
