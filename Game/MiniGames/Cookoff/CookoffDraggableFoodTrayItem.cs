/*
 * Models a draggable food tray that can take exactly one churro or corndog. CanBeModifiedBy
 * reports whether a drop would be accepted. Modify attaches the food by showing its visual group,
 * then destroys the dropped item and raises the food tray event.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffDraggableFoodTrayItem : CookoffDraggableItem, ICookoffModifiable
    {
        [SerializeField]
        private GameObject _churroGroup;
        private bool _hasChurro;
		
		public bool HasChurro{
			get{
				return _hasChurro;
			}
		}
		
        [SerializeField]
        private GameObject _corndogGroup;
        private bool _hasCorndog;
		public bool HasCorndog{
			get{
				return _hasCorndog;
			}
		}

        /// <summary>
        /// Both food visuals start hidden, so the tray begins empty and matches the false flags.
        /// </summary>
        public override void MStart()
        {
            base.MStart();
            _churroGroup.SetActive(false);
            _corndogGroup.SetActive(false);
        }

        public void Modify(ModificationType inModificationType, GameObject inModifier)
        {
            // Once either food is on the tray, further modifications are ignored.
            if (!_hasChurro && !_hasCorndog)
            {
                switch (inModificationType)
                {
                    case ModificationType.ChurroFood:
                        _hasChurro = true;
                        _churroGroup.SetActive(true);
                        break;
                    case ModificationType.CorndogFood:
                        _hasCorndog = true;
                        _corndogGroup.SetActive(true);
                        break;
                    default:
                        break;
                }
                // Only a recognised food type sets a flag, so other modification types leave the
                // modifier object in place and send no event.
                if (_hasChurro || _hasCorndog)
                {
                    CookoffGameManager.instance.DestroyItem(inModifier, false);
					CookoffEventManager.instance.SendItemToFoodTrayEvent();
                }
            }
        }

        public bool CanBeModifiedBy(ModificationType inModificationType, GameObject inModifier)
        {
            // Mirrors the checks in Modify: the tray must be empty and the modifier must be a
            // churro or corndog.
            if (!_hasChurro && !_hasCorndog && (inModificationType == ModificationType.ChurroFood || inModificationType == ModificationType.CorndogFood))
            {
                return true;
            }
            return false;
        }
    }
}
