/*
 * Runs the blender step of the cookoff. While Unprepared, the blender takes one ice and one fruit
 * in either order. The fruit picks a tint for both liquid meshes and the smoothie type that the
 * attached modifier will pour. When both are in, SetPreparing(true) shows the lid, plays the shake
 * animation, shrinks the ice away and swaps the fruit base for the tinted finished liquid.
 * SetPrepared then hides the lid, stops the shake and the liquid scroll, enables the modifier and
 * disables this component. MStart must run before any fruit is added, because Modify writes to the
 * modifier it caches there.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace MiniGames.Cookoff
{
    /// <summary>
    /// The blender starts as an item to fill; once blended, its modifier is enabled and it is
    /// dragged as a pourer.
    /// </summary>
    [RequireComponent(typeof(CookoffDraggableModifier))]
    public class CookoffPreparableBlenderItem : CookoffPreparableItem, ICookoffModifiable
    {
        [SerializeField] private GameObject _lidGroup;
        [SerializeField] private GameObject _iceGroup;
        /// <summary>
        /// The fruit base is shown when a fruit is added and hidden when blending starts, when
        /// _finishedGroup replaces it.
        /// </summary>
        [SerializeField] private MeshRenderer _fruitBaseGroup;
        /// <summary>
        /// The finished liquid gets its tint at the moment the fruit is added, so it already has
        /// the right colour when blending reveals it.
        /// </summary>
        [SerializeField] private SkinnedMeshRenderer _finishedGroup;

        [SerializeField] private Color _orangeTintColor;
        [SerializeField] private Color _pineappleTintColor;
        [SerializeField] private Color _blueberryTintColor;
        [SerializeField] private Color _strawberryTintColor;
        [SerializeField] private Color _bananaTintColor;
        
        /// <summary>
        /// These flags are each set once in Modify and never cleared in this class. Blending begins
        /// only when both are true.
        /// </summary>
        private bool _hasIce;
        private bool _hasFruitBase;
        private Color _tintColor;

        /// <summary>
        /// Cached in MStart. Modify sets its ModificationType, so this must be assigned before the
        /// first fruit arrives.
        /// </summary>
        private CookoffDraggableModifier _modifier;
        /// <summary>
        /// Fetched with GetComponent and not covered by RequireComponent, so the object must carry
        /// an Animation for SetPreparing(true) to play it.
        /// </summary>
        private Animation _shakeAnimation;

        public override void MStart()
        {
            base.MStart();

            _shakeAnimation = GetComponent<Animation>();
            _modifier = GetComponent<CookoffDraggableModifier>();
            // The pour tool stays off until blending finishes.
            _modifier.enabled = false;
        }

        /// <summary>
        /// Only a true argument changes visuals here. A false argument, as sent from SetPrepared,
        /// only reaches the base.
        /// </summary>
        public override void SetPreparing(bool inIsCooking)
        {
            base.SetPreparing(inIsCooking);

            if (inIsCooking)
            {
                // This is always true inside this branch, so the lid is only ever shown here.
                _lidGroup.gameObject.SetActive(inIsCooking);
                _shakeAnimation.Play();
                // Ice shrinks to zero height after a 0.15 s delay over 0.5 s, then is hidden.
                _iceGroup.transform.DOScaleY(0f, 0.5f).SetDelay(0.15f).OnComplete(() =>
                {
                    _iceGroup.SetActive(false);
                });

                // The finished liquid takes the fruit base's place, already tinted by the fruit
                // case in Modify.
                _fruitBaseGroup.gameObject.SetActive(false);
                _finishedGroup.gameObject.SetActive(true);
            }
        }

        protected override void SetPrepared()
        {
            base.SetPrepared();

            // Reverses the lid and shake started in SetPreparing(true). The ice was already hidden
            // by its tween.
            _lidGroup.SetActive(false);
            _shakeAnimation.Stop();
            // Stops the liquid's scrolling texture once blending is done.
            _finishedGroup.material.SetFloat("_UVScrollSpeedX", 0);
            
            CookoffAudio.PlayBlenderStop();
            
            // Called with false so the base resets preparing state without replaying the lid and
            // shake branch.
            SetPreparing(false);

            _modifier.enabled = true;
            // Disabling this component stops its own updates; only the modifier drives further
            // drags.
            this.enabled = false;
        }

        /// <summary>
        /// Any type other than a first ice goes to the fruit branch while no fruit is set. The
        /// sound and event fire before the switch, and only the five fruit cases change state.
        /// </summary>
        public void Modify(ModificationType inModificationType, GameObject inModifier)
        {
            if (State == CookoffItemState.Unprepared)
            {
                // Ice and fruit can be added in either order; blending starts on whichever
                // completes the pair.
                if (inModificationType == ModificationType.FruitIce && !_hasIce)
                {
                    CookoffAudio.PlayFillBlenderWithIce();
                    
                    _iceGroup.SetActive(true);
                    _hasIce = true;
                    
                    CookoffTweenUtil.DoScaleTween(this.transform);
                    
                    CookoffEventManager.instance.SendIceToBlenderEvent();
                }
                else if (!_hasFruitBase)
                {
                    CookoffAudio.PlayFillBlenderWithFruit(inModificationType);
                    
                    CookoffEventManager.instance.SendFruitToBlenderEvent();
                    
                    switch (inModificationType)
                    {
                        case ModificationType.FruitOrange:
                            
                            // The same tint goes on both the visible fruit base and the hidden
                            // finished liquid, so the colour stays the same when the meshes swap.
                            _tintColor = _orangeTintColor;
                            _fruitBaseGroup.gameObject.SetActive(true);
                            _fruitBaseGroup.material.color = _tintColor;
                            _finishedGroup.material.color = _tintColor;
                            _hasFruitBase = true;
                            // The modifier type decides which smoothie the cup receives when this
                            // blender is poured.
                            _modifier.ModificationType = ModificationType.SmoothieOrange;
                            
                            CookoffTweenUtil.DoScaleTween(this.transform);

                            break;
                        case ModificationType.FruitKiwi:
                            
                            // FruitKiwi uses the pineapple tint, paired with the kiwi smoothie
                            // type.
                            _tintColor = _pineappleTintColor;
                            _fruitBaseGroup.gameObject.SetActive(true);
                            _fruitBaseGroup.material.color = _tintColor;
                            _finishedGroup.material.color = _tintColor;
                            _hasFruitBase = true;
                            _modifier.ModificationType = ModificationType.SmoothieKiwi;

                            CookoffTweenUtil.DoScaleTween(this.transform);

                            break;
                        case ModificationType.FruitBlueberry:
                            
                            _tintColor = _blueberryTintColor;
                            _fruitBaseGroup.gameObject.SetActive(true);
                            _fruitBaseGroup.material.color = _tintColor;
                            _finishedGroup.material.color = _tintColor;
                            _hasFruitBase = true;
                            _modifier.ModificationType = ModificationType.SmoothieBlueberry;

                            CookoffTweenUtil.DoScaleTween(this.transform);

                            break;
                        
                        case ModificationType.FruitStrawberry:
                            
                            _tintColor = _strawberryTintColor;
                            _fruitBaseGroup.gameObject.SetActive(true);
                            _fruitBaseGroup.material.color = _tintColor;
                            _finishedGroup.material.color = _tintColor;
                            _hasFruitBase = true;
                            _modifier.ModificationType = ModificationType.SmoothieStrawberry;

                            CookoffTweenUtil.DoScaleTween(this.transform);

                            break;
                        
                        case ModificationType.FruitBanana:
                            
                            _tintColor = _bananaTintColor;
                            _fruitBaseGroup.gameObject.SetActive(true);
                            _fruitBaseGroup.material.color = _tintColor;
                            _finishedGroup.material.color = _tintColor;
                            _hasFruitBase = true;
                            _modifier.ModificationType = ModificationType.SmoothieBanana;

                            CookoffTweenUtil.DoScaleTween(this.transform);

                            break;
                    }
                }

                // Checked after each addition so the second ingredient triggers blending at once.
                if (_hasFruitBase && _hasIce)
                {
                    // For example, with ice and then banana, the first call only sets _hasIce. The
                    // second sets _hasFruitBase and arrives here with both flags true.
                    CookoffAudio.PlayBlenderStart();
                    SetPreparing(true);
                }
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the ice term reads as (FruitIce and no ice
        /// yet) or (no fruit yet and one of five fruits), and the state check wraps both.
        /// </summary>
        public bool CanBeModifiedBy(ModificationType inModificationType, GameObject inModifier)
        {
            // Ice is accepted only once and only one fruit is accepted, both only before blending.
            return State == CookoffItemState.Unprepared && (inModificationType == ModificationType.FruitIce && !_hasIce ||
                    !_hasFruitBase && (inModificationType == ModificationType.FruitBanana ||
                                      inModificationType == ModificationType.FruitBlueberry || 
                                      inModificationType == ModificationType.FruitKiwi || 
                                      inModificationType == ModificationType.FruitOrange ||
                                      inModificationType == ModificationType.FruitStrawberry));
        }

        /// <summary>
        /// The grab sound plays after the base call whether or not the base accepted the drag. The
        /// base's own select sound is skipped because the required CookoffDraggableModifier is
        /// present.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            
            CookoffAudio.PlayGrabBlender();
        }
    }
}
