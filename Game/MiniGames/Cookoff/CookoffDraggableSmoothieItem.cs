/*
 * A smoothie cup that takes one fruit fill and one topping, either a straw or a parasol but not
 * both. CanBeModifiedBy admits a topping only when the cup has neither and a fill only while the
 * type is None; Modify then shows the matching group, pulses the cup's scale and, for a fill,
 * consumes the dragged modifier and reports the pour.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiniGames.Cookoff
{
    public class CookoffDraggableSmoothieItem : CookoffDraggableItem, ICookoffModifiable
    {
        /// <summary>
        /// Not serialized; only Modify sets it, and its value picks the group shown from
        /// _smoothieTypeGroups.
        /// </summary>
        private CookoffSmoothieType _smoothieType;
        public CookoffSmoothieType SmoothieType => _smoothieType;
        
        [SerializeField] private GameObject _strawGroup;
        /// <summary>
        /// Topping state is read from the groups' active state in the hierarchy, not from a
        /// separate flag.
        /// </summary>
        public bool HasStraw => _strawGroup.activeInHierarchy;
        
        [SerializeField] private GameObject _parasolGroup;
        public bool HasParasol => _parasolGroup.activeInHierarchy;
        
        [SerializeField][EnumListAttribute(typeof(CookoffSmoothieType), 0.35f)]
        private List<GameObject> _smoothieTypeGroups = new List<GameObject>();

        public void Modify(ModificationType inModificationType, GameObject inModifier)
        {
            // Modify checks only the other topping; applying the same topping twice is kept out by
            // CanBeModifiedBy.
            if (inModificationType == ModificationType.Straw && !HasParasol)
            {
                CookoffAudio.PlayPlaceStraw();
                _strawGroup.SetActive(true);
                CookoffTweenUtil.DoScaleTween(this.transform);
            }
            else if (inModificationType == ModificationType.Parasol && !HasStraw)
            {
                CookoffAudio.PlayPlaceParasol();
                _parasolGroup.SetActive(true);
                CookoffTweenUtil.DoScaleTween(this.transform);
            }
            else if (_smoothieType == CookoffSmoothieType.None)
            {
                CookoffAudio.PlayFillGlass();
                switch (inModificationType)
                {
                    case ModificationType.SmoothieOrange: _smoothieType = CookoffSmoothieType.Orange; break;
                    case ModificationType.SmoothieKiwi: _smoothieType = CookoffSmoothieType.Kiwi; break;
                    case ModificationType.SmoothieBlueberry: _smoothieType = CookoffSmoothieType.Blueberry; break;
                    case ModificationType.SmoothieStrawberry: _smoothieType = CookoffSmoothieType.Strawberry; break;
                    case ModificationType.SmoothieBanana: _smoothieType = CookoffSmoothieType.Banana; break;
                }

                // Only the five fruit cases above set the type, so any other type stops after the
                // sound.
                if (_smoothieType != CookoffSmoothieType.None)
                {
                    MiniGameBase<CookoffGameManager, CookoffData>.instance.DestroyItem(inModifier.gameObject, true);
                    _smoothieTypeGroups[EnumListAttribute.EnumValueToIndex(_smoothieType)].SetActive(true);
                    CookoffTweenUtil.DoScaleTween(this.transform);
                    CookoffEventManager.instance.SendBlenderToCupEvent();
                }
            }
        }

        public bool CanBeModifiedBy(ModificationType inModificationType, GameObject inModifier)
        {
            return (inModificationType == ModificationType.Straw && 
                    !HasParasol &&
                    !HasStraw) ||
                           (inModificationType == ModificationType.Parasol &&
                            !HasStraw &&
                            !HasParasol) ||
                           (_smoothieType == CookoffSmoothieType.None && 
                            (inModificationType == ModificationType.SmoothieBanana ||
                             inModificationType == ModificationType.SmoothieBlueberry ||
                             inModificationType == ModificationType.SmoothieKiwi ||
                             inModificationType == ModificationType.SmoothieOrange ||
                             inModificationType == ModificationType.SmoothieStrawberry));
        }
    }
}
