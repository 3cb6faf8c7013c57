/*
 * Counts down ten seconds in a localized message, then closes itself.
 */
using System;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_MaintenanceMode : UIPopup
{
	private float			_localSaveTimer;
	private String			_loc;

	//=============MONOBEHAVIOUR=============//
	public override void MAwake()
	{
		base.MAwake();
		
		_loc = LocalizationChartData.GetString("20307");
		_localSaveTimer = 10f;
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		
		// The text is formatted before the timer is decremented, and "f0" rounds, so 9.6 seconds
		// left shows as 10.
		_message.text = String.Format(_loc, _localSaveTimer.ToString("f0"));
		
		if(_localSaveTimer > 0f)
		{
			_localSaveTimer -= Time.deltaTime;
		}
		
		if(_localSaveTimer <= 0f)
		{
			Close();
		}
	}
}
