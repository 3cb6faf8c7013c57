/*
 * Makes enableThisGroup follow this component: the group is activated when the component is
 * enabled and deactivated when it is disabled. A null group is ignored.
 */
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_EnableOnEnable : ManagedBehaviour
{
    public GameObject enableThisGroup;

    public override void MOnEnable()
    {
        base.MOnEnable();

        if (enableThisGroup != null)
        {
            SharedUtils.SetActiveUI(enableThisGroup, true);
        }
    }

    public override void MOnDisable()
    {
        base.MOnDisable();

        if (enableThisGroup != null)
        {
            SharedUtils.SetActiveUI(enableThisGroup, false);
        }
    }
}
