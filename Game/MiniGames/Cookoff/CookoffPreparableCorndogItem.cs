/*
 * A corndog preparable item whose start and preparation overrides each just call the
 * CookoffPreparableItem base, so it behaves like that base class.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffPreparableCorndogItem : CookoffPreparableItem
    {
        public override void MStart()
        {
            base.MStart();
            
        }

        public override void SetPreparing(bool inIsCooking)
        {
            base.SetPreparing(inIsCooking);
            
        }

        protected override void SetPrepared()
        {
            base.SetPrepared();
            
        }

        protected override void SetOverprepared()
        {
            base.SetOverprepared();
            
        }
    }
}
