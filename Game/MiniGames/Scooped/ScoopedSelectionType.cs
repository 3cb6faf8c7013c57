/*
 * Ice cream flavours at 0 to 5 and toppings at 6 to 8, with None at -1 below both ranges.
 */
using UnityEngine;

namespace MiniGames.Scooped
{
    public enum ScoopedSelectionType
    {
        None = -1,
        IceCream_Chocolate = 0,
        IceCream_Vanilla = 1,
        IceCream_Strawberry = 2,
        IceCream_Mint = 3,
        IceCream_Blueberry = 4,
        IceCream_Toffee = 5,
        Topping_ChocolateSyrup = 6,
        Topping_Sprinkles = 7,
        Topping_ChocalteChips = 8,
    }
}
