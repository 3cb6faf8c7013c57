/*
 * Tray food that, once prepared, acts as a modifier. When a drag of it ends over an object with an
 * ICookoffModifiable component, it applies its ModificationType to that object. The normal drag
 * end handling still runs afterwards. Becoming prepared also plays the ready sound, and both
 * preparing and overpreparing tint an optional renderer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiniGames.Cookoff
{
    public class CookoffPreparableFoodTrayFoodItem : CookoffPreparableItem
    {
        [SerializeField]
        private ModificationType _modificationType;
        [SerializeField]
        private Renderer _tintTarget;
        [SerializeField]
        private Color _preparedTintColor;
        [SerializeField]
        private Color _overpreparedTintColor;

        public ModificationType ModificationType
        {
            get { return _modificationType; }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            // Only a prepared item that was lifted modifies anything; other drops fall through
            // to the base drag handling.
            if (_state == CookoffItemState.Prepared && CookoffGameManager.instance.currentlyDraggedItems.Contains(this))
            {
                // The object under the pointer at drag end is the target; if nothing was hit, no
                // modification is attempted.
                GameObject pointerOverTarget = eventData.pointerCurrentRaycast.gameObject;
                if (pointerOverTarget != null)
                {
                    DoModification(pointerOverTarget);
                }
            }

            base.OnEndDrag(eventData);
        }

        private void DoModification(GameObject inTarget)
        {
            // GetComponent searches only the hit object itself, not its parents. The target's
            // Modify decides whether the change takes effect.
            ICookoffModifiable modifiable = inTarget.GetComponent<ICookoffModifiable>();
            if (modifiable != null)
            {
                modifiable.Modify(_modificationType, gameObject);
            }
        }

        protected override void SetPrepared()
        {
            base.SetPrepared();

            CookoffAudio.PlayItemReady();

            // Unity's bool conversion makes an unassigned tint target skip tinting.
            if (_tintTarget)
            {
                _tintTarget.material.color = _preparedTintColor;
            }
        }

        protected override void SetOverprepared()
        {
            base.SetOverprepared();

            if (_tintTarget)
            {
                _tintTarget.material.color = _overpreparedTintColor;
            }
        }
    }
}
