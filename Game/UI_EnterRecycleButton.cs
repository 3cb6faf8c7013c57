/*
 * Opens UI_Window_RecycleItem. Once the window's static instance appears, it sets the window up
 * with this button's recycleType.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_EnterRecycleButton : ManagedBehaviour
{
    public UI_Window_RecycleItem.ERecycleType recycleType;
    
	public override void MStart()
    {
        base.MStart();
    }

    public void BtnClicked_EnterRecycle()
    {
        // The coroutine runs up to its first yield before StartCoroutine returns, so the window
        // open is requested before the loading state is shown.
        StartCoroutine(OpenRecycleWindow());

		if(UI_HUD.instance != null)
        {
			UI_HUD.instance.Loading(true);
		}
    }

    private System.Collections.IEnumerator OpenRecycleWindow()
    {
        AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>("UI_Window_RecycleItem");
        
        // Checks once per frame until the window's instance is set.
        while (UI_Window_RecycleItem.instance == null)
        {
            yield return null;
        }

        UI_Window_RecycleItem.instance.Setup(recycleType);
    }

    public void TouchStart(Touchable t)
    {
        BtnClicked_EnterRecycle();
    }
}
