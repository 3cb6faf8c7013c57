/*
 * Holds a reference to the label that shows a name badge.
 */
using UnityEngine;
using UnityEngine.Purchasing;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_NameBadge : ManagedBehaviour
{
    public UILabel labelNameBadge;

    public void OpenBuddyCard()
    {
    }
}
