using DG.Tweening;
using FENSANOR.NGUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// Lays items out in rings around a centre, opens and closes them with tweens, and marks the
	/// selected item with SelectionIndicator.
	/// </summary>
	[AddComponentMenu("FENSANOR/NGUI/Ring Menu (NGUI)")]
    [ManagedBehaviourManagerAttribute("CALRELIAWindowManager")]
    public class UIRingMenu : ManagedBehaviour
	{
		/// <summary>
		/// One circle of items. Its radius is the gap from this ring out to the next ring, not its
		/// distance from the centre.
		/// </summary>
		[System.Serializable]
		public class Ring
		{
			public int						maxItems;
			public float					radius;
			/// <summary>
			/// Entered in degrees. InitRings converts it to radians in place, so InitRings must run
			/// only once.
			/// </summary>
			public float					rotation;
			public bool						populateSequentially;

			public List<GameObject>			items = new List<GameObject>();		// items.Count returns the number of items
			/// <summary>
			/// Sized to maxItems by InitRings. Add writes to anchors[items.Count - 1], so a ring
			/// can never hold more than maxItems items.
			/// </summary>
			public Transform[]				anchors { get; set; }               // currently held anchors of items

		}

		public UIButton						OpenButton;					// button that opens the menu
		public UIButton						OptionalCloseButton;		// optional var to allow clicking of the open menu button to close
		[Tooltip("Set Open & Close ID to 0 if there are no animations")]
        public string						OpenTweenID;				// needed to keep track of tween return functions
		[Tooltip("Leave blank to use OpenTween Animation in reverse")]
		public string 						CloseTweenID;				// may either leave this blank (animation uses Open settings) or input 0 (no animation) or a custom ID
		public int							OpenTweenGroup = 1;			// group for the open tween (defaults to intro group '1')
		public int							CloseTweenGroup = 2;        // group for the close tween (defaults to outro group '2')
		public Transform					ItemGroup;                  // parent transform that holds all items in the menu
		public Transform					AnchorGroup;				// parent to all anchors
		public List<Ring>					Rings;                      // rings of the menu, from the innermost outwards
		public UIWidget						SelectionIndicator;
		public bool							CloseOnSelect				= false;    // close the menu when an item is selected
		public bool							BlockInputDuringTween       = true;

		public CoreAudioSource onOpenSound;        // sound fx played when the menu opens
		public CoreAudioSource onCloseSound;       // sound fx played when the menu closes
		public bool hideButtonOnOpen;              // hide the open button while the menu is open
		public CoreAudioSource openSound;          // sound fx played by Open()
		public CoreAudioSource closeSound;         // sound fx played by Close()
		public UnityEvent OnOpenEvent;
		public UnityEvent OnOpenCompleteEvent;
		public UnityEvent OnCloseEvent;
		public UnityEvent OnCloseCompleteEvent;
		public GameObjectEvent OnSelectEvent;

		public bool IsOpen { get; protected set; }
		public float OpenAnimDuration { get; protected set; }
		public float CloseAnimDuration { get; protected set; }

		private Tween mLongestOpenTween;
		private Tween mLongestCloseTween;
		public float InnerRadius = 200;	// radius of inner-ring

		/// <summary>
		/// Initial setup
		/// </summary>
		public override void MStart()
		{
            base.MStart();

			// assign button triggers
			if (OpenButton) OpenButton.onClick.Add(new EventDelegate(Toggle));

			if (OptionalCloseButton)
			{
				OptionalCloseButton.onClick.Add(new EventDelegate(Toggle));
				OptionalCloseButton.gameObject.SetActive(false);
			}

			// setup menu rings if any exists
			InitRings();

			// setup tweens within each ring (that stays alive after initialization)
			// also find longest tweens for animation callbacks
			InitTweens();

			// hide the Item Group on start so no items are shown
			if(ItemGroup)
				ItemGroup.gameObject.SetActive(false);

			// The negative depth draws the indicator under the items, which Add sets to depth 2.
			// OnUpdate anchoring lets it follow the item it is anchored to every frame.
			if (SelectionIndicator)
			{
				SelectionIndicator.depth		= -10;
				SelectionIndicator.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			}
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// This runs every frame, so the indicator is only ever visible while the menu is open.
			// Showing it while closed only sets its anchor for later.
			if (SelectionIndicator != null)
				SharedUtils.SetActiveUI(SelectionIndicator.gameObject, IsOpen);

		}

		// this method finds the longest open and close tweens and hooks their completion callbacks
		protected virtual void InitTweens()
		{
			// if no tween has been assigned, just default it to the same as the OpenId
			if (CloseTweenID == string.Empty) CloseTweenID = OpenTweenID;

			// get the longest tween in all groups
			List<Tween> tweens = new List<Tween>();
			// An ID of "0" means no animation, and no completion callback is hooked.
			if (OpenTweenID != string.Empty && OpenTweenID != "0")
			{
				tweens = DOTween.TweensById(OpenTweenID);
				
				if(tweens != null)
				{ 
					for (int i = 0; i < tweens.Count; i++)
					{
						// Length is measured as duration plus delay. For example, 0.3 s with a 0.2
						// s delay (0.5) beats 0.4 s with no delay, so the callback fires once,
						// after every tween in the group is done.
						if (mLongestOpenTween == null ||
							tweens[i].Duration() + 
							tweens[i].Delay() >
							mLongestOpenTween.Duration()
							+ mLongestOpenTween.Delay()
						)
							mLongestOpenTween = tweens[i];
					}
				}
			}

			// When the IDs match, both callbacks land on the same tween. The direction of play
			// decides which one acts.
			if (CloseTweenID == OpenTweenID) mLongestCloseTween = mLongestOpenTween;
			else if (CloseTweenID != string.Empty && CloseTweenID != "0")
			{
				tweens = DOTween.TweensById(CloseTweenID);
				if(tweens != null)
				{
					for (int i = 0; i < tweens.Count; i++)
					{
						if (mLongestCloseTween == null ||
							tweens[i].Duration() +
							tweens[i].Delay() >
							mLongestCloseTween.Duration()
							+ mLongestCloseTween.Delay()
						)
							mLongestCloseTween = tweens[i];
					}
				}

			}

			if(mLongestOpenTween != null)
				mLongestOpenTween.AddOnStepComplete(OnOpenAnimComplete);	// add callback to the longest tween to determine animation exit

			if (mLongestCloseTween != null)
				mLongestCloseTween.AddOnStepComplete(OnCloseAnimComplete);	// add callback to the longest tween to determine close animation exit
		}

		private float GetInnerRadius()
		{
			float rad = InnerRadius; // radius of inner-ring
			return rad;
		}

		/// <summary>
		/// Passing inReduce uses the previous ring's gap. It must not be used with index 0.
		/// </summary>
		private float GetRingRadius(int inIndex, bool inReduce = false)
		{
			int index = inIndex;
			if (inReduce) index--;

			float    rad = Rings[index].radius;		// separation of rings
			return rad;
		}
		
		/// <summary>
		/// Gives the step between items in radians. With populateSequentially the step is fixed by
		/// maxItems: 8 slots give 45°, and 3 items fill the first three slots. Otherwise the items
		/// spread evenly: 3 items sit 120° apart. An empty ring gives infinity, but no item then
		/// uses it.
		/// </summary>
		private float GetAngle(Ring inRing)
		{
			float angle = (2.0f * Mathf.PI) / ((float)inRing.items.Count);
			if (inRing.populateSequentially) angle = (2.0f * Mathf.PI) / ((float)inRing.maxItems);

			return angle;
		}

        // use this method to add arbitrary game objects to ring menu lists
        protected virtual void InitRings()
		{
			float rad = GetInnerRadius();

			for (int j = 0; j < Rings.Count; j++)
			{
				Ring	ring	= Rings[j];
				ring.anchors	= new Transform[ring.maxItems];			// expand the anchors
				ring.rotation  *= Mathf.PI / 180.0f;					// convert rotation to radians

				float   angle = GetAngle(ring);		// angle of element inside ring 

				if (j > 0 && Rings[j - 1].items.Count > 0)
				{
					rad += GetRingRadius(j, true);
				}

				for (int i = 0; i < ring.items.Count; i++)
				{
					float lAngle = (float)i * angle;
					// Sin gives x and cos gives y, so angle 0 points up and items run clockwise.
					// With rad 200, the item at 90° sits at (200, 0).
					float x = Mathf.Sin(lAngle + ring.rotation) * rad;
					float y = Mathf.Cos(lAngle + ring.rotation) * rad;

					// Anchors are only created here for items present at start. Add creates the
					// rest on demand.
					GameObject anchor				= new GameObject(j.ToString() + "."+i.ToString());
					anchor.layer					= gameObject.layer;
					ring.anchors[i] = anchor.transform;
					ring.anchors[i].parent			= AnchorGroup;
					ring.anchors[i].localPosition	= new Vector2(x, y);
					ring.anchors[i].localRotation   = Quaternion.identity;
					ring.anchors[i].localScale      = Vector3.one;

					// setup widget for each anchor
					anchor.AddComponent<UIWidget>();

					// attach item to anchor (either UISprite, UIButton, or UITable)
					UIWidget	widget				= ring.items[i].GetComponent<UIWidget>();
					if (widget)
					{
						widget.transform.localPosition	= ring.anchors[i].localPosition;
						// The widget snaps to its anchor when enabled, instead of re-anchoring
						// every frame.
						widget.updateAnchors			= UIRect.AnchorUpdate.OnEnable;
						widget.SetAnchor(ring.anchors[i]);
					}
					UIButton	button				= ring.items[i].GetComponent<UIButton>();
					if (button)
					{
						UIEventListener.Get(ring.items[i]).onClick += OnItemSelected;
					}

					if (widget)
						widget.enabled = false;
				}
			}

		}

		/// <summary>
		/// Add a Game Object to the Ring Menu.
		/// <paramref name="go">Game Object</paramref>
		/// <paramref name="reposition">Whether the items in the rings should be repositioned.</paramref>
		/// <paramref name="repositionTime">Duration tween of reposition for that new item.</paramref>
		/// <paramref name="forceLastRing">Forcibly add item to the outermost ring.</paramref>
		/// </summary>
		/// <param name="go">Game Object</param>
		/// <param name="reposition">Whether the items in the rings should be repositioned.</param>
		/// <param name="repositionTime">Duration tween of reposition for that new item.</param>
		/// <param name="forceLastRing">Forcibly add item to the outermost ring.</param>
		public virtual void Add(GameObject go, bool reposition = true, float repositionTime = 0.2f, bool forceLastRing = false)
		{
			Ring    newRing		= null;	// savepoint for the ring
			float   rad			= GetInnerRadius();
			int     idx			= 0;

			// Uses the first ring with a free slot. forceLastRing checks only the outermost ring.
			// If every ring checked is full, the object is not added at all.
			for (int i = 0; i < Rings.Count; i++)
			{
				if ((!forceLastRing || i == Rings.Count - 1) && Rings[i].items.Count < Rings[i].maxItems)
				{
					newRing		= Rings[i];
					// A one-based ring number, passed on to SetDepth.
					idx			= i + 1;
					break;
				}
				else
				{
					if (Rings[i].items.Count > 0)
					{
						// Each non-empty ring passed pushes the target ring outward by its
						// gap.
						rad += GetRingRadius(i, false);
					}
				}
			}

			if (newRing != null)
			{
				newRing.items.Add(go);
                // The new item takes the slot matching its position in the list.
                Transform anchor = newRing.anchors[newRing.items.Count - 1];
				if (anchor == null)
				{
					GameObject tm = new GameObject("anchor");
					if (tm != null)
					{
						tm.layer = gameObject.layer;
						newRing.anchors[newRing.items.Count - 1] = anchor = tm.transform;
					}
					anchor.parent			= AnchorGroup; //preferably to empty gameobject
					anchor.localPosition	= Vector3.zero;
					anchor.localRotation    = Quaternion.identity;
					anchor.localScale		= Vector3.one;

					tm.AddComponent<UIWidget>();
				}

				// attach to the ring menu parent
				go.transform.parent		= ItemGroup;
				UIWidget    widget		= go.GetComponent<UIWidget>();
				if (widget)
				{
					Transform   trans	= go.transform;
					trans.localScale	= Vector3.one;
					trans.localRotation = Quaternion.identity;
					widget.depth		= 2;
				}
				UIEventListener.Get(go).onClick += OnItemSelected;

				// With reposition false the new item is left at the group origin until Reposition
				// runs.
				if (reposition)
				{
					// reposition items in ring
					float	angle = GetAngle(newRing);		// angle of element inside ring

					for (int i = 0; i < newRing.items.Count; i++)
					{
						float lAngle	= (float)i * angle;
						float x			= Mathf.Sin(lAngle + newRing.rotation) * rad;
						float y			= Mathf.Cos(lAngle + newRing.rotation) * rad;

						newRing.anchors[i].localPosition		= new Vector2(x, y);
						newRing.items[i].transform.localPosition    = new Vector2(x, y);

						UIColorWheelSpriteButton    spriteButton = newRing.items[i].GetComponent<UIColorWheelSpriteButton>();
						if (spriteButton)
						{
							spriteButton.SetDepth(i, idx);
						}
					}
				}
			}
		}

		/// <summary>
		/// Add Game Objects to the Ring Menu
		/// <paramref name="list">List of Game Objects</paramref> 
		/// </summary>
		/// <param name="list">List of Game Objects</param>
		public virtual void Add(GameObject[] list)
		{
			for (int i = 0; i < list.Length; i++)
			{
				// Layout is skipped per item and done once at the end.
				Add(list[i], false);
			}

			Reposition();
		}

		/// <summary>
		/// Remove the Game Object from the Ring Menu
		/// <paramref name="go">Game Object to remove</paramref>
		/// </summary>
		/// <param name="go">Game Object</param>
		public virtual void Remove(GameObject go)
		{
			for(int i = 0; i < Rings.Count; i++)
			{
				Ring	ring	= Rings[i];
				for (int j = 0; j < ring.items.Count; j++)
				{
					if (ring.items[j] == go)
					{
						// Only the first match is removed. Later items shift down one slot and
						// take the earlier anchors.
						ring.items.RemoveAt(j);
						Reposition();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Repositions all elements within all of the rings
		/// </summary>
		[ContextMenu("Reposition")]
		public virtual void Reposition()
		{
			// Example: InnerRadius 200 and a ring-0 gap of 80 put ring 1 at 280. Empty rings add
			// no gap.
			float rad = GetInnerRadius();

			for (int j = 0; j < Rings.Count; j++)
			{
				Ring		ring    = Rings[j];
				float		angle	= GetAngle(ring);		// angle of element inside ring

				for(int i = 0; i < ring.items.Count; i++)
				{
					float lAngle		= (float)i * angle;
					float x				= Mathf.Sin(lAngle + ring.rotation) * rad;
					float y				= Mathf.Cos(lAngle + ring.rotation) * rad;

					ring.anchors[i].localPosition		= new Vector2(x, y);
					ring.items[i].transform.localPosition = new Vector2(x, y);
				}

				// reposition the next ring
				if (ring.items.Count > 0)
				{
					rad += GetRingRadius(j, false);
				}
			}
		}

		/// <summary>
		/// Opens the Ring Menu
		/// </summary>
		public virtual void Open()
		{
			// openSound plays only through Open(). Clicks on the buttons call Toggle directly and
			// play only onOpenSound.
			if (!IsOpen)
			{
				Toggle();
				CoreAudioManager.PlaySound(openSound, 0, null);
			}
		}

		/// <summary>
		/// Closes the Ring Menu
		/// </summary>
		public virtual void Close()
		{
			if (IsOpen)
			{
				Toggle();
				CoreAudioManager.PlaySound(closeSound, 0, null);
			}
		}


		/// <summary>
		/// Shared by both buttons and by Open and Close. It flips IsOpen straight away, and the end
		/// of the animation is reported later by the tween callbacks.
		/// </summary>
		protected virtual void Toggle()
		{
			if (IsOpen)
			{
				IsOpen = false;

				// execute menu close functions
				OnCloseEvent.Invoke();

				CoreAudioManager.PlayUISound(onCloseSound);
				
				// play closing animations
				if (CloseTweenID != OpenTweenID && CloseTweenID != "0")
				{
					// animate close differently from opening tween
					UIUtils.PlayTweenGroup(CloseTweenID, true, false);
				}
				else if (CloseTweenID == OpenTweenID && OpenTweenID != "0")
				{
					// play open tween in reverse order to close
					UIUtils.PlayTweenGroup(CloseTweenID, false, false);
				}
				else
				{
					// no animation exit instantly
					OnCloseComplete();
				}

				if (OptionalCloseButton)
					OptionalCloseButton.gameObject.SetActive(false);

				if (hideButtonOnOpen)
					SharedUtils.SetActiveUI(OpenButton.gameObject, true);
			}
			else
			{
				IsOpen = true;

				CoreAudioManager.PlayUISound(onOpenSound);

				// show the items of the ring
				if(ItemGroup)
					ItemGroup.gameObject.SetActive(true);

				OnOpenEvent.Invoke();

				if (OptionalCloseButton)
					OptionalCloseButton.gameObject.SetActive(true);
				
				// play animations
				if (OpenTweenID != "0")
				{
					UIUtils.PlayTweenGroup(OpenTweenID, true, false);
				}
				else
				{
					// no animation exit instantaneously
					OnOpenComplete();
				}

				if (hideButtonOnOpen)
					SharedUtils.SetActiveUI(OpenButton.gameObject, false);
			}
		}

		/// <summary>
		/// Callback method fired upon the opening animation completing
		/// </summary>
		private void OnOpenAnimComplete()
		{
			// check to see if we are playing the animation forward or backwards
			// comparison: if forward then compl, if backwards then ignore
			if (!mLongestOpenTween.IsBackwards()) OnOpenComplete();
		}

		/// <summary>
		/// Callback method for upon the open/close tweens closing animations fire off
		/// </summary>
		private void OnCloseAnimComplete()
		{
			// if the Id's are different then animation should be clear
			// if the ID's are the same then we need to ensure that the animation was complete backwards 
			if (OpenTweenID != CloseTweenID || mLongestCloseTween.IsBackwards()) OnCloseComplete();
		}

		private void OnOpenComplete()
		{
			OnOpenCompleteEvent.Invoke();
		}

		/// <summary>
		/// ItemGroup is hidden only here, so items stay visible through the whole close animation.
		/// </summary>
		private void OnCloseComplete()
		{
			OnCloseCompleteEvent.Invoke();

			// ring is now closed
			if (ItemGroup)
				ItemGroup.gameObject.SetActive(false);
		}

		public void ShowSelectionIndicator(GameObject selected)
		{
			if (SelectionIndicator)
			{
				SharedUtils.SetActiveUI(SelectionIndicator.gameObject, true);
				SelectionIndicator.SetAnchor(selected);
				var tweeners = SelectionIndicator.gameObject.GetComponentsInChildren<UITweener>();
				for (var i = 0; i < tweeners.Length; i++)
				{
					// Resetting to 0 restarts the tweens from the beginning on every selection,
					// even if they were mid-play.
					tweeners[i].tweenFactor = 0;
					tweeners[i].PlayForward();
				}
			}
		}

		protected virtual void OnItemSelected(GameObject sender)
		{
			ShowSelectionIndicator(sender);

			OnSelectEvent.Invoke(sender);

			if (CloseOnSelect)
				Close();
		}

		/// <summary>
		/// A null object hides the indicator, and objects not in any ring are ignored. While
		/// closed, only the indicator moves and OnSelectEvent does not fire.
		/// </summary>
		public virtual void Select(GameObject go)
		{
			if (go == null)
			{
				SharedUtils.SetActiveUI(SelectionIndicator.gameObject, false);
				return;
			}

			for (int i = 0; i < Rings.Count; i++)
			{
				Ring	ring = Rings[i];
				for (int j = 0; j < ring.items.Count; j++)
				{
					if (ring.items[j] == go)
					{
						if (IsOpen)
						{
							OnItemSelected(go);
							return;
						}

						ShowSelectionIndicator(go);
						return;
					}
				}
			}


		}

		/// <summary>
		/// Unlike Select, null leaves the current selection as it is.
		/// </summary>
		public void SetSelectionFromWindow(GameObject go)
		{
			if (go != null)
				Select(go);
		}

	}

	[System.Serializable]
	public class GameObjectEvent : UnityEvent<GameObject> { }

}
