/*
 * Runs a card-pairing memory game: at start it fills each grid with cards whose faces are picked
 * at random, with each face used at most twice, and then it checks the cards on every update. A
 * touch flips a card through TouchObject. UpdateMatch counts the unmatched face-up cards. Once two
 * are up and no unmatched card is still animating, it either marks them matched with a star effect
 * or turns them face down again. The grids' children are the only store of card state, so every
 * pass rescans them. When no unmatched card remains, a reward is granted once and recorded so it
 * is not given again.
 */
using UnityEngine;
using System.Collections.Generic;

public class EBookMatchGame : EBookObject
{
    /// <summary>
    /// Set in MStart and cleared in MOnDestroy, so it is null before start and after destroy.
    /// </summary>
    public static EBookMatchGame instance { get; private set; }
    /// <summary>
    /// Prefabs for card faces; a card's idx is its index in this array, and two cards match when
    /// their idx values are equal.
    /// </summary>
    public GameObject[] matchCards;
    /// <summary>
    /// Card back prefab, spawned on every card alongside its face.
    /// </summary>
    public GameObject matchCardBackground;
    /// <summary>
    /// Grids whose direct children are the cards; every scan in this class walks these children and
    /// skips any child without an EBookMatch.
    /// </summary>
    public UIGrid[] matchGrids;
    public GameObject fx;
    /// <summary>
    /// True from the moment the intro scale tweens are played until they are reset; it keeps
    /// UpdateMatch from restarting them every frame.
    /// </summary>
    bool _hasTweened;
    /// <summary>
    /// Reset to zero when a pair is found; nothing in this class increments it.
    /// </summary>
    public int cardsFlipped;
    /// <summary>
    /// Every face index handed out so far; GetMatchCardIndex counts entries here to cap each index
    /// at two uses. It is filled once and never cleared.
    /// </summary>
    List<int> _matchCardIndexesSetup = new List<int>();
    /// <summary>
    /// Number of cards AddMatch creates in each grid.
    /// </summary>
    int _matchCardsPerGrid = 9;
    public override void MStart()
    {
        base.MStart();
        instance = this;
        AddMatch();
    }
    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }
    public override void MUpdate()
    {
        base.MUpdate();
        UpdateMatch();
    }
    /// <summary>
    /// Flips the touched card; the object must carry an EBookMatch, and the offset is not used.
    /// </summary>
    public void TouchObject(GameObject inTouchedObject, Vector3 inOffset)
    {
        EBookMatch match = inTouchedObject.GetComponent<EBookMatch>();
        match.Flip();
    }
    /// <summary>
    /// One scale tween per card, in creation order; only the first one's object is checked to
    /// decide whether the cards are visible.
    /// </summary>
    List<TweenScale> _cardTweens = new List<TweenScale>();
    void UpdateMatch()
    {
        // Plays all intro tweens once when the cards become active in the hierarchy; when they go
        // inactive the tweens are reset, so the pop-in replays the next time the cards are shown.
        if(_cardTweens.Count > 0 && _cardTweens[0].gameObject.activeInHierarchy)
        {
            if(_hasTweened == false)
            {
                for(int i = 0; i < _cardTweens.Count; ++i)
                {
                    _cardTweens[i].PlayForward();
                }

                _hasTweened = true;
            }        
        }
        else if(_hasTweened == true)
        {
            for(int i = 0; i < _cardTweens.Count; ++i)
            {
                _cardTweens[i].ResetToBeginning();
            }

            _hasTweened = false;
        }

        // Counts only unmatched cards by facing, so cards already paired never count toward the
        // pair being judged.
        int faceUpCount = 0, faceDownCount = 0;
        for (int i = 0; i < matchGrids.Length; ++i)
        {
            UIGrid grid = matchGrids[i];
            for (int j = 0; j < grid.transform.childCount; ++j )
            {
                Transform child = grid.transform.GetChild(j);
                EBookMatch match = child.gameObject.GetComponent<EBookMatch>();
                if (match != null)
                {
                    if (!match.isMatched)
                    {
                        switch (match.faceDir)
                        {
                            case EBookMatch.EFaceDir.BACK:
                                faceDownCount++;
                                break;
                            case EBookMatch.EFaceDir.FRONT:
                                faceUpCount++;
                                break;
                        }
                    }
                }
            }
        }

        // A decision is made only when exactly two unmatched cards are face up; with one, or with
        // three or more, nothing happens this frame.
        if (faceUpCount == 2)
        {
            // matchIdx holds the idx of the previous face-up card in scan order, and a later card
            // with the same idx sets isMatch. Example: face-up cards with idx 4 and 4 set isMatch;
            // cards with 4 and 6 leave it false, and matchIdx ends as 6.
            int matchIdx = -1;
            bool isMatch = false;

            for (int i = 0; i < matchGrids.Length; ++i)
            {
                UIGrid grid = matchGrids[i];
                for (int j = 0; j < grid.transform.childCount; ++j)
                {
                    Transform child = grid.transform.GetChild(j);
                    EBookMatch match = child.gameObject.GetComponent<EBookMatch>();
                    if (match != null)
                    {
                        if (!match.isMatched && match.faceDir == EBookMatch.EFaceDir.FRONT)
                        {
                            //check for a match
                            if(matchIdx == match.idx)
                            {
                                isMatch = true;
                                cardsFlipped = 0;
                            }

                            matchIdx = match.idx;
                        }
                    }
                }
            }

            // Waits while any unmatched card is still tweening, so a card finishes turning before
            // it is judged; because this runs every frame, the check repeats until the animations
            // end.
            if(CanFlipMatchCard())
            {
                if(isMatch == false)
                {
                    FlipCardsToBack();
                }
                else
                {
                    // At most two cards share an idx, so this marks just the face-up pair.
                    SetMatched(matchIdx);
                }
            }
        }

        // won starts true and is cleared by any unmatched card, so grids holding no EBookMatch at
        // all also count as won.
        bool won = true;
        for (int i = 0; i < matchGrids.Length; ++i)
        {
            UIGrid grid = matchGrids[i];
            for (int j = 0; j < grid.transform.childCount; ++j)
            {
                Transform child = grid.transform.GetChild(j);
                EBookMatch match = child.gameObject.GetComponent<EBookMatch>();
                if (match != null)
                {
                    if (!match.isMatched)
                        won = false;
                }
            }
        }

        if(won == true)
        {
            // Found bit 27 records that the reward was given, so the reward is granted only on the
            // first win even though this check runs on every frame while won.
            if(EBookGAF.instance.GetFoundBit(27) == false)
            {
                StartCoroutine(EBookGAF.instance.GiveGems("25815"));
                EBookGAF.instance.SetFoundBit(27);

                //audio
                EBookAudio.PlayBSPurchase();
            }
        }
    }

    /// <summary>
    /// Returns false while any unmatched card is tweening; matched cards are ignored even if they
    /// are animating.
    /// </summary>
    public bool CanFlipMatchCard()
    {
        for (int i = 0; i < matchGrids.Length; ++i)
        {
            UIGrid grid = matchGrids[i];
            for (int j = 0; j < grid.transform.childCount; ++j)
            {
                Transform child = grid.transform.GetChild(j);
                EBookMatch match = child.gameObject.GetComponent<EBookMatch>();
                if (match != null)
                {
                    if (!match.isMatched && match.isTweening) //if we are not matched and Tweening
                        return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Marks every unmatched card with the given idx as matched; when fx is set, each of those
    /// cards also gets a sound and a star effect.
    /// </summary>
    void SetMatched(int inIdx)
    {
        for (int i = 0; i < matchGrids.Length; ++i)
        {
            UIGrid grid = matchGrids[i];
            for (int j = 0; j < grid.transform.childCount; ++j)
            {
                Transform child = grid.transform.GetChild(j);
                EBookMatch match = child.gameObject.GetComponent<EBookMatch>();
                if (match != null)
                {
                    if(!match.isMatched && match.idx == inIdx)
                    {
                        match.SetMatched();

                        if (fx != null)
                        {
                            //audio
                            EBookAudio.PlayEBStars();

                            // The star is parented to the card only to place it in the card's
                            // local space, 2 units further along negative z and turned 180 degrees
                            // about y. It is then detached, so it keeps that world pose without
                            // following the card, and it is destroyed after 2 seconds.
                            GameObject star = (GameObject)SharedUtils.Instance(fx);
                            star.transform.parent = match.transform;
                            Vector3 pos = CoreSharedUtils.Zero;
                            pos.z -= 2.0f;
                            star.transform.localPosition = pos;
                            star.transform.localScale = CoreSharedUtils.One;
                            Vector3 rotat = star.transform.localEulerAngles;
                            rotat.y += 180.0f;
                            star.transform.localEulerAngles = rotat;
                            star.transform.parent = null;

                            star.SetLayerRecursively(match.gameObject.layer);

                            MonoBehaviour.Destroy(star, 2.0f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns back every unmatched face-up card that is not mid-tween; UpdateMatch calls it only
    /// after CanFlipMatchCard has found no unmatched card tweening.
    /// </summary>
    void FlipCardsToBack()
    {
        for (int i = 0; i < matchGrids.Length; ++i)
        {
            UIGrid grid = matchGrids[i];
            for (int j = 0; j < grid.transform.childCount; ++j)
            {
                Transform child = grid.transform.GetChild(j);
                EBookMatch match = child.gameObject.GetComponent<EBookMatch>();
                if (match != null)
                {
                    if (!match.isMatched && !match.isTweening && match.faceDir == EBookMatch.EFaceDir.FRONT)
                    {
                        match.Flip();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a random face index and retries by recursion if that index was already handed out
    /// twice. Example: with a setup list of [3, 5, 3], a draw of 3 reaches copyCount 2 and a new
    /// draw is made, while a draw of 5 counts once and is accepted. The total card count must not
    /// exceed twice matchCards.Length, or no draw can be accepted.
    /// </summary>
    int GetMatchCardIndex()
    {
        int idx = SharedUtils.Randomize(0, matchCards.Length - 1);

        //check for duplicates
        int copyCount = 0;
        for(int i = 0; i < _matchCardIndexesSetup.Count; ++i)
        {
            if(_matchCardIndexesSetup[i] == idx)
            {
                copyCount++;
            }

            if(copyCount >= 2)
            {
                return GetMatchCardIndex();
            }
        }

        _matchCardIndexesSetup.Add(idx);
        return idx;
    }

    /// <summary>
    /// Builds _matchCardsPerGrid cards in each grid. Each card is an empty parent holding the
    /// tween, EBookMatch, collider, back and face. Faces come from GetMatchCardIndex, so the pairs
    /// are spread at random across all grids.
    /// </summary>
    void AddMatch()
    {
        //create new match cards with new IDX layout
        for (int i = 0; i < matchGrids.Length; ++i)
        {
            UIGrid grid = matchGrids[i];
            for (int j = 0; j < _matchCardsPerGrid; ++j)
            {
                GameObject parentObj = new GameObject("CardParent");
                parentObj.transform.parent = grid.transform;
                parentObj.transform.localPosition = CoreSharedUtils.Zero;
                parentObj.transform.localRotation = CoreSharedUtils.Identity;

                // The card starts at zero scale and grows to full size over 0.1 s after a 0.25 s
                // delay; the tween is also recorded so UpdateMatch can replay it.
                TweenScale tween = parentObj.AddComponent<TweenScale>();
                tween.delay = 0.25f;
                tween.from = CoreSharedUtils.Zero;
                tween.to = CoreSharedUtils.One * 1.0f;
                tween.duration = 0.1f;
                tween.PlayForward();
                _cardTweens.Add(tween);

                EBookMatch match = parentObj.AddComponent<EBookMatch>();

                int matchIdx = GetMatchCardIndex();

                BoxCollider boxCollider = parentObj.AddComponent<BoxCollider>();
                boxCollider.isTrigger = false;
                // Zero depth gives a flat hit area of 92 by 100 in the card's local units.
                boxCollider.size = new Vector3(92f,100f,0f);
                match.Setup(matchIdx);

                GameObject matchCardBG = (GameObject)SharedUtils.Instance(matchCardBackground);
                matchCardBG.transform.parent = parentObj.transform;
                matchCardBG.transform.localScale = CoreSharedUtils.One;
                // Background and face share an offset, with the background 1 unit nearer the camera so
                // an unturned (face-down) card shows its back; turned half round, the face comes in front.
                matchCardBG.transform.localPosition = new Vector3(-43f, 48f, -1f);
                matchCardBG.transform.localRotation = CoreSharedUtils.Identity;

                GameObject matchCard = (GameObject)SharedUtils.Instance(matchCards[matchIdx]);
                matchCard.transform.parent = parentObj.transform;
                matchCard.transform.localScale = CoreSharedUtils.One;
                // Same offset as the background but at z 0, so the background sits 1 unit in front
                // of the face.
                matchCard.transform.localPosition = new Vector3(-43f, 48f, 0f);
                matchCard.transform.localRotation = CoreSharedUtils.Identity;

                // Runs after both prefabs are attached, so they also take the grid's layer.
                parentObj.SetLayerRecursively(grid.gameObject.layer);
            }

            // Lays out the grid only after all of its cards exist.
            grid.Reposition();
        }
    }
}
