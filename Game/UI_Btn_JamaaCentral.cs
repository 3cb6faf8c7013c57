/*
 * Opens the Jamaa journal through the GameUIManager singleton from a click or touch tap, logging
 * an error when the manager is absent.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_JamaaCentral : ManagedBehaviour
{
    public void BtnClicked_JamaaCentral ()
	{
        if (SingletonManagerBase<GameUIManager>.instance != null)
        {
            SingletonManagerBase<GameUIManager>.instance.ShowJamaaJournal();
        }
        else
        {
            Dbg.LogError("GameManager is missing!");
        }
    }

    public void TouchTap(Touchable inTouchable)
    {
        BtnClicked_JamaaCentral();
    } 
}
