/*
 * Forwards a click to another object by sending it the OnClick message.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_SimulateClick : ManagedBehaviour
{
    public GameObject m_gameObect;

    public void Click()
    {
        // Unity's SendMessage calls OnClick on every component of that object that defines it.
        m_gameObect.SendMessage("OnClick");
    }
}
