/*
 * Tracks which collectible badges the player has earned and grants a one-time gem reward once all
 * are collected. At start it attaches an EBookBadge to each configured badge object, using its
 * array position as the badge index. Every frame it reads the badge bits from EBookGAF.instance
 * and shows each badge's paired object only when that badge is earned. Tapping a badge spawns a
 * short star effect, records the badge bit through EBookGAF and removes the badge's touchable.
 * EBookGAF.instance must exist whenever UpdateBadges or TouchObject runs, because both call it
 * without a null check.
 */
using UnityEngine;

public class EBookBadgeGame : EBookObject 
{

    /// <summary>
    /// Self Reference
    /// </summary>
    public static EBookBadgeGame instance { get; private set; }

    /// <summary>
    /// Pairs the tappable badge object (badgeRef, which receives the EBookBadge) with the object
    /// that is shown only once that badge has been earned (objectRef).
    /// </summary>
    [System.Serializable]
    public class Badge
    {
        public GameObject badgeRef;
        public GameObject objectRef;
    }

    public Badge[] badges;
    public GameObject fx;

    /// <summary>
    /// The singleton is set before AddBadges, so the attached EBookBadge components can reach this
    /// instance from their first frame.
    /// </summary>
    public override void MStart()
    {
        base.MStart();

        instance = this;

        AddBadges();
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }

    public override void MUpdate()
    {
        base.MUpdate();
        UpdateBadges();
    }

    /// <summary>
    /// Runs every frame, so a badge earned anywhere through EBookGAF shows up on the next update.
    /// numbadgestotal counts every array entry, including entries without an EBookBadge.
    /// </summary>
    private void UpdateBadges()
    {
        int numbadges = 0;
        int numbadgestotal = 0;

        for(int i=0;i<badges.Length;++i)
        {
            numbadgestotal++;
            EBookBadge ebookBadgeComp = badges[i].badgeRef.GetComponent<EBookBadge>();

            if(ebookBadgeComp == null)
                continue;
            
            bool bGot = EBookGAF.instance.GetBadgeBit(ebookBadgeComp.idx);

            if (bGot)
                numbadges++;

            SharedUtils.SetActiveUI(badges[i].objectRef, bGot);
        }

        // Only when every entry was counted as earned are all badge bits written. SetBadgeBit
        // returns early for bits already set, so in that case nothing new is persisted.
        if (numbadges == numbadgestotal)
        {
            for (int i = 0; i < badges.Length; ++i) 
            {
                EBookBadge ebookBadgeComp = badges[i].badgeRef.GetComponent<EBookBadge>();
                EBookGAF.instance.SetBadgeBit (ebookBadgeComp.idx);
            }
        }


        // Checks bits 0 to badges.Length-1 by array position. These match the idx values AddBadges
        // assigns, so this tests whether every badge is earned.
        bool bAllBadges = true;
        for(int i=0;i<badges.Length;++i)
        {
            if(!EBookGAF.instance.GetBadgeBit(i))
            {
                bAllBadges = false;
            }
        }

        // Found bit 25 is the flag for this reward. SetFoundBit persists it to the user variable,
        // so the gems are granted only once, even across sessions. The coroutine is not waited on
        // here.
        if(bAllBadges && !EBookGAF.instance.GetFoundBit(25))
        {
            StartCoroutine(EBookGAF.instance.GiveGems("22021"));
            EBookGAF.instance.SetFoundBit(25);
        }
    }

    /// <summary>
    /// Array position i becomes the badge index, so reordering the badges array changes which saved
    /// bit each badge uses.
    /// </summary>
    private void AddBadges()
    {
        for (int i = 0; i < badges.Length; ++i) 
        {
            EBookBadge comp = badges[i].badgeRef.AddComponent<EBookBadge>();
            comp.Setup(badges[i].objectRef, i);
        }
    }

    /// <summary>
    /// The touched object must carry an EBookBadge, because its idx and touchable are read without
    /// a null check.
    /// </summary>
    public void TouchObject(GameObject inTouchedObject, Vector3 inOffset) 
    {
        if(fx != null)
        {
            EBookAudio.PlayEBStars();
            // The effect is placed at inOffset in the touched object's local space and flipped 180
            // degrees about Y. It is then detached so it keeps its world pose instead of following
            // the badge, and it is destroyed after 2 seconds.
            GameObject starsFx = (GameObject)SharedUtils.Instance(fx);
            starsFx.transform.parent = inTouchedObject.transform;
            starsFx.transform.localPosition = inOffset;
            starsFx.transform.localRotation = CoreSharedUtils.Identity;
            starsFx.transform.localScale = CoreSharedUtils.One;

            Vector3 d = starsFx.transform.localEulerAngles;
            d.y += 180;
            starsFx.transform.localEulerAngles = d;

            starsFx.transform.parent = null;
            Destroy(starsFx, 2);
        }
        
        EBookBadge objBadge = inTouchedObject.GetComponent<EBookBadge> ();
        EBookGAF.instance.SetBadgeBit (objBadge.idx);
        // Removing the touchable stops the badge from being tapped again after its bit is set.
        Destroy (objBadge.touchable);
    }

}
