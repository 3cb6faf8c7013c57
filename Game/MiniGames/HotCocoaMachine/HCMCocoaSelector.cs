/*
 * Passes a cocoa choice to the game manager and then hides the selector; choices that arrive while
 * the selector is not showing are ignored.
 */
using UnityEngine;

namespace MiniGames.HotCocoaMachine {
public class HCMCocoaSelector : HCMSelector<HCMCocoaSelector>{

    public enum CocoaType {
        Brown       = 0,
        DarkBrown   = 1,
        White       = 2
    }

    public void Selected(CocoaType inType) {

        if (!IsShowing)
            return;

        HCMGameManager gameMngr = HCMGameManager.instance;

        if(gameMngr)
            gameMngr.CocoaSelected(inType);

        Hide();
    }
}
}
