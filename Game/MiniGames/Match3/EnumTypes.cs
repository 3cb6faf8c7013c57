using JetBrains.Annotations;

namespace MiniGames.Match3
{
    /// <summary>
    /// The six basic tiles occupy 0 to 5, Boomseed is 6 and Blocker is 12. default(BoardTileType)
    /// is RedMushroom, not Empty.
    /// </summary>
    public enum BoardTileType
    {
        Empty = -1, //Special type for cells that shouldn't hold a tile.
        RedMushroom = 0, //basic tile.	//AppColors.MainRedGame
        GreenLeaf, //basic tile.	//AppColors.MainGreen
        YellowLightning, //basic tile.	//AppColors.MainOrange
        BlueWaterDroplet, //basic tile.	//AppColors.MainSkyBlue
        OrangeSun, //basic tile.	//AppColors.MainDarkYellow
        PinkHeart, //basic tile.	//AppColors.MainPink

        Boomseed, //bright white bomb seed.
        Link, //mushroom surrounded by toadstools.

        Sapphire, //blue gem.
        BronzeKey, //bronze key.
        SilverKey, //silver key.
        GoldKey, //gold key.

        Blocker, //Big wooden box.

        Score10, //bonus points tile.
        Score50, //big bonus points tile.
    }

    /// <summary>
    /// None is -1, so default(TileModifierType) is Sludge (0). An unmodified tile needs None set
    /// explicitly.
    /// </summary>
    public enum TileModifierType
    {
        None = -1,

        // tile obscured by a mud pile,
        // Requires two swaps to free the tile.
        Sludge,

        // thorn covered tile.
        // Apply an additional match when clearing a chain with a Spiked tile attached to the end.
        Spikes
    }

    public enum GameBoardState
    {
        Unintialized,
        Setup,
        MoveTiles,
        Ready,
        ConsumingChain,
        GameOver,
        ShuffleTiles,
    }

    public enum PhantomType
    {
        Standard,
        Spiky,
        Heavy,
    }

    public enum PlayerAttackType
    {
        None,
        Basic,
        Super,
        Mega,
    }
}
