/*
 * A hotdog that builds up toppings: each handled modification sets one flag and shows its matching
 * group, and the Has* properties report the flags. Meat consumes the dragged modifier through the
 * game manager, while condiment modifiers are not destroyed here.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffDraggableHotdogItem : CookoffDraggableItem, ICookoffModifiable
    {
        [SerializeField] private GameObject _meatGroup;
        /// <summary>
        /// The flags, not the groups' active state, back the Has* properties, so the two stay in
        /// step only because Modify sets both together.
        /// </summary>
        private bool _hasMeat;
        
        [SerializeField] private GameObject _ketchupGroup;
        private bool _hasKetchup;
        
        [SerializeField] private GameObject _mustardGroup;
        private bool _hasMustard;
        
        [SerializeField] private GameObject _relishGroup;
        private bool _hasRelish;
        
        public bool HasMeat => _hasMeat;
        public bool HasKetchup => _hasKetchup;
        public bool HasMustard => _hasMustard;
        public bool HasRelish => _hasRelish;

        public void Modify(ModificationType inModificationType, GameObject inModifier)
        {
            // Repeating a type just sets the same flag again; types without a case are ignored.
            switch (inModificationType)
            {
                case ModificationType.HotdogMeat:
                {
                    _hasMeat = true;
                    _meatGroup.SetActive(true);
                    MiniGameBase<CookoffGameManager, CookoffData>.instance.DestroyItem(inModifier.gameObject, true);
                    
                    break;
                }
                case ModificationType.Ketchup:
                {
                    _hasKetchup = true;
                    _ketchupGroup.SetActive(true);
                    
                    break;
                }
                case ModificationType.Mustard:
                {
                    _hasMustard = true;
                    _mustardGroup.SetActive(true);
                    
                    break;
                }
                case ModificationType.Relish:
                {
                    _hasRelish = true;
                    _relishGroup.SetActive(true);
                    
                    break;
                }
            }
        }

        /// <summary>
        /// Accepts every type, so every dropped modifier reaches Modify, whose switch decides what
        /// actually changes.
        /// </summary>
        public bool CanBeModifiedBy(ModificationType inModificationType, GameObject inModifier)
        {
            return true;
        }
    }
}
