/*
 * Registers this object as NGUI's UICamera.fallThrough, which receives presses no other object
 * handles. Those presses are forwarded to TouchManager when one exists.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("TouchManager")]
public class UI_FallthroughButton : ManagedBehaviour
{
	public override void MAwake()
    {
        base.MAwake();

        gameObject.AddComponent<CoreDoNotDestroyOnLoad>();

        UICamera.fallThrough = gameObject;
    }

	public void OnPress(bool inPress)
	{
		if(SingletonManagerBase<TouchManager>.instance != null)
		{
			SingletonManagerBase<TouchManager>.instance.ExternalOnPress(gameObject, inPress);
		}
	}
}
