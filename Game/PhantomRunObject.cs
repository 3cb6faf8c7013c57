using UnityEngine;

/// <summary>
/// Tags a GameObject with its role so collision and raycast code can branch on it.
/// </summary>
public class PhantomRunObject : MonoBehaviour
{
    public PhantomRunObjectType type;

    public enum PhantomRunObjectType
    {
        None,
        Player,
        BoomSeed, // character
        Boulder, // dynamic obstacle
        Brazier, // static object
        Torch, // temp fire to boom seed
        Wall, // static object but needs an extra component
        BridgePit, // dynamic obstacle - static trap
        Cage, // temporary dynamic obstacle - shakes rumble
        Watcher, // temp enemy character
        Gem, // make gems act differently than a normal SkritterCoin.
        Tutorial, // tutorial panels
        Bonus,
        Proto,
        BoomseedTree,
        EyePopper,
        HighScorePost,
        Platform, // ground a sign post may be placed on
    }

    //--------------------------------------------------------------------------------
    public static PhantomRunObjectType GetType(GameObject inObject)
    {
        // Objects without this component are reported as None.
        PhantomRunObject phantomRunObject = inObject.GetComponent<PhantomRunObject>();

        if (phantomRunObject)
            return phantomRunObject.type;
        else
            return PhantomRunObjectType.None;
    }
}
