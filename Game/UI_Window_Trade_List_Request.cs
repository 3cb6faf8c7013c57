/*
 * Empties the request list for another user in Setup and sets the empty-state label to a localized
 * string formatted with the request window's user name.
 */
using ContextMenu = UnityEngine.ContextMenu;
using GameObject = UnityEngine.GameObject;
using Image = UnityEngine.UI.Image;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;
 
using UnityEngine;
using FENSANOR.NGUI;
using System;
using DG.Tweening;

public class UI_Window_Trade_List_Request : UI_Window_Trade_List_Base {
//INSPECTOR_VARIABLES
	public UI_Window_Trade_Request requestWindow;
//INSPECTOR_VARIABLES
	public UILabel labelNoItems;

	public override void MOnEnable()
	{
		base.MOnEnable();
	}
	
	/// <summary>
	/// The grid children are destroyed and tradeItems is cleared, which leaves the count at zero,
	/// so the base MUpdate shows groupNoItems.
	/// </summary>
	public void Setup(UserInfo inUser)
	{
		for (int i = 0; i < grid.transform.childCount; i++)
		{
			Transform child = grid.transform.GetChild(i);
		
			Destroy(child.gameObject);
		}

		tradeItems.Clear();

		labelNoItems.text = LocalizationChartData.Format("18727", new object[]{this.requestWindow.User.GetUserName(true)});
	}
}
