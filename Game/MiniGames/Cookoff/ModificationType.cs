/*
 * Kinds of change an ICookoffModifiable item can receive: condiments, hotdog meat, fried foods,
 * fruits and ice, drink accessories, and smoothie flavours.
 */
namespace MiniGames.Cookoff
{
    public enum ModificationType
    {
        Salt,
        Butter,
        Ketchup,
        Mustard,
        Relish,

        HotdogMeat,

        ChurroFood,
        CorndogFood,

        FruitOrange,
        FruitKiwi,
        FruitBlueberry,
        FruitStrawberry,
        FruitBanana,
        FruitIce,

        Straw,
        Parasol,

        SmoothieOrange,
        SmoothieKiwi,
        SmoothieBlueberry,
        SmoothieStrawberry,
        SmoothieBanana,
    }
}
