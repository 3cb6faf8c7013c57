/*
 * On awake, sets the NGUI root's manual height to SharedUtils.rootResolution and a CanvasScaler's
 * reference height to that value divided by 2.25, keeping its width.
 */
using UnityEngine;
using UnityEngine.UI;


public class UI_SetResToPlatform : ManagedBehaviour 
{

	// Use this for initialization
	public override void MAwake () 
	{
        UIRoot root = GetComponent<UIRoot>();
        if (root != null)
        {
            root.manualHeight = SharedUtils.rootResolution;
        }
        

        CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
        if (canvasScaler != null)
        {
            canvasScaler.referenceResolution = new Vector2(canvasScaler.referenceResolution.x, SharedUtils.rootResolution / 2.25f);
        }
    }
}
