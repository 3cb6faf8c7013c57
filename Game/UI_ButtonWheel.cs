/*
 * Keeps the buttons active only while the wheel's X scale is non-zero, checking on every update.
 */
using UnityEngine;

[ ManagedBehaviourManager("AJPWWindowManager") ]
public class UI_ButtonWheel : ManagedBehaviour {

    public GameObject wheel;
    public GameObject buttons;

    public override void MUpdate() {
        base.MUpdate();
        buttons.SetActive( wheel.transform.localScale.x != 0 );
    }
}
