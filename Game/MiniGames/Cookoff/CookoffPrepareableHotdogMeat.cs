/*
 * Hotdog sausage whose modifier component is enabled only while it is prepared, so only a properly
 * cooked sausage can act as a modifier. Its material turns yellow while cooking, red when ready
 * and black when burnt.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
    [RequireComponent(typeof(CookoffDraggableModifier))]
    public class CookoffPrepareableHotdogMeat : CookoffPreparableItem
    {
        [SerializeField]
        private CookoffDraggableModifier _meatModifier;
        [SerializeField]
        private Renderer _renderer;

        public override void MStart()
        {
            base.MStart();

            // Disabled at start so a raw sausage cannot act as a modifier.
            _meatModifier.enabled = false;
        }

        public override void SetPreparing(bool inIsCooking)
        {
            base.SetPreparing(inIsCooking);

            // The colour changes only when cooking starts on a raw sausage, so pausing or
            // restarting a cooked one keeps its colour.
            if (inIsCooking && _state == CookoffItemState.Unprepared)
            {
                _renderer.material.color = Color.yellow;
            }
        }

        protected override void SetPrepared()
        {
            base.SetPrepared();

            CookoffAudio.PlayItemReady();
            _renderer.material.color = Color.red;
            _meatModifier.enabled = true;
        }

        protected override void SetOverprepared()
        {
            base.SetOverprepared();

            _renderer.material.color = Color.black;
            _meatModifier.enabled = false;
        }
    }
}
