/*
 * Runs a sticker-collecting page. On start it waits for the shared EBookGAF instance, attaches
 * EBookSticker and EBookStickerButton components to the configured objects, passing each one its
 * list position, and marks the force-enabled stickers. Each update then reads the per-sticker bits
 * stored in EBookGAF: collected stickers are shown and their buttons hidden, and once every bit up
 * to the sticker count is set, a one-time gem reward is granted. Touching a button plays an effect
 * and sets that sticker's bit. SetActiveSticker and ReleaseActiveSticker track a held sticker,
 * which is moved to the end of the list so it gets the most negative z.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EBookStickerGame : EBookObject
{
    /// <summary>
    /// Set in MStart and cleared in MOnDestroy, so it is null whenever no sticker page is alive.
    /// </summary>
    public static EBookStickerGame instance { get; private set; }

    public GameObject fx;

    /// <summary>
    /// Stays false until StartRoutine has attached the components, and MUpdate skips all work until
    /// then, because UpdateStickers reads those components.
    /// </summary>
    public bool stickersSet { get; private set; }

    /// <summary>
    /// Sticker indices whose bits are set at start, so those stickers appear already collected.
    /// </summary>
    public List<int> forceEnabledStickers = new List<int>();
    /// <summary>
    /// Each entry's position at startup is passed to Setup; UpdateStickers later reorders this list
    /// to layer the stickers by depth.
    /// </summary>
    public List<GameObject> stickers = new List<GameObject>();
    public List<GameObject> stickerButtons = new List<GameObject>();

    public GameObject _activeSticker { get; private set; }

    // ---------------------------------------------------------------------------------
    // LIFECYCLE
    // ---------------------------------------------------------------------------------
    public override void MStart()
    {
        base.MStart();
        instance = this;

        StartCoroutine(StartRoutine());
    }

    /// <summary>
    /// Polls once per frame, because AddStickers and ForceEnabledStickers write bits into EBookGAF.
    /// </summary>
    IEnumerator StartRoutine()
    {
        // wait for EBookGAF to load
        while (EBookGAF.instance == null)
        {
            yield return null;
        }

        AddStickers();
        stickersSet = true;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }

    public override void MUpdate()
    {
        base.MUpdate();

        if (EBookGAF.instance == null || (!stickersSet))
        {
            return;
        }

        UpdateStickers();
    }

    void UpdateStickers()
    {
        // stickerCount counts every slot, null ones included, while stickersCompleteCount counts
        // only non-null active stickers, so any null slot keeps the two from ever matching.
        int stickersCompleteCount = 0;
        int stickerCount = 0;

        for (int i = 0; i < stickers.Count; i++)
        {
            stickerCount++;

            EBookSticker sticker = stickers[i] != null ? stickers[i].GetComponent<EBookSticker>() : null;

            if (sticker == null)
            {
                continue;
            }

            bool active = EBookGAF.instance.GetStickerBit(sticker.idx);

            if (active)
            {
                stickersCompleteCount++;
            }

            if (sticker != null)
            {
                SharedUtils.SetActiveUI(stickers[i], active);
            }
        }

        if (stickersCompleteCount == stickerCount)
        {
            for (int i = 0; i < stickers.Count; i++)
            {
                if (stickers[i] != null)
                {
                    EBookSticker s = stickers[i].GetComponent<EBookSticker>();
                    EBookGAF.instance.SetStickerBit(s.idx);
                }
            }
        }

        // A button is shown only while its sticker bit is clear, so when the bit is set, the
        // button hides and the sticker appears on the next update.
        for (int i = 0; i < stickerButtons.Count; i++)
        {
            if (stickerButtons[i] != null)
            {
                EBookStickerButton button = stickerButtons[i].GetComponent<EBookStickerButton>();

                if (button != null)
                {
                    SharedUtils.SetActiveUI(stickerButtons[i], !EBookGAF.instance.GetStickerBit(button.idx));
                }
            }
        }

        // Checks bits by list position, not by stored idx: with 5 stickers, bits 0 to 4 must all
        // be set.
        bool allStickersFound = true;
        for (int i = 0; i < stickers.Count; i++)
        {
            if (!EBookGAF.instance.GetStickerBit(i))
            {
                allStickersFound = false;
            }
        }

        // Found bit 26 is set straight after the reward coroutine starts, so later updates never
        // grant the gems again.
        if (allStickersFound && !EBookGAF.instance.GetFoundBit(26))
        {
            StartCoroutine(EBookGAF.instance.GiveGems("22022"));
            EBookGAF.instance.SetFoundBit(26);
        }

        if (EBookGAF.instance.turningPage == false)
        {
            if (_activeSticker != null)
            {
                EBookSticker activeSticker = _activeSticker.GetComponent<EBookSticker>();

                if (activeSticker != null)
                {
                    // Moving the held sticker to the end gives it the highest loop index below,
                    // and so the deepest z.
                    if (_activeSticker != stickers[stickers.Count - 1])
                    {
                        stickers.Remove(_activeSticker);
                        stickers.Add(_activeSticker);
                    }

                    // z = -1 - 0.5 * i, so three stickers get -1, -1.5 and -2.
                    for (int i = 0; i < stickers.Count; i++)
                    {
                        Vector3 localPosition = stickers[i].transform.localPosition;
                        localPosition.z = -1;
                        localPosition.z -= (i * 0.5f);
                        stickers[i].transform.localPosition = localPosition;
                    }
                }
            }
        }
    }

    public void TouchObject(GameObject inTouchedObject, Vector3 inOffset)
    {
        if (fx != null)
        {
            EBookAudio.PlayEBStars();

            // The effect is parented to the touched object only to place it at inOffset in that
            // object's local space and layer. It is then detached so it stays put in the world and
            // is destroyed after 2 seconds.
            GameObject newGameObject = (GameObject)SharedUtils.Instance(fx);
            newGameObject.transform.parent = inTouchedObject.transform;
            newGameObject.SetLayerRecursively(inTouchedObject.layer);
            newGameObject.transform.localPosition = inOffset;
            newGameObject.transform.localRotation = CoreSharedUtils.Identity;
            newGameObject.transform.localScale = CoreSharedUtils.One;

            Vector3 rotation = newGameObject.transform.localEulerAngles;
            rotation.y += 180;
            newGameObject.transform.localEulerAngles = rotation;

            newGameObject.transform.parent = null;
            Destroy(newGameObject, 2);
        }

        // The touched object must carry EBookStickerButton. Setting its bit makes the next
        // UpdateStickers show the sticker and hide this button.
        EBookStickerButton button = inTouchedObject.GetComponent<EBookStickerButton>();
        EBookGAF.instance.SetStickerBit(button.idx);
        Destroy(button.touchable);
    }

    void ForceEnabledStickers()
    {
        for (int i = 0; i < forceEnabledStickers.Count; i++)
        {
            int idx = forceEnabledStickers[i];
            EBookGAF.instance.SetStickerBit(idx);
        }
    }

    void AddStickers()
    {
        // Components must be added before ForceEnabledStickers runs. A sticker and a button at the
        // same list position both get the same value i in Setup.
        for (int i = 0; i < stickers.Count; i++)
        {
            if (stickers[i] != null)
            {
                EBookSticker s = stickers[i].AddComponent<EBookSticker>();
                s.Setup(i);
            }
        }

        for (int i = 0; i < stickerButtons.Count; i++)
        {
            if (stickerButtons[i] != null)
            {
                EBookStickerButton button = stickerButtons[i].AddComponent<EBookStickerButton>();
                button.Setup(i);
            }
        }

        ForceEnabledStickers();
    }

    /// <summary>
    /// While set and no page is turning, UpdateStickers keeps this sticker last in the list.
    /// </summary>
    public void SetActiveSticker(GameObject inSticker)
    {
        _activeSticker = inSticker;

        EBookAudio.PlayEBStickerPickup();
    }

    public void ReleaseActiveSticker()
    {
        _activeSticker = null;

        EBookAudio.PlayEBStickerPlaced();
    }
}
