/*
 * A single card in the memory-match game, flipped between back and front with a rotation tween and
 * made tappable through a Touchable. Setup stores its index and box collider, and Start builds the
 * Touchable and tween from them, so Setup has to run before Start for the collider to be attached.
 * A tap asks EBookMatchGame.instance to handle the card only while the game allows it and fewer
 * than two cards are face up. Flip turns the card and keeps the game's cardsFlipped count in step
 * with how many cards face front.
 */
using UnityEngine;

public class EBookMatch : EBookObject 
{
    public enum EFaceDir
    {
        BACK,
        FRONT,
    }

    /// <summary>
    /// Defaults to BACK, the first enum value, so a new card starts face down and does not count
    /// toward cardsFlipped.
    /// </summary>
    private EFaceDir _faceDir;

    private bool _isFlipping;

    /// <summary>
    /// Set to 0.25 s on each flip and counted down only after the tween component disables itself.
    /// This keeps isTweening true for an extra quarter second after the rotation ends.
    /// </summary>
    private float _tweenTimerExtra;

    public int idx
    {
        get {return _idx;}
    }

    public BoxCollider boxCollider { get; protected set; }

    public Touchable touchable { get; protected set; }

    public EFaceDir faceDir
    {
        get {return _faceDir;}
    }

    public bool isMatched { get; private set; }

    /// <summary>
    /// False until Start creates the tween. After that it is true while the tween runs and for the
    /// extra settle time that follows it.
    /// </summary>
    public bool isTweening
    {
        get 
        {
            if (_tweenRotation == null)
                return false;

            return _tweenRotation.isActiveAndEnabled || _tweenTimerExtra > 0; 
        }
    }

    private TweenRotation _tweenRotation;

    private int _idx = -1;
    private Vector3 _frontEuler = CoreSharedUtils.Zero;
    private Vector3 _backEuler = new Vector3(0, 180, 0);
    
    /// <summary>
    /// Copies boxCollider into the Touchable, so it is null unless Setup ran first. The card
    /// accepts taps only. The tween rotates between the zero euler and 180 degrees about Y over
    /// 0.25 seconds, the same length as the extra timer.
    /// </summary>
    public override void Start()
    {
        base.Start();

        touchable = gameObject.AddComponent<Touchable>();
        touchable.colliderRef = boxCollider;
        touchable.isSelectable = false;
        touchable.requiresTapToSelect = false;
        touchable.isDraggable = false;
        touchable.isRotatable = false;
        touchable.isTappable = true;
        touchable.UsesTouchLayerID = 34329.ToString();
        touchable.timeBeforeDrag = 0;
        touchable.customCamera = EBookCamera3D.instance.cachedCamera;

        _tweenRotation = gameObject.AddComponent<TweenRotation>();
        _tweenRotation.to = _frontEuler;
        _tweenRotation.from = _backEuler;
        _tweenRotation.duration = 0.25f;
    }

    /// <summary>
    /// The extra timer starts counting down only after the tween finishes. With 0.25 s set,
    /// isTweening therefore stays true for roughly 0.25 s beyond the 0.25 s rotation.
    /// </summary>
    public override void MUpdate()
    {
        base.MUpdate();

        if (_tweenTimerExtra > 0 && !_tweenRotation.isActiveAndEnabled)
            _tweenTimerExtra -= Time.deltaTime;
    }
    
    /// <summary>
    /// The card's own BoxCollider is read here, so it must already be on the GameObject when Setup
    /// is called.
    /// </summary>
    public void Setup(int inIdx)
    {
        _idx = inIdx;

        boxCollider = gameObject.GetComponent<BoxCollider>();
    }

    /// <summary>
    /// A matched card ignores taps, and no third card can be turned while two are face up. The
    /// collider center is passed as the offset for the game's touch effect.
    /// </summary>
    public void TouchTap(Touchable inTouchable)
    {
        if(!isMatched && EBookMatchGame.instance != null && EBookMatchGame.instance.CanFlipMatchCard() && EBookMatchGame.instance.cardsFlipped < 2)
        {
            EBookMatchGame.instance.TouchObject(gameObject, boxCollider.center);
        }
    }

    public void SetMatched()
    {
        isMatched = true;
    }

    /// <summary>
    /// cardsFlipped counts face-up cards: turning to FRONT adds one and turning to BACK removes
    /// one. Each state plays the tween in the opposite direction, and both directions play the same
    /// sound.
    /// </summary>
    public void Flip()
    {
        _tweenTimerExtra = 0.25f;

        switch(_faceDir)
        {
            case EFaceDir.FRONT:
            {
                _faceDir = EFaceDir.BACK;

                _tweenRotation.PlayForward();
                EBookAudio.PlayPNCardFlipBack();
                EBookMatchGame.instance.cardsFlipped--;
            }
            break;

            case EFaceDir.BACK:
            {
                _faceDir = EFaceDir.FRONT;
                
                _tweenRotation.PlayReverse();
                EBookAudio.PlayPNCardFlipBack();
                EBookMatchGame.instance.cardsFlipped++;
            }
            break;
        }
    }
}
