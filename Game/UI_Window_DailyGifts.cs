/*
 * Builds a grid of daily gift buttons from list def 27651 and hides the 3D scene while the gallery
 * is open. Awake starts BuildGifts on GCR, which creates one button per list entry, gives it a
 * rotating model index and the day of month of its DateAdd, and waits giftSpawnDelay between
 * gifts. MUpdate switches the player camera, the 3D camera and the den view off each frame while
 * IsOpen, and OnClose turns them back on and clears the static instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_Window_DailyGifts : FENSANOR.NGUI.AJPWWindow
{
	public static UI_Window_DailyGifts instance;

	public int days = 0;

	public UI_Btn_DailyGift dailyGiftPrefab;
	public UIGrid grid;
	public Transform transformCenter;
	public CoreAudioSource openGiftSound;
	public CoreAudioSource buttonSelectSound;

	public int LaunchDay
	{ 
		get
		{
			// When the global def is missing, LaunchDay returns 0; LaunchWindow below returns -1
			// in the same case.
			int day = 0;
			GlobalDef def = GlobalChartData.GetDefWithDefID("28103");
			
			if (def != null)
			{
				day = def.intValue;
			}

			return day;
		}
	}

	public int LaunchWindow
	{
		get
		{
			int day = -1;
			GlobalDef def = GlobalChartData.GetDefWithDefID ("35598");

			if (def != null) 
			{
				day = def.intValue;
			}

			return day;
		}
	}

	[Header("Colors")]
	public Color[] bowColors;
	public Color[] wrappingColors;
	public Color grey1;
	public Color grey2;

	[Header("Models")]
	public GameObject[] giftModels;

	public float giftSpawnDelay = 0.01f;



	#region AJPWWindow implementation
	
	public override void Awake()
	{
		base.Awake();

		GCR.instance.StartCoroutine(BuildGifts());
	}

	protected override void OnOpen()
	{
		base.OnOpen();

		instance = this;

		UI_HUD.instance.Loading(false);

		// This function is called from a shop's popup so all windows must be closed before opening the daily gift gallery.
		AJPWWindowManager.CloseAll(true, this);
	}

	protected override void OnClose()
	{
		base.OnClose();

		PlayerCamera.instance.CachedCamera.enabled = true;

		// reenable the den
		if (UI_DenCustomize.instance)
		{
			UI_DenCustomize.instance.isVisible = true;
		}

		if (Camera3D.instance != null)
		{
			Camera3D.instance.cachedCamera.enabled = true;
		}

		instance = null;
	}

	#endregion



	#region MonoBehaviour Methods

	public override void MUpdate()
	{
		base.MUpdate();

		if(PlayerCamera.instance != null)
		{
			// Runs every frame, so the cameras and den follow IsOpen without needing an open or
			// close event.
			PlayerCamera.instance.CachedCamera.enabled = !IsOpen;
		}

		if (Camera3D.instance != null)
		{
			Camera3D.instance.cachedCamera.enabled = !IsOpen;
		}
		
		// Turn the den off when in the gallery
		if(UI_DenCustomize.instance)
		{
			UI_DenCustomize.instance.isVisible = !IsOpen;
		}
	}

	#endregion



	#region Public

	public void PlayGiftOpenSound()
	{
		if (openGiftSound != null)
		{
			openGiftSound.Play();
		}
	}

	public void PlayMissedGiftClicked()
	{
		if (buttonSelectSound != null)
		{
			buttonSelectSound.Play();
		}
	}

	#endregion

	#region Private

	private IEnumerator BuildGifts()
	{
		ListDef listDef = ListChartData.GetDefWithDefID("27651");
		// giftIndex is advanced before its first use, so with 3 models (max 2) gifts get indices
		// 1, 2, 0, 1 and so on; it also advances for entries that are skipped below.
		int max = (giftModels.Length - 1);
		int giftIndex = 0;

		// A list whose refs are null produces no gifts.
		if (listDef.refs == null)
		{
			yield break;
		}

		// loop through and create all the gifts
		for (int i = 0; i < listDef.refs.Count; ++i)
		{
			// Without a grid no button is created, so every entry is skipped by the check below.
			if(grid != null)
			{
				grid.repositionNow = true;
			}
			
			UI_Btn_DailyGift gift = null;
			if(grid != null)
			{
				gift = SharedUtils.Instance(dailyGiftPrefab) as UI_Btn_DailyGift;

				gift.transform.parent = grid.transform;
				gift.transform.localPosition = CoreSharedUtils.Zero;
				gift.transform.localRotation = CoreSharedUtils.Identity;
				gift.transform.localScale = CoreSharedUtils.One;
			}

			// assign new model info
			if (giftIndex == max)
			{
				giftIndex = 0;
			}
			else
			{
				giftIndex++;
			}

			// assign data
			UI_Btn_DailyGift.GiftInfo giftInfo = new UI_Btn_DailyGift.GiftInfo();
			DailyGiftDef giftDef = DailyGiftChartData.GetDefWithDefID(listDef.refs[i]);

			if (giftDef == null || gift == null)
			{
				continue;
			}

			giftInfo.dailyGiftDef = giftDef;
			giftInfo.modelIndex = giftIndex;
			giftInfo.dayNumber = DateUtils.GetDayOfMonth(giftDef.DateAdd);

			gift.Setup(giftInfo, this);

			// The delay follows only gifts that were set up; skipped entries add no wait.
			yield return new WaitForSeconds(giftSpawnDelay);
		}

		if(grid != null)
		{
			grid.repositionNow = true;
		}
	}

	#endregion
}
