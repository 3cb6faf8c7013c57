/*
 * On enable, tints whichever of the NGUI texture and the Unity UI image are assigned. The colour
 * comes from the first listed calendar that is currently available, and defaultColor is used when
 * none is available or the list is null.
 */
using UnityEngine;

public class ColorPerCalendarChart : ManagedBehaviour
{
	public UITexture uiTextureRef;
	public UnityEngine.UI.Image unityImage;
	public Color defaultColor;

	public CalendarInfo[] calendarInfo;

	[System.Serializable]
	public class CalendarInfo
	{
		[RootSelector("Calendar", "CalendarChartData", false, false)] public string calendarDefID;
		public Color color = Color.white;
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
		Color newColor = defaultColor;

		if(calendarInfo != null)
		{
			// The earliest available entry wins even if later entries are also available.
			for(int i = 0; i < calendarInfo.Length; i++)
			{
				CalendarDef calendarDef = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(calendarInfo[i].calendarDefID, true);

				if(calendarDef.IsAvailable)
				{
					newColor = calendarInfo[i].color;
					break;
				}
			}
		}

		SetColor(newColor);
	}

	private void SetColor(Color inColor)
	{
		if(uiTextureRef != null)
		{
			uiTextureRef.color = inColor;
		}

		if(unityImage != null)
		{
			unityImage.color = inColor;
		}
	}
}
