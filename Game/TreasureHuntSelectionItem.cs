/*
 * Fills one row of the hunt selection list from a hunt definition: the animal name and icon,
 * whether the player can go, and up to three prize previews. The UI manager calls Setup, which
 * starts coroutines on GCR.instance for the icon and for each prize slot; each slot coroutine sets
 * its label, loads a model into its parent transform and then hides its spinner. The GO button
 * passes the definition back to the UI manager to start the hunt, and the can't-go button opens a
 * required-avatar popup for the same definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniGames.TreasureHunt;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class TreasureHuntSelectionItem : ManagedBehaviour
{
	public UILabel labelAnimal;
	public UITexture textureAnimal;
	public GameObject groupCantGo;
	public GameObject groupCanGo;
	
	private TreasureHuntDef _treasureHuntDef;

	public GameObject groupUnknownItem;
	
	private TreasureHunts_UI_Manager _uiManager;

	public GameObject groupVines;
	public GameObject groupLoadingAvatarIcon;


	/// <summary>
	/// One prize preview: a parent for the loaded model, a name label, a spinner group and the
	/// texture that SharedUtils.GetModel renders into.
	/// </summary>
	[Serializable] 
	public class Slot
	{
		public Transform modelParent;
		public UILabel label;
		public GameObject groupLoading;
		public UITexture texture;
	}

	/// <summary>
	/// SetupPrizes reads the first three entries, so the prefab needs at least three slots.
	/// </summary>
	public List<Slot> slots = new List<Slot>();

	public void Setup(TreasureHuntDef inTreasureHuntDef, TreasureHunts_UI_Manager inManager, bool inCanGo)
	{
		_treasureHuntDef = inTreasureHuntDef;

		SetupPrizes(inTreasureHuntDef);

		_uiManager = inManager;
		// The name comes from the first allowed avatar, so allowedAvatars must be non-empty;
		// SetAvatarIcon may later replace it with an override string.
		AvatarDef animalDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(_treasureHuntDef.allowedAvatars[0]);
		labelAnimal.text = LocalizationChartData.GetString(animalDef.localizedNameID);
				
		// Exactly one of the two button groups is shown.
		CoreSharedUtils.SetActive(groupCanGo, inCanGo);
		CoreSharedUtils.SetActive(groupCantGo, !inCanGo);
		
		GCR.instance.StartCoroutine(SetAvatarIcon(inTreasureHuntDef));
	}

	public void BtnClicked_GO()
	{
		_uiManager.HandleBtnClicked_StartHunt(_treasureHuntDef);
	}

	public void BtnClicked_CantGo()
	{
		// Opens the popup by name; its setup happens in the callback once the window is loaded.
		AJPWWindowManager.OpenWindow<UI_Popup_RequiredAvatar>("UI_Popup_RequiredAvatar", OnRequiredPopupDownloaded);
	}
	
	private void OnRequiredPopupDownloaded(AJPWWindow inWindow)
	{
		// Hides the UI manager's loading group before filling the popup with this hunt's
		// definition.
		_uiManager.Loading(false);
		UI_Popup_RequiredAvatar windowObj = AJPWWindowManager.GetWindow("UI_Popup_RequiredAvatar") as UI_Popup_RequiredAvatar;
		windowObj.Setup(_treasureHuntDef, null, string.Empty);
	}

	IEnumerator SetAvatarIcon(TreasureHuntDef inTreasureHuntDef)
	{
		// An override image takes precedence over the avatar icon and needs no spinner.
		if( BaseDef.isValidDefID( inTreasureHuntDef.overridingImageRef ) == true )
		{
			SharedUtils.SetIconUsingImageDefID(inTreasureHuntDef.overridingImageRef, textureAnimal);
		}
		else
		{	
			SharedUtils.SetActiveUI(groupLoadingAvatarIcon, true);
			AvatarDef huntAvatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(inTreasureHuntDef.allowedAvatars[0]);
			if (huntAvatarDef == null)
			{
				// Leaves the spinner shown and skips the label override when the avatar or its
				// icon image is missing.
				yield break;
			}

			ImageDef avatarIconImgDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(huntAvatarDef.iconDefID);
			if (avatarIconImgDef == null)
			{
				yield break;
			}
			
			SharedUtils.SetIconUsingImageDef(avatarIconImgDef, textureAnimal);
		}

		// Applied after the icon, so it replaces the avatar name set in Setup.
		if( BaseDef.isValidDefID( inTreasureHuntDef.overridingLocalizationRef ) == true  )
		{
			labelAnimal.text = LocalizationChartData.GetString(inTreasureHuntDef.overridingLocalizationRef);
		}

		SharedUtils.SetActiveUI(groupLoadingAvatarIcon, false);
	}

	private void SetupPrizes(TreasureHuntDef inTreasureHuntDef)
	{
		PrizeDef prizeDef = ChartDataObject<PrizeDef, PrizeChartData>.GetDefWithDefID(inTreasureHuntDef.prizeRef);

		// Only prizes with three or more chest refs get previews; the first three fill slots 0 to
		// 2 and any extra refs are ignored. The middle slot is flagged so it may show a mystery
		// item instead.
		if(prizeDef.prizeChestRefArray.Count > 2)
		{
			PrizeChestDef prizeChestDef1 = ChartDataObject<PrizeChestDef, PrizeChestChartData>.GetDefWithDefID(prizeDef.prizeChestRefArray[0]);
			PrizeChestDef prizeChestDef2 = ChartDataObject<PrizeChestDef, PrizeChestChartData>.GetDefWithDefID(prizeDef.prizeChestRefArray[1]);
			PrizeChestDef prizeChestDef3 = ChartDataObject<PrizeChestDef, PrizeChestChartData>.GetDefWithDefID(prizeDef.prizeChestRefArray[2]);

			GCR.instance.StartCoroutine(GetPrizeGameObjectFromPrizeChestDef(prizeChestDef1, slots[0].modelParent, slots[0].groupLoading, slots[0].label, slots[0].texture));
			GCR.instance.StartCoroutine(GetPrizeGameObjectFromPrizeChestDef(prizeChestDef2, slots[1].modelParent, slots[1].groupLoading, slots[1].label, slots[1].texture, true));
			GCR.instance.StartCoroutine(GetPrizeGameObjectFromPrizeChestDef(prizeChestDef3, slots[2].modelParent, slots[2].groupLoading, slots[2].label, slots[2].texture));

		}
	}
	
	private IEnumerator GetPrizeGameObjectFromPrizeChestDef(PrizeChestDef prizeChestDef, Transform parent, GameObject spinner, UILabel label, UITexture texture, bool isMiddlePrize = false)
	{
		// Defers the work by one frame after Setup starts the coroutine.
		yield return null;
		
		BaseDef itemBaseDef = null;

		// Counts accessory refs only; e.g. one avatar and one den accessory give 2, so
		// multiplePrizes is true.
		bool multiplePrizes = ((prizeChestDef.avatarAccessoryRefArray.Count + prizeChestDef.denAccessoryRefArray.Count) > 1);
				
		// A middle slot with several accessories shows the shared unknown-item group and a fixed
		// label and loads no model, so its spinner is hidden at once.
		if(isMiddlePrize && multiplePrizes)
		{
			CoreSharedUtils.SetActive(groupUnknownItem, true);
			label.text = LocalizationChartData.GetString("28093");
		}
		else
		{
			// Only the middle slot touches groupUnknownItem, so the other slots never hide it.
			if(isMiddlePrize)
			{
				CoreSharedUtils.SetActive(groupUnknownItem, false);
			}
			
			if(prizeChestDef.chestType == EChestType.AVATAR_ACCESSORY)
			{
				if(prizeChestDef.avatarAccessoryRefArray.Count > 0)
				{
					itemBaseDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(prizeChestDef.avatarAccessoryRefArray[0]);
				}
				
				AvatarAccessoryDef avatarAccessoryDef = itemBaseDef as AvatarAccessoryDef;
				label.text = LocalizationChartData.GetString(avatarAccessoryDef.localizedNameID);
				
				// Loads the model with the four IDs of the first color set and waits for it, so
				// the spinner hides only after loading ends.
				yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, avatarAccessoryDef, avatarAccessoryDef.colorDefIDs[0][0], avatarAccessoryDef.colorDefIDs[0][1], avatarAccessoryDef.colorDefIDs[0][2], avatarAccessoryDef.colorDefIDs[0][3]));
			}
			else if(prizeChestDef.chestType == EChestType.DEN_ACCESSORY)
			{
				if(prizeChestDef.denAccessoryRefArray.Count > 0)
				{
					itemBaseDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(prizeChestDef.denAccessoryRefArray[0]);
				}
				
				DenAccessoryDef denAccessoryDef = itemBaseDef as DenAccessoryDef;
				label.text = LocalizationChartData.GetString(denAccessoryDef.localizedNameID);
				
				yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, denAccessoryDef, denAccessoryDef.colorDefIDs[0][0], denAccessoryDef.colorDefIDs[0][1], denAccessoryDef.colorDefIDs[0][2], denAccessoryDef.colorDefIDs[0][3]));
			}
			else if(prizeChestDef.chestType == EChestType.GEMS)
			{
				CurrencyDef cd = null;
				
				// Gem tiers are checked in the order of the three global thresholds shown, so the
				// first threshold the count fits under picks the currency def; counts above all
				// three get the last def.
				if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19009"))
				{
					cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19608");
				}
				else if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19011"))
				{
					cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19605");
				}
				else if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19010"))
				{
					cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19609");
				}
				else
				{
					cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19607");
				}
				
				itemBaseDef = cd;
				
				label.text = prizeChestDef.gems + " " + LocalizationChartData.GetString("20462");

				yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, itemBaseDef, "0","0","0", "0"));
			}
			else if(prizeChestDef.chestType == EChestType.SAPPHIRES)
			{
				CurrencyDef cd = null;

				// The default label uses one unit string and a count of exactly 1 swaps in
				// another; only counts 1, 2 and 3 map to a currency def.
				label.text = prizeChestDef.sapphires + " " + LocalizationChartData.GetString("20461");
				
				if (prizeChestDef.sapphires == 1)
				{
					cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19606");
					label.text = prizeChestDef.sapphires + " " + LocalizationChartData.GetString("20463");
				}
				else if (prizeChestDef.sapphires == 2)
				{
					cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19603");
				}
				else if (prizeChestDef.sapphires == 3)
				{
					cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19604");
				}
				
				itemBaseDef = cd;

				yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, itemBaseDef, "0","0","0", "0"));
			}
			else
			{
				// Mixed chest: gathers every accessory def plus at most one gem and one sapphire
				// currency def, then previews one of them at random.
				List<BaseDef> baseDefs = new List<BaseDef>();

				if(prizeChestDef.avatarAccessoryRefArray.Count > 0)
				{
					for(int i=0; i< prizeChestDef.avatarAccessoryRefArray.Count;i++)
					{
						AvatarAccessoryDef avAccDef =  ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(prizeChestDef.avatarAccessoryRefArray[i]);
						baseDefs.Add(avAccDef);
					}
				}

				if(prizeChestDef.denAccessoryRefArray.Count > 0)
				{
					for(int i=0; i< prizeChestDef.denAccessoryRefArray.Count;i++)
					{
						DenAccessoryDef denAccDef =  ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(prizeChestDef.denAccessoryRefArray[i]);
						baseDefs.Add(denAccDef);
					}
				}

				// Same gem tiering as the GEMS branch, so the same count picks the same def.
				if(prizeChestDef.gems > 0)
				{
					CurrencyDef cd = null;
					
					if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19009"))
					{
						cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19608");
					}
					else if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19011"))
					{
						cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19605");
					}
					else if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19010"))
					{
						cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19609");
					}
					else
					{
						cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19607");
					}
					
					baseDefs.Add(cd);
				}

				if(prizeChestDef.sapphires > 0)
				{
					CurrencyDef cd = null;

					if (prizeChestDef.sapphires == 1)
					{
						cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19606");
					}
					else if (prizeChestDef.sapphires == 2)
					{
						cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19603");
					}
					else if (prizeChestDef.sapphires == 3)
					{
						cd = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19604");
					}
					
					baseDefs.Add(cd);
				}

				// Bounds passed are 0 and Count-1; e.g. two avatar accessories plus gems give
				// three candidates and bounds 0 and 2.
				int rndIdx = SharedUtils.Randomize(0, baseDefs.Count-1);
				BaseDef randomDef = baseDefs[rndIdx];
				// The as-casts find the picked def's type; since baseDefs holds only these three
				// types, exactly one is non-null for a non-null pick.
				AvatarAccessoryDef avAccRandomDef = randomDef as AvatarAccessoryDef;
				DenAccessoryDef denAccRandomDef = randomDef as DenAccessoryDef;
				CurrencyDef curRandomDef = randomDef as CurrencyDef;				
				
				if(avAccRandomDef != null)
				{
					label.text = LocalizationChartData.GetString(avAccRandomDef.localizedNameID);
					yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, avAccRandomDef, avAccRandomDef.colorDefIDs[0][0], avAccRandomDef.colorDefIDs[0][1], avAccRandomDef.colorDefIDs[0][2], avAccRandomDef.colorDefIDs[0][3]));
				}
				else if(denAccRandomDef != null)
				{
					label.text = LocalizationChartData.GetString(denAccRandomDef.localizedNameID);
					yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, denAccRandomDef, denAccRandomDef.colorDefIDs[0][0], denAccRandomDef.colorDefIDs[0][1], denAccRandomDef.colorDefIDs[0][2], denAccRandomDef.colorDefIDs[0][3]));
				}
				else if(curRandomDef != null)
				{
					// The currency label is chosen by def ID: the defs picked for sapphires above
					// show the sapphire count, and any other currency def shows the gem count.
					if(curRandomDef.defID == "19606")
					{
						label.text = prizeChestDef.sapphires + " " + LocalizationChartData.GetString("20463");
					}
					else if((curRandomDef.defID == "19603")||(curRandomDef.defID == "19604"))
					{
						label.text = prizeChestDef.sapphires + " " + LocalizationChartData.GetString("20461");
					}
					else
					{

						label.text = prizeChestDef.gems + " " + LocalizationChartData.GetString("20462");
					}

					yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, curRandomDef, "0","0","0", "0"));
				}
			}
		}
		// Runs after the chosen branch, including after any awaited model load.
		SharedUtils.SetActiveUI(spinner, false);
	}
}
