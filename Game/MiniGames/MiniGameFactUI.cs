/*
 * Shows facts for the current mini game. Initialize reads the fact ID list from the mini game's
 * chart entry and may shuffle it. ShowNextFact steps through that list in a cycle, running
 * Initialize first if it has not run yet. For each fact, ShowFact sets the fact's user-variable
 * bit if it is unset, logs an analytics event, fills in the label text, and loads the first
 * bundled image into the texture asynchronously.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames
{
	public class MiniGameFactUI : MonoBehaviour
	{
		[SerializeField]
		public bool randomizeFacts = true;

		public UILabel factDescription;
		public UITexture factImage;

		string[] factsChartIDList;

		int nextFactIndex;
		bool _initialized;

		void OnDisable()
		{
			factImage.mainTexture = null;
		}
        
		//** Initialize the fact state from the MiniGameDef list. Called by the MiniGameHUD.
		//   The HUD needs to first read chart data from the server to initialize the mini game def.
		public void Initialize()
		{
			if (MiniGameBase.baseInstance == null) // if there's no MiniGame bind, this won't initialize correctly
			{
				return;
			}

			MiniGameDef miniGameEntry = null;
			if (MiniGameBase.baseInstance != null && BaseDef.isValidDefID(MiniGameBase.baseInstance.miniGameID))
			{
				miniGameEntry = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(MiniGameBase.baseInstance.miniGameID, true);
			}
			
			if (miniGameEntry!=null)
			{
				factsChartIDList = miniGameEntry.factsIDs.ToArray();
				if (randomizeFacts)
				{
					SharedUtils.ShuffleArray<string>(factsChartIDList);
				}
            
				nextFactIndex = 0;
            
				string debugString = "Fact Sequence = {";
				foreach (string s in factsChartIDList)
				{
					debugString += " " + s + ",";
				}
				debugString.Remove(debugString.Length - 2);
				debugString += " }";
			}
			
			// Set even when no chart entry was found, so later ShowNextFact calls do not retry,
			// and factsChartIDList stays as it was (null on a first call), which means no fact is
			// shown.
			_initialized = true;
		}

		public void ShowNextFact()
		{

			if(!_initialized) 
				Initialize();
			
			if (factsChartIDList != null && factsChartIDList.Length > 0)
			{
				ShowFact( nextFactIndex);
				// Wraps around: with 3 facts the indices run 0, 1, 2, 0.
				nextFactIndex = (nextFactIndex + 1) % factsChartIDList.Length;
			}
		}

		public void ShowFact(int inFactIndex)
		{
			if (factImage)
			{
				factImage.mainTexture = null; // flush so next fact is less jarring
			}
		
			// inFactIndex must lie within factsChartIDList, which Initialize must already have
			// filled.
			string currentFactIDString = factsChartIDList[inFactIndex];
			FactsDef factEntry = ChartDataObject<FactsDef, FactsChartData>.GetDefWithDefID(currentFactIDString, true);

			// Marks the fact as seen, writing the bit only when it is not yet set.
			if (!UserInfo.Me.GetUserVarBit(factEntry.userVarRef, factEntry.userVarBit))
			{
				UserVarXtHandler.SetUserVar(factEntry.userVarRef, factEntry.userVarBit, true);
			}

			if (SingletonManagerBase<AnalyticsManager>.instance != null)
			{
				AnalyticsDef analyticDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17464", true);
				SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticDef, factEntry.defName);
			}

			// set text
			if (factDescription)
			{
				factDescription.text = LocalizationChartData.GetString(factEntry.fact);
			}

			// The texture arrives later through OnImageLoaded, and until then factImage stays
			// cleared. Only the first image bundle ID is used.
			StartCoroutine(BundleManager.instance.LoadBundledAsset<Texture2D>(factEntry.imageBundleIDs[0], (Texture2D loadedAsset) => {
				OnImageLoaded(inFactIndex, loadedAsset);
			}, BundleLoadType.LoadAsset, BundleQueue.UI, AssetQualityLevel.Low, fromDisk: false));
		}

		void ShowImage(Texture2D inImage)
		{
			if (factImage != null)
			{
				factImage.mainTexture = inImage;
			}
		}

		void OnImageLoaded(int inFactIndex, Texture2D inImage)
		{
			ShowImage(inImage);
		}
	}
}
