/*
 * Enumerations for the cooking game: item preparation stages, the two levels, drink and smoothie
 * flavours, candy bars, fruit bowls, and the full set of orderable items.
 */
using JetBrains.Annotations;

namespace MiniGames.Cookoff
{
    public enum CookoffItemState
    {
        Unprepared,
        Prepared,
        Overprepared,
    }

    public enum CookoffLevel
    {
        Theater,
        JuiceHut
    }

    public enum CookoffDrinkType
    {
        None,
        Lemonade,
        Cola,
        Grape
    }

    public enum CookoffSmoothieType
    {
        None,
        Orange,
        Kiwi,
        Blueberry,
        Strawberry,
        Banana,
    }

    public enum BasicItemType
    {
        CandyBarA,
        CandyBarB,
        CandyBarC,
    }

    public enum FruitBowlType
    {
        Pineapple,
        Coconut
    }

    [UsedImplicitly]
    public enum CookoffOrderItem
    {
        ColaOrder,
        LemonadeOrder,
        /// <summary>
        /// Pinned to 39, one past FruitOnlyBanana at 38, so no other member shares its value.
        /// </summary>
        GrapeSodaOrder = 39,
        /// <summary>
        /// The explicit 2 resumes numbering right after LemonadeOrder (1); without it this member
        /// would follow grape as 40 and every later member would shift by 38.
        /// </summary>
        CandyBarAOrder = 2,
        CandyBarBOrder,
        CandyBarCOrder,
        ChurroOrder,
        CorndogOrder,
        PopcornOrder,
        PocornButteredOrder,
        /// <summary>
        /// Each five-item fruit group, here and below, lists fruits in the same order as
        /// CookoffSmoothieType after None.
        /// </summary>
        SmoothieOrange,
        SmoothieKiwi,
        SmoothieBlueberry,
        SmoothieStrawberry,
        SmoothieBanana,

        SmoothieStrawOrange,
        SmoothieStrawKiwi,
        SmoothieStrawBlueberry,
        SmoothieStrawStrawberry,
        SmoothieStrawBanana,
        SmoothieParasolOrange,
        SmoothieParasolKiwi,
        SmoothieParasolBlueberry,
        SmoothieParasolStrawberry,
        SmoothieParasolBanana,
        FruitCupPineappleOrange,
        FruitCupPineappleKiwi,
        FruitCupPineappleBlueberry,
        FruitCupPineappleStrawberry,
        FruitCupPineappleBanana,
        FruitCupCoconutOrange,
        FruitCupCoconutKiwi,
        FruitCupCoconutBlueberry,
        FruitCupCoconutStrawberry,
        FruitCupCoconutBanana,
        FruitOnlyOrange,
        FruitOnlyKiwi,
        FruitOnlyBlueberry,
        FruitOnlyStrawberry,
        FruitOnlyBanana,
    }
}
