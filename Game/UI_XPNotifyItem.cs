/*
 * Fills one XP notification row with the localized description of a pack-points def and the amount
 * shown as "+N"; for example, 25 becomes "+25".
 */
using UnityEngine;
using FENSANOR;


public class UI_XPNotifyItem : MonoBehaviour {

	public UILabel labelDescription;
	public UILabel labelXPEarned;
	
	public void Setup (PackPointsDef inDef, int xpAmount) 
	{
		labelDescription.text = LocalizationChartData.GetString( inDef.localizationDefId );
		labelXPEarned.text = "+" + xpAmount.ToString();
	}

}
