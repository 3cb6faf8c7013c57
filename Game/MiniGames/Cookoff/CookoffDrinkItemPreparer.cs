/*
 * Fills cups with this dispenser's drink type. An empty cup of type None takes that type on drop,
 * while a cup of a different type is ignored. While an unprepared cup fills, the fill particles
 * show until the cup's OnPrepared fires or the stage clears.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffDrinkItemPreparer : CookoffItemPreparer
    {
        [SerializeField]
        private CookoffDrinkType _drinkType;
        [SerializeField]
        private ParticleSystem _fillEffect;

        public CookoffDrinkType DrinkType
        {
            get { return _drinkType; }
        }

        public override void ReceiveDrop(CookoffDraggableItem inItem)
        {
            // An exact type check, so subclasses of the drink item are not accepted.
            if (inItem.GetType() == typeof(CookoffPreparableDrinkItem))
            {
                CookoffPreparableDrinkItem drink = inItem as CookoffPreparableDrinkItem;

                if (drink.DrinkType == _drinkType || drink.DrinkType == CookoffDrinkType.None)
                {
                    if (drink.DrinkType == CookoffDrinkType.None)
                    {
                        drink.SetDrinkType(_drinkType);

                        if (_drinkType == CookoffDrinkType.Cola)
                        {
                            // Only assigning cola to an empty cup raises this event; a cup already
                            // set to cola does not.
                            CookoffEventManager.instance.SendCupToCherrySodaMachineEvent();
                        }
                    }

                    if (drink.State == CookoffItemState.Unprepared)
                    {
                        _fillEffect.gameObject.SetActive(true);
                        // The handler removes itself when the drink is prepared, so the cup does
                        // not keep a reference to this dispenser.
                        drink.OnPrepared += OnDrinkPrepared;
                        CookoffAudio.PlayPourSoda();
                    }

                    base.ReceiveDrop(inItem);
                }
            }
        }

        private void OnDrinkPrepared(CookoffPreparableItem inDrinkItem)
        {
            inDrinkItem.OnPrepared -= OnDrinkPrepared;
            _fillEffect.gameObject.SetActive(false);
        }

        protected override void OnStageCleared()
        {
            base.OnStageCleared();
            _fillEffect.gameObject.SetActive(false);
        }
    }
}
