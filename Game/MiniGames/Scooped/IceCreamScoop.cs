/*
 * One slot of a cone. It holds a scoop object, a fail copy of it, three sets of topping objects
 * (on a scoop, with no scoop, failed), flavor materials and one FX per flavor. Flavor values below
 * 6 set the material and drop the scoop. Other values drop a topping from the set that matches
 * whether the scoop is showing. A drop is a coroutine that lowers the item from fallHeight to 0
 * over fallDuration, then shows any landing FX. Clear(true) swaps the showing pieces for their
 * fail copies, keeping each piece's rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Scooped
{
	public class IceCreamScoop : MonoBehaviour 
	{
		[System.Serializable]
		public class Scoop
		{
			public GameObject scoop;
			public Renderer scoopRenderer;
		}

		public Scoop iceCream;
		public Scoop iceCreamFail;
		public GameObject[] toppings;
		public GameObject[] toppingsNoScoop;
		public GameObject[] toppingsFail;
		public Material[] flavors;
		public GameObject[] fx;
		
		public float fallHeight;
		public float fallDuration;

		private GameObject _lastDropedItem;

		/// <summary>
		/// Set when a drop starts, not when it lands.
		/// </summary>
		public GameObject LastDroppedItem { get{ return _lastDropedItem;}}
		
		void Start()
		{
			this.HideAllFX();
			this.Clear(false);
		}

		private IEnumerator DropItem(GameObject inItem, GameObject inDropFX, bool doRandomRotation)
		{
			inItem.SetActive(true);

			// The landing FX stays hidden while the item falls and turns on only after the loop
			// ends.
			if(inDropFX)
				inDropFX.SetActive(false);
			
			_lastDropedItem = inItem;
			
			if(doRandomRotation)
			{
				Vector3 cRotation = inItem.transform.localRotation.eulerAngles;
				cRotation.y = Random.Range(0f, 360f);
				inItem.transform.localRotation = Quaternion.Euler(cRotation);
			}
			
			float cTimer = fallDuration;
			while(cTimer >= 0)
			{
				cTimer -= Time.deltaTime;

				Vector3 cPos = inItem.transform.localPosition;
				// cT runs from 1 down to 0, so y moves from fallHeight down to 0. With
				// fallDuration 0.5, after 0.25 s the item is halfway down. The clamp makes the
				// last frame land exactly at 0.
				float cT = Mathf.Clamp01(cTimer / fallDuration);
				cPos.y = Mathf.Lerp(0, fallHeight, cT);
				inItem.transform.localPosition = cPos;
				
				yield return null;
			}

			if(inDropFX)
				inDropFX.SetActive(true);
		}
		
		private void HideAllToppings()
		{
			for(int i = 0; i < toppings.Length; i++)
			{
				toppings[i].SetActive(false);
				// toppingsNoScoop and toppingsFail are indexed up to toppings.Length, so they must
				// be at least as long as toppings.
				toppingsNoScoop[i].SetActive(false);
			}
		}

		private void HideAllFailToppings()
		{
			for(int i = 0; i < toppings.Length; i++)
			{
				toppingsFail[i].SetActive(false);
			}
		}
		
		private void HideAllFX()
		{
			for(int i = 0; i < fx.Length; i++)
			{
				fx[i].SetActive(false);
			}
		}

		public void SetScoopSelection(ScoopedSelectionType inSelection)
		{
			if((int)inSelection < 6)
			{
				this.SetFlavor(inSelection);				
			}
			else
			{
				this.SetTopping(inSelection);
			}
		}
		
		public void SetTopping(ScoopedSelectionType inTopping)
		{
			this.HideAllToppings();
			
			GameObject cTopping = null;
			
			bool cDoTool = true;
			GameObject[] cToppings = toppings;
			// StartCoroutine runs DropItem up to its first yield at once, so a scoop dropped by
			// SetFlavor is already active here. Only a topping on an empty slot uses the no-scoop
			// set, and that set gets no random spin.
			if(!iceCream.scoop.activeSelf)
			{
				cToppings = toppingsNoScoop;
				cDoTool = false;
			}
			
			if(inTopping == ScoopedSelectionType.Topping_ChocolateSyrup)
			{
				cTopping = cToppings[0];
			}
			else if(inTopping == ScoopedSelectionType.Topping_ChocalteChips)
			{
				cTopping = cToppings[2];
			}
			else if(inTopping == ScoopedSelectionType.Topping_Sprinkles)
			{
				cTopping = cToppings[1];
			}
			
			if(cTopping != null)
				StartCoroutine(this.DropItem(cTopping, null, cDoTool));
		}

		public void SetFlavor(ScoopedSelectionType inFlavor)
		{
			this.HideAllFX();

			GameObject cScoop = iceCream.scoop;
			// Deactivating first makes DropItem's SetActive(true) re-enable the scoop, so the drop
			// replays even when the scoop is already showing.
			cScoop.SetActive(false);

			int cIndex = (int)inFlavor;
			Material cMaterial = flavors[cIndex];
			if(iceCream.scoopRenderer)
			{
				iceCream.scoopRenderer.material = cMaterial;
			}
			
			if(iceCreamFail.scoopRenderer)
			{
				iceCreamFail.scoopRenderer.material = cMaterial;
			}

			// fx is indexed by the flavor value too, so it needs one entry per flavor.
			GameObject cFX = fx[cIndex];

			StartCoroutine(this.DropItem(cScoop, cFX, true));
			
		}

		public void Clear(bool doFail)
		{
			if(doFail)
			{
				if(iceCreamFail.scoop.activeSelf)
				{
					iceCreamFail.scoop.SetActive(false);
				}

				if(iceCream.scoop.activeSelf)
				{
					// The random y spin from the drop is copied so the fail scoop faces the same
					// way.
					iceCreamFail.scoop.transform.localRotation = iceCream.scoop.transform.localRotation;
					iceCreamFail.scoop.SetActive(true);
				}
				

				for(int i = 0; i < toppings.Length; i++)
				{
					if(toppings[i].activeSelf)
					{
						// Hide fail first, assing rotation, set active.				
						if(toppingsFail[i].activeSelf)
						{
							toppingsFail[i].SetActive(false);
						}
						
						toppingsFail[i].transform.localRotation = toppings[i].transform.localRotation;
						toppingsFail[i].SetActive(true);
					}
					else
					{
						// Hide the Fail;
						toppingsFail[i].SetActive(false);
					}
				}
			}
			else
			{
				iceCreamFail.scoop.SetActive(false);
				this.HideAllFailToppings();
			}

			// In both branches the normal scoop and toppings end hidden. Only the fail copies can
			// stay visible.
			iceCream.scoop.SetActive(false);
			this.HideAllToppings();
		}
	}
}
