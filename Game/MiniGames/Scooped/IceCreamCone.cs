/*
 * Builds a vertical stack of IceCreamScoop slots under the cone and sends each selection to the
 * slot at a cursor. A flavor advances the cursor to a new slot. A topping stays on the current
 * slot, or uses slot 0 if the cone is empty. Clear resets the cursor to -1. Start must run before
 * SetNextSelection or Clear, because it creates the slot array.
 */
using UnityEngine;

namespace MiniGames.Scooped
{
	public class IceCreamCone : MonoBehaviour 
	{
		public IceCreamScoop scoopPrefab;
		public float scoopSpacing = 0.85f;
		public GameObject coneSuccessFX;
		public int maxScoops;
		
		private int _currentScoop;
		private IceCreamScoop[] iceCreamScoops;
		private int _totalScoops;


		void Start()
		{
			Vector3 cPos = Vector3.zero;
			// One slot more than maxScoops. For example, maxScoops 3 gives 4 slots at local y 0,
			// 0.85, 1.7 and 2.55.
			_totalScoops = this.maxScoops + 1;
			iceCreamScoops = new IceCreamScoop[_totalScoops];
			for(int i = 0; i < _totalScoops; i++)
			{
				iceCreamScoops[i] = GameObject.Instantiate(scoopPrefab);
				iceCreamScoops[i].transform.parent = this.transform;
				iceCreamScoops[i].gameObject.SetLayerRecursively(this.gameObject.layer);
				iceCreamScoops[i].transform.localScale = Vector3.one;
				cPos.y = i * scoopSpacing;
				iceCreamScoops[i].transform.localPosition = cPos;
			}
			
			// Leaves the cursor at -1, so the first flavor lands in slot 0.
			Clear(false, false);
		}
		
		
		public void SetNextSelection(ScoopedSelectionType inSelection)
		{
			// Values below 6 are treated as flavors. A topping moves the cursor only off -1, so a
			// topping on an empty cone goes to slot 0. Past the last slot the selection is
			// dropped, but its sound still plays.
			if((int)inSelection < 6)
				_currentScoop++;
			else
			{
				if(_currentScoop < 0)
					_currentScoop++;
			}
			
			if(_currentScoop >= 0 && _currentScoop < _totalScoops)
			{
				IceCreamScoop cSelectedScoop = iceCreamScoops[_currentScoop];
				if(cSelectedScoop)
				{
					cSelectedScoop.SetScoopSelection(inSelection);
				}
			}

			// Play sound effect
			if((int)inSelection >= 0 && (int)inSelection <= 5)
			{
				ScoopedAudio.PlayIceCreamSelected();
			}
			else if(inSelection == ScoopedSelectionType.Topping_ChocolateSyrup)
			{
				ScoopedAudio.PlayChocolateSyrupSelected();
			}
			else if(inSelection == ScoopedSelectionType.Topping_Sprinkles)
			{
				ScoopedAudio.PlaySprinklesSelected();
			}
			else if(inSelection == ScoopedSelectionType.Topping_ChocalteChips)
			{
				ScoopedAudio.PlayChocolateChipsSelected();
			}		
		}
		
		public GameObject GetLastSelectionObject()
		{
			IceCreamScoop cSelection = null;
			if(_currentScoop >= 0 && _currentScoop < _totalScoops)
				cSelection = iceCreamScoops[_currentScoop];
			
			if(cSelection != null)
				return cSelection.gameObject;
			
			return null;
		}
		
		public void Clear(bool doFail, bool doSuccessFX)
		{
			if(doSuccessFX)
			{				
				// Turning the effect off and then on restarts it even if it is already showing.
				coneSuccessFX.SetActive(false);
				coneSuccessFX.SetActive(true);
			}
			
			for(int i = 0; i < iceCreamScoops.Length; i++)
			{
				// Only slots up to the cursor get the fail look. With the cursor at 1, slots 0 and
				// 1 fail and the rest clear normally.
				bool doScoopFails = i <= _currentScoop ? doFail : false;
				iceCreamScoops[i].Clear(doScoopFails);
			}
			
			_currentScoop = -1;
		}
	}
}
