/*
 * Popcorn that can be salted and buttered once prepared. When ready it shows the filled popcorn
 * and swaps the popping loop for the ready sound. Modify applies salt or butter only in the
 * Prepared state, and CanBeModifiedBy says yes only for butter on prepared, unbuttered popcorn.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffPreparablePopcornItem : CookoffPreparableItem, ICookoffModifiable
    {
        [SerializeField]
        private GameObject _filledGroup;
        [SerializeField]
        private GameObject _butterGroup;
        [SerializeField]
        private GameObject _saltGroup;

        [SerializeField]
        private bool _buttered;

        [SerializeField]
        private bool _salted;

        public bool Buttered
        {
            get { return _buttered; }
        }

        public bool Salted
        {
            get { return _salted; }
        }

        protected override void SetPrepared()
        {
            base.SetPrepared();

            _filledGroup.SetActive(true);
            CookoffAudio.StopPopcornLp();
            CookoffAudio.PlayPopcornReady();
        }

        public void Modify(ModificationType inModificationType, GameObject inModifier)
        {
            if (_state == CookoffItemState.Prepared)
            {
                // Other modification types are ignored; repeating salt or butter sets the flag
                // again, and salt replays its scale tween each time.
                switch (inModificationType)
                {
                    case ModificationType.Salt:
                        _salted = true;
                        _saltGroup.SetActive(true);
                        CookoffTweenUtil.DoScaleTween(transform);
                        break;

                    case ModificationType.Butter:
                        _buttered = true;
                        _butterGroup.SetActive(true);
                        break;
                }
            }
        }

        public bool CanBeModifiedBy(ModificationType inModificationType, GameObject inModifier)
        {
            return (_state == CookoffItemState.Prepared) && (inModificationType == ModificationType.Butter) && (!_buttered);
        }
    }
}
