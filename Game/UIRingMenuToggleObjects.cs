/*
 * Hides each non-null object in groupOffIfColorwheelOn through SharedUtils.SetActiveUI when the
 * ring wheel opens, and shows them again when it closes.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UIRingMenuToggleObjects : ManagedBehaviour
{
	public UIRingMenu ringMenu;
	public GameObject[] groupOffIfColorwheelOn;
	public UIButton avatar3Dbutton;

	void ToggleObjects( bool inBool )
	{
		for( int i = 0; i < groupOffIfColorwheelOn.Length; i++ )
		{
			if( groupOffIfColorwheelOn[i] != null )
			{
				SharedUtils.SetActiveUI( groupOffIfColorwheelOn[i], inBool );
			}
		}
	}

	public void OnWheelOpen()
	{
		ToggleObjects( false );
	}
	public void OnWheelClosed()
	{
		ToggleObjects( true );
	}
}
