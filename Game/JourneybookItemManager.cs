/*
 * Plays reveals of journeybook items in shuffled groups and works out which revealed item a photo
 * frames. MStart flattens every group into one list, then starts one endless coroutine per group.
 * CheckForItemsInCamera must run before OnPhotoTaken or WillShowFact, because it sets the
 * _itemInView that both of those read.
 */
using System.Collections.Generic;
using UnityEngine;

public class JourneybookItemManager : ManagedBehaviour
{
	[System.Serializable]
	public struct JourneybookItemGroup
	{
		public List<JourneybookItem> items;
		public float minDelay;
		public float maxDelay;
	}
	public List<JourneybookItemGroup> JourneybookItemGroups;
	private List<JourneybookItem> _journeybookItems;
	private JourneybookItem _itemInView;

	public override void MStart ()
	{
		CreateItemList();		
		StartItemCycles();
	}

	private void CreateItemList()
	{
		_journeybookItems = new List<JourneybookItem>();
		for (int i = 0; i < JourneybookItemGroups.Count; i++)
		{
			for (int j = 0; j < JourneybookItemGroups[i].items.Count; j++)
			{
				_journeybookItems.Add(JourneybookItemGroups[i].items[j]);
			}
		}
	}
	private void StartItemCycles()
	{
		for (int i = 0; i < JourneybookItemGroups.Count; i++)
		{
			GCR.instance.StartCoroutine(CycleItemGroup(JourneybookItemGroups[i]));
		}
	}

	/// <summary>
	/// Shuffles the group's list in place, then reveals its items in that order forever, waiting
	/// for each reveal plus a random delay between minDelay and maxDelay. An empty group ends at
	/// once.
	/// </summary>
	private System.Collections.IEnumerator CycleItemGroup(JourneybookItemGroup itemGroup)
	{		
		ShuffleGroup(ref itemGroup.items);
		if (itemGroup.items.Count == 0) yield break;
		while (this.gameObject != null)
		{
			for (int i = 0; i < itemGroup.items.Count; i++)
			{
				yield return GCR.instance.StartCoroutine(itemGroup.items[i].Reveal());
				yield return new WaitForSeconds(Random.Range(itemGroup.minDelay, itemGroup.maxDelay));
			}
		}
	}
	/// <summary>
	/// Swaps each item with one at a random index from 0 to i, which is a Fisher-Yates shuffle. The
	/// int Random.Range excludes its maximum, so with i 2, j is 0, 1 or 2.
	/// </summary>
	private void ShuffleGroup(ref List<JourneybookItem> itemGroup)
	{
		for (int i = 0; i < itemGroup.Count; i++)
		{
			int j = Random.Range(0, i + 1);
			JourneybookItem temp = itemGroup[i];
			itemGroup[i] = itemGroup[j];
			itemGroup[j] = temp;
		}
	} 

	/// <summary>
	/// Builds the list if MStart hasn't run yet. Among revealed, visible items inside photoRect, it
	/// keeps the one whose screen center lies closest to the rect's center.
	/// </summary>
	public void CheckForItemsInCamera(Camera photoCam, Rect photoRect)
	{
		if (_journeybookItems == null) CreateItemList();
		_itemInView = null;

		for (int i = 0; i < _journeybookItems.Count; i++)
		{
			bool inView = false;
			if (_journeybookItems[i].IsRevealed)
				inView = _journeybookItems[i].targetRenderer.isVisible && IsInView(_journeybookItems[i].targetRenderer.bounds, photoCam, photoRect);

			if (inView)
			{				
				if (_itemInView == null)
				{
					_itemInView = _journeybookItems[i];
					_itemInView.IsInCameraView = true;
				}
				else
				{
					float lastDistance = Vector2.Distance(photoRect.center, (Vector2)photoCam.WorldToScreenPoint(_itemInView.targetRenderer.bounds.center));
					float newDistance = Vector2.Distance(photoRect.center, (Vector2)photoCam.WorldToScreenPoint(_journeybookItems[i].targetRenderer.bounds.center));
					if (newDistance < lastDistance)
					{
						_itemInView = _journeybookItems[i];
						_itemInView.IsInCameraView = true;
					}
				}				
			}
			else
			{
				_journeybookItems[i].IsInCameraView = false;
			}
		}
	}
	/// <summary>
	/// Shrinks the bounds to 80 percent, so an item slightly clipped by the frame still counts, and
	/// then needs every corner point to land inside photoRect. A null camera gives false.
	/// </summary>
	private bool IsInView(Bounds bounds, Camera photoCam, Rect photoRect)
	{
		bounds.size = bounds.size * .8f;		
		Vector3[] viewBounds = bounds.GetBoundPoints();
		if (photoCam != null)
		{
			for (int i = 0; i < viewBounds.Length; i++)
			{
				if (!photoRect.Contains(photoCam.WorldToScreenPoint(viewBounds[i]))) return false;
			}
			return true;
		}
		return false;
	}

	public void OnPhotoTaken()
	{
		if (_itemInView != null)
		{
			_itemInView.OnItemPhotographed();
		}		
	}

	/// <summary>
	/// Reports whether the framed item would show a fact; with no item framed it returns false.
	/// </summary>
	public bool WillShowFact()
	{
		if (_itemInView == null) return false;
		else return _itemInView.ItemNotFound();
	}
}
