/*
 * Drives the treasure hunt lobby: Start builds the list of hunts open today, and Update refreshes
 * a countdown to UTC midnight every 30 seconds, rebuilding the list when the day rolls over. Each
 * list item calls back into HandleBtnClicked_StartHunt, which shows the loading group and sends a
 * start message with the hunt's ID through MinigameXtHandler. Closing the congratulations popup
 * resets the game's hunt and rebuilds the list; closing the selection window exits the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniGames.TreasureHunt;
using FENSANOR.NGUI;

namespace MiniGames.TreasureHunt
{
	public class TreasureHunts_UI_Manager : UnityEngine.MonoBehaviour 
	{
		
		public UIRoot uiRoot;
		public UnityEngine.Camera uiCamera;
		public UIButton closeButton;
		public UILabel labelKeys;
		public UI_MoreInfo moreInfo;
		
		
		// HOW TO PLAY
				
		public UnityEngine.GameObject popup_treasureHuntInstructions;
		public UILabel label_treasureHuntBeginning;
		public UILabel label_instructionalText;
		public UIButton closeInstructionsPopup;
		
		// GREAT JOB!
		public UnityEngine.GameObject popup_treasureHuntCongratulations;
		public UILabel label_treasureHuntCongratulations;
		public UILabel label_greatJob;
		public UIButton closeCongratulationsPopup;
		
		TreasureHuntsGameManager _game;
		
		private void Start()
		{
			updateTimer = 0.0f;
			
			DateTime currentDateTime = DateTime.UtcNow;
			// Seeds the previous hour so the first Update sees no rollover and doesn't rebuild the
			// list Start has just built.
			prevHoursToMidnight = 23 - currentDateTime.Hour;
			
			
			_game = MiniGameBase<TreasureHuntsGameManager, TreasureHuntData>.instance;
			
			HideCloseButton();
			SpawnAvailableTreasureHunts();
			
			if(UI_HUD.instance != null)
			{
				UI_HUD.instance.Loading(false);
			}
		}
		
		private void Update()
		{

			updateTimer -= UnityEngine.Time.deltaTime;
			if(updateTimer <= 0.0f)
			{

				DateTime currentDateTime = DateTime.UtcNow;
				// Hours and minutes left until the next UTC midnight, counting down to 23:59; e.g.
				// at 21:40 UTC this gives 2 and 19.
				int hoursToMidnight = 23 - currentDateTime.Hour;
				int minutesToMidnight = 59 - currentDateTime.Minute;

				// The hour count only rises when UTC passes midnight: at 23:xx it is 0 and at
				// 00:xx it is 23, so 23 > 0 triggers a rebuild with the new day's hunts.
				if(hoursToMidnight > prevHoursToMidnight)
				{
					GCR.instance.StartCoroutine(ResetSelectionItems());
				}

				prevHoursToMidnight = hoursToMidnight;

				string line = hoursToMidnight + " ";
				// A different localized unit string is used when the count is exactly 1.
				if(hoursToMidnight == 1)
				{
					line += LocalizationChartData.GetString("32183");
				}else{
					line += LocalizationChartData.GetString("32184");
				}
				
				line += " " + minutesToMidnight + " ";
				if(minutesToMidnight == 1)
				{
					line += LocalizationChartData.GetString("32186");
				}else{
					line += LocalizationChartData.GetString("32185");
				}
				
				labelNextHuntTime.text = line;

				updateTimer = 30.0f;
			}
		}

		public void HideCloseButton()
		{
			closeButton.gameObject.SetActive(false);
		}
		
		public void ShowCloseButton()
		{
		}
		
		#region CONGRATULATION POPUP EVENTS
		public void BtnClicked_Closed()
		{
			HideCloseButton();
			
			SharedUtils.SetActiveUI(popup_treasureHuntCongratulations, false);
			
			// Resets the game's hunt, then rebuilds the list so it reflects the current
			// completed-today set.
			_game.ResetHunt();
			GCR.instance.StartCoroutine(ResetSelectionItems());
		}
		#endregion
		
		#region INSTRUCTION POPUP EVENTS
		public void BtnClicked_ClosedInstructions()
		{
			SharedUtils.SetActiveUI(popup_treasureHuntInstructions, false);
		}
		#endregion
		
		#region HUNT LIST SELECTION VARIABLES
		[UnityEngine.Header("Hunt Selection")]
		public UnityEngine.GameObject popup_treasureHuntSelectionWindow;
		public UIGrid gridSelection;
		public TreasureHuntSelectionItem selectionItemPrefab;
		public UIScrollView scrollViewSelection;
		public UnityEngine.GameObject groupLoading;
		public UILabel labelNextHuntTime;
		public UnityEngine.GameObject groupNoHuntsAvailable;
		#endregion
		
		#region HUNT LIST SELECTION METHODS
		
		float updateTimer = 0.0f;
		int prevHoursToMidnight;
		
		public void BtnClicked_CloseTreasureHuntSelectionWindow()
		{
			HideCloseButton();

			_game.ExitGame();
		}
		
		
		List<TreasureHuntSelectionItem> _selectionItems;
		IEnumerator ResetSelectionItems()
		{
			ClearSelectionItems();
			
			// Unity defers Destroy until the end of the frame, so waiting one frame lets the old
			// items leave the grid before new ones are spawned and repositioned.
			yield return null ; 
			
			SpawnAvailableTreasureHunts();
		}
		
		void ClearSelectionItems()
		{
			for (int i = 0; i < _selectionItems.Count; i++)
			{
				UnityEngine.GameObject.Destroy(_selectionItems[i].gameObject);
			}
			_selectionItems.Clear();
		}
		
		void SpawnAvailableTreasureHunts()
		{
			// Replaces the list without destroying earlier items, so any old items must be cleared
			// first, as ResetSelectionItems does.
			_selectionItems = new List<TreasureHuntSelectionItem>();
			List<TreasureHuntDef> huntsAvailable = new List<TreasureHuntDef>();
			huntsAvailable = UI_HUD.instance.GetTreasureHuntsAvailableToday(false);
			
			// SHOW HUNTS THAT THE USER CAN GO ON

			for (int i = 0; i < huntsAvailable.Count; i++)
			{
				// First pass: available hunts not yet completed today that the player has a
				// required avatar for, so playable hunts come first in _selectionItems.
				TreasureHuntDef def = huntsAvailable[i];
				if(def.IsAvailable == false) continue;

				bool canGo = UserInfo.Me.HasAvatarOfAnyType(def.allowedAvatars);
				if(canGo == false) continue;

				if(UserInfo.Me.treasureHuntDefIdsCompletedToday.Contains(def.defID) == false)
				{
					TreasureHuntSelectionItem item = SharedUtils.Instance(this.selectionItemPrefab) as TreasureHuntSelectionItem;
					item.transform.parent = this.gridSelection.transform;
					item.transform.localPosition = CoreSharedUtils.Zero;
					item.transform.localRotation = CoreSharedUtils.Identity;
					item.transform.localScale = CoreSharedUtils.One;
					item.name = def.defName;
					item.Setup(def, this, canGo);
					
					_selectionItems.Add(item);
				}
			}

			// SHOW HUNTS THAT THE USER CAN NOT GO ON

			for (int i = 0; i < huntsAvailable.Count; i++)
			{
				// Second pass applies the same filters but keeps only hunts whose avatars the
				// player lacks; these get the can't-go state via canGo being false.
				TreasureHuntDef def = huntsAvailable[i];
				if(def.IsAvailable == false) continue;

				bool canGo = UserInfo.Me.HasAvatarOfAnyType(def.allowedAvatars);
				if(canGo == true) continue;

				if(UserInfo.Me.treasureHuntDefIdsCompletedToday.Contains(def.defID) == false)
				{
					TreasureHuntSelectionItem item = SharedUtils.Instance(this.selectionItemPrefab) as TreasureHuntSelectionItem;
					item.transform.parent = this.gridSelection.transform;
					item.transform.localPosition = CoreSharedUtils.Zero;
					item.transform.localRotation = CoreSharedUtils.Identity;
					item.transform.localScale = CoreSharedUtils.One;
					item.name = def.defName;
					item.Setup(def, this, canGo);
					
					_selectionItems.Add(item);
				}
			}

			this.gridSelection.Reposition();
			this.scrollViewSelection.ResetPosition();
			
			// The empty notice depends on the items spawned, after the availability, avatar and
			// completion filters are applied.
			SharedUtils.SetActiveUI(groupNoHuntsAvailable, _selectionItems.Count == 0);
			
			// PLAY AUDIO WHEN NEW TREASURE HUNTS SPAWN
			TreasureHuntsAudio.PlaySpawnAvailableTreasureHunts();
			
			// HIDE VINE WRAPPING THE LAST HUNT SELECTION ITEM
			if(_selectionItems.Count > 0)
			{
				// The last item is the last can't-go hunt if there is one, otherwise the last
				// playable one.
				SharedUtils.SetActiveUI(_selectionItems[_selectionItems.Count-1].groupVines, false);
			}
			
			SharedUtils.SetActiveUI(popup_treasureHuntSelectionWindow, true);
		}
		#endregion
		
		
		public void HandleBtnClicked_StartHunt(TreasureHuntDef inDef)
		{
			this.Loading(true);
			// The hunt ID is turned into a string by concatenating string.Empty; the loading group
			// stays shown until something calls Loading(false).
			MinigameXtHandler.SendMessage(_game.miniGameID, new string[]{"start", inDef.defID+string.Empty});	
		}

		public void Loading(bool inValue)
		{
			SharedUtils.SetActiveUI(groupLoading, inValue);
		}

		
	}
}
