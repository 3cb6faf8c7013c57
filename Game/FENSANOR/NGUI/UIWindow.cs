/*
 * Manages an NGUI panel as an openable window. Opening activates the object, pushes it onto its
 * owning stack, and plays the sound, emote and open tweens; closing reverses this, then
 * deactivates or destroys the object. InitTweens finds the longest-running tween in the open and
 * close tween groups and hooks their finish callbacks, so the completion events fire when those
 * tweens end, or immediately when there is no tween. Depth changes propagate to child panels using
 * offsets cached in MAwake, which must run before Depth is set. Disabling or destroying clears
 * shared assets once per open cycle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENSANOR.NGUI
{
	[RequireComponent(typeof(UIPanel))]
    [ManagedBehaviourManagerAttribute("WindowManager")]
	[AddComponentMenu("FENSANOR/NGUI/UI Window (NGUI)")]
    public class UIWindow : ManagedBehaviour
	{
		[SerializeField]
		protected UIPanel _panel;

        public bool OpenOnStart = false;
        public bool doNotCloseKeyboardOnOpen = false;

        [RootSelectorAttribute("Open Sound", "AudioChartData")]
        public string openSoundID;
        [RootSelectorAttribute("Close Sound", "AudioChartData")]
        public string closeSoundID;
        [RootSelectorAttribute("Screen Emote ID", "AvatarEmoteChartData")]
        public string activeEmoteDefID;
		[Serializable] public class UIWindowEvent : UnityEngine.Events.UnityEvent<UIWindow> { }
		public UIWindowEvent OnOpenEvent;
        public UIWindowEvent OnOpenCompleteEvent;
		public UIWindowEvent OnCloseEvent;
		public UIWindowEvent OnCloseCompleteEvent;

        /// <summary>
        /// Guards ClearAssets so that a disable followed by a destroy clears only once; OnOpen
        /// resets it so the next close clears again.
        /// </summary>
        private bool _assetsCleared = false;
        protected UIWindowStack _windowStack;

		public StackType stackType = StackType.Window;

        /// <summary>
        /// The tweens with the greatest delay plus duration in each group; their direction and
        /// enabled state define IsOpening and IsClosing, and their finish callbacks drive
        /// completion.
        /// </summary>
        private UITweener mLongestOpenTween;
        private UITweener mLongestCloseTween;

        private UIPanel[] mSubPanels;
        /// <summary>
        /// Each sub panel's depth as found in MAwake, reused as its offset from the window depth.
        /// </summary>
        private int[] mSubPanelDepthOffsets;


		#region IOC properties
		/// <summary>
		/// When both groups share one number, the same tweens serve for opening and closing, and
		/// the tween's direction tells the two apart in OnOpenAnimComplete and OnCloseAnimComplete.
		/// </summary>
		public int OpenTweenGroup = 1;
		public int CloseTweenGroup = 2;
		#endregion

		[Serializable]
		public enum StackType
		{
			Window = 0,
			HUD = 10,
			Popup = 20,
			Keyboard = 30,
		}
		
		public bool IsOpen { get; private set; }

		public bool IsOpening
		{
			get
			{
				return (mLongestOpenTween != null
					&& mLongestOpenTween.enabled
					&& mLongestOpenTween.direction == AnimationOrTween.Direction.Forward);
			}
		}

		public bool IsClosing
		{
			get
			{
				// IsOpening is excluded because with a shared group the longest close tween is the
				// same object as the open one, and a forward-running tween means the window is
				// opening.
				return (mLongestCloseTween != null
						&& mLongestCloseTween.enabled
						&& !IsOpening);
			}
		}

		public bool IsAnimating
		{
			get	{ return IsOpening || IsClosing; }
		}

        public bool DestroyOnClose { get; set; }

        public bool CanOpen { get { return !IsOpen && !IsOpening; } }
        public bool CanClose { get { return (IsOpen || IsOpening) && !IsClosing; } }

        public bool IsManaged { get { return WindowStack != null; } }

        public UIWindowStack WindowStack
        {
            get
            {
                return _windowStack;
            }

            set
            {
                _windowStack = value;
                // Reparents under the stack without keeping the world position, then resets the
                // scale whether or not a stack was given.
                if (value)
                {
                    transform.SetParent(value.transform, false);
                }
                transform.localScale = Vector3.one;
            }
        }

		public float OpenAnimDuration { get; protected set; }

		public float CloseAnimDuration { get; protected set; }

        public int Depth
        {
			get { return _panel.depth; }
            set
            {
                _panel.depth = value;
                // For example, a sub panel found at depth 2 in MAwake gets depth 12 when Depth is
                // set to 10.
                for (int i = 0; i < mSubPanels.Length; ++i)
                {
                    mSubPanels[i].depth = value + mSubPanelDepthOffsets[i];
                }
            }
        }

		void Reset()
		{
			_panel = GetComponent<UIPanel>();
		}

        public override void MAwake()
        {
            base.MAwake();

			SetInstanceInternal();

			_assetsCleared = false;

			InitTweens();

            //cache sub panels
            var panels = new List<UIPanel>();
            // Panels are gathered only from child transforms and their descendants, so the
            // window's own UIPanel is excluded; the true argument includes inactive ones.
            foreach (Transform child in transform)
            {
                panels.AddRange(child.GetComponentsInChildren<UIPanel>(true));
            }
			mSubPanels = panels.ToArray();
            mSubPanelDepthOffsets = new int[mSubPanels.Length];
            for (int i = 0; i < mSubPanels.Length; ++i)
            {
                mSubPanelDepthOffsets[i] = mSubPanels[i].depth;
            }
        }

		public override void MStart()
		{
			base.MStart();

			// Windows not opened on start are deactivated, unless something already opened them
			// earlier.
			if (OpenOnStart)
			{
				Open(true);
			}
            else if (!IsOpen && !IsOpening)
            {
                gameObject.SetActive(false);
            }
		}

		public void InitTweens()
		{
			OpenAnimDuration = 0;
			CloseAnimDuration = 0;
			// if close isn't specified, default to the open group
            if (CloseTweenGroup == 0)
            {
                CloseTweenGroup = OpenTweenGroup;
            }

			foreach (UITweener tween in gameObject.GetComponentsInChildren<UITweener>(true))
			{
				if (tween.tweenGroup == OpenTweenGroup)
				{
					// Each tween is compared by delay plus duration, and a tween is disabled only
					// when it becomes the new longest. For example, tweens of 0.2+0.3 then 0+0.4
					// keep the first at 0.5, and the second stays untouched.
					if (mLongestOpenTween == null
						|| tween.delay + tween.duration > OpenAnimDuration)
					{
						tween.enabled = false;
						mLongestOpenTween = tween;
						OpenAnimDuration = tween.delay + tween.duration;
					}
				}

				if (tween.tweenGroup == CloseTweenGroup)
				{
					if (mLongestCloseTween == null
						|| tween.delay + tween.duration > CloseAnimDuration)
					{
                        tween.enabled = false;
						mLongestCloseTween = tween;
						CloseAnimDuration = tween.delay + tween.duration;
					}
				}
			}

			// Hooking only the longest tween makes completion fire once per group, when that tween
			// finishes.
			if (mLongestOpenTween)
			{
				mLongestOpenTween.AddOnFinished(new EventDelegate.Callback(OnOpenAnimComplete));
			}

			if (mLongestCloseTween)
			{
				mLongestCloseTween.AddOnFinished(new EventDelegate.Callback(OnCloseAnimComplete));
			}
		}


		public override void MOnDisable
		()
		{
            base.MOnDisable();
            // WindowClosed is reported on every disable, including the deactivation after a
            // completed close.
            WindowManager.WindowClosed();
			ClearAssets();
		}

		public override void MOnDestroy()
		{	
			UnsetInstanceInternal();
			
			base.MOnDestroy();

			WindowManager.RemoveWindow(this);

            ClearAssets();
		}

        void ClearAssets()
        {
            if (!_assetsCleared)
            {
				SharedUtils.ClearAssets(false);
                _assetsCleared = true;
            }
        }

        public void Toggle(GameObject sender = null)
        {
			if (IsOpen)
				Close();
			else
				Open();
        }

		public virtual void Open(bool force = false)
		{
			// force bypasses CanOpen, so an already open window runs OnOpen again; the open sound
			// is then skipped because IsOpen is still true.
			if (force || CanOpen)
			{
                OnOpen();
			}
		}

        protected virtual void OnOpen()
        {
            _assetsCleared = false;

            gameObject.SetActive(true);

			// Stops a close tween that is still running, so the close in progress does not
			// continue after the window reopens.
			if (mLongestCloseTween != null)
			{
			    mLongestCloseTween.enabled = false;
			}

            if (this.WindowStack)
            {
                this.WindowStack.Push(this);
            }

			if (!String.IsNullOrEmpty(openSoundID) && !IsOpen)
			{
				SingletonManagerBase<AudioManager>.instance.PlaySound(openSoundID);
			}

			IsOpen = true;

			//HACK:  We don't want to close the keyboard if this is a popup, because it covers up the window the keyboard is attached to.
			if (stackType == StackType.Popup || SingletonManagerBase<KeyboardManager>.instance == null || doNotCloseKeyboardOnOpen)
			{
				// don't do anything for popups because it could hide the window below it
			}
			else
			{
				SingletonManagerBase<KeyboardManager>.instance.Close();
			}
			
			if (!String.IsNullOrEmpty(activeEmoteDefID))
			{
				ChatXtHandler.SendEmote(activeEmoteDefID);
			}
			
			if (OnOpenEvent != null)
			{
				OnOpenEvent.Invoke(this);
			}
			// With a missing or zero-length open tween, the open completes synchronously;
			// otherwise OnOpenAnimComplete fires when the longest tween finishes.
			if (mLongestOpenTween != null && mLongestOpenTween.duration > float.Epsilon)
			{
				UIUtils.PlayTweenGroup(gameObject, OpenTweenGroup, true, (OpenTweenGroup == CloseTweenGroup) ? false : true, -1, false, -1, -1);
			}
			else
			{
				OnOpenComplete();
			}

            SetSkin();
        }

        public void SetSkin()
        {
            // Skinning runs only when the current level names a window skin bundle.
            if (LevelBase.instance != null && LevelBase.instance.windowSkinBundleID != null && LevelBase.instance.windowSkinBundleID.Length > 0)
            {
                GCR.instance.StartCoroutine(DownloadAndSetSkin(LevelBase.instance.windowSkinBundleID));
            }
        }

        /// <summary>
        /// Applies the skin definition
        /// </summary>
        public IEnumerator DownloadAndSetSkin(string inBundleIDDefDefine)
        {
            yield return GCR.instance.StartCoroutine(DownloadAndSetSkin(inBundleIDDefDefine, gameObject));

            yield break;
        }
        
        /// <summary>
        /// Applies the skin definition
        /// </summary>
        public IEnumerator DownloadAndSetSkin(string inBundleIDDefDefine, GameObject inGameObject)
        {
            yield return new WaitForEndOfFrame(); // wait for aggregate request to happen, so our assets are added

            //Lookup the def to see if overrides were defined
            BundleIDDef def = BundleIDChartData.GetDefWithDefID(inBundleIDDefDefine);

            WindowSkin windowSkin = null;
            // The load callback stores the asset into the local, which is checked after the
            // coroutine finishes; null means the load failed, and the texture search is skipped.
            yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager2>.instance.LoadBundledAsset<WindowSkin>(def.path,
                (loadedAsset) =>
                {
                    windowSkin = loadedAsset;
                }
            ));
            if (windowSkin == null)
            {
                Dbg.LogError("Could not find WindowSkin: " + def.path);
                yield break;
            }

            // Look through all the UI windows textures search for a match.
            var uiWindowTextures = inGameObject.GetComponentsInChildren<UITexture>(true);
            for (int i = 0; i < uiWindowTextures.Length; ++i)
            {
                for (int j = 0; j < windowSkin.skinTextures.Count; ++j)
                {
                    // Textures are matched by name: each UITexture whose current texture name
                    // equals a skin texture's name is swapped for that skin texture, and
                    // UITextures with no main texture are left alone.
                    if (uiWindowTextures[i].mainTexture != null && uiWindowTextures[i].mainTexture.name == windowSkin.skinTextures[j].name)
                    {
                        uiWindowTextures[i].mainTexture = windowSkin.skinTextures[j];
                    }
                }
            }
        }

		protected virtual void OnOpenAnimComplete()
        {
			// With a shared group, this callback also fires when the tween ends in reverse after a
			// close, so only a forward finish counts as open completion.
			if (mLongestOpenTween.direction == AnimationOrTween.Direction.Forward)
				OnOpenComplete();
        }

		protected virtual void OnOpenComplete()
		{
            if (OnOpenCompleteEvent != null)
			{
                OnOpenCompleteEvent.Invoke(this);
			}
		}

        public void CloseUI()
        {
            Close();
        }

        void Close(GameObject sender)
        {
            Close();
        }

        public void Close() 
		{
			Close(false, true);
		}

		public virtual void Close (bool inForceClose, bool inAnimate)
		{
			if (inForceClose || CanClose)
			{
				// Stops an open that is still animating, so its finish cannot report open
				// completion after the close has begun.
				if (mLongestOpenTween != null && mLongestOpenTween.enabled)
				{
					mLongestOpenTween.enabled = false;
				}

				// wasOpen limits the close sound and OnClose to windows that were fully open,
				// while the events and the close animation still run for a forced or mid-open
				// close.
				bool wasOpen = IsOpen;
				IsOpen = false;
			
				if (!string.IsNullOrEmpty(closeSoundID) && wasOpen)
				{
					SingletonManagerBase<AudioManager>.instance.PlaySound(closeSoundID);
				}
				
				if (!string.IsNullOrEmpty(activeEmoteDefID))
				{
					ChatXtHandler.SendEmote(SpecialEmoteID.RemoveActiveEmote);

					if (Avatar_Local.instance != null)
					{
						Avatar_Local.instance.HideEmote();
						Avatar_Local.instance.info.activeEmote = null;
					}
				}

				if (wasOpen)
				{	
					OnClose();
				}
			
				if (OnCloseEvent != null)
				{
					OnCloseEvent.Invoke(this);
				}
				// Without animation, or with a zero-length close tween, completion runs
				// immediately; otherwise OnCloseAnimComplete runs when the longest close tween
				// finishes.
				if (inAnimate && mLongestCloseTween != null && mLongestCloseTween.duration > float.Epsilon)
				{
					UIUtils.PlayTweenGroup(gameObject, CloseTweenGroup, (OpenTweenGroup == CloseTweenGroup) ? false : true, (OpenTweenGroup == CloseTweenGroup) ? false : true, -1, false, -1, -1);
				}
				else
				{
					OnCloseComplete();
				}
			}
		}

		protected virtual void OnClose () {}

		protected virtual void OnCloseAnimComplete()
        {
            // Separate groups always complete here; a shared group completes only when the tween
            // ended reversed, because a forward finish is an open.
            if (OpenTweenGroup != CloseTweenGroup || mLongestCloseTween.direction == AnimationOrTween.Direction.Reverse)
            {
                OnCloseComplete();
            }
        }

        protected virtual void OnCloseComplete()
		{
            // this != null uses Unity's overloaded comparison, so a destroyed window logs an error
            // instead of touching its stack.
            if (this != null && this.gameObject != null)
            {
                if (this.WindowStack)
                {
                    this.WindowStack.Pop(this);
                }
                IsOpen = false;

                if (OnCloseCompleteEvent != null)
                {
                    OnCloseCompleteEvent.Invoke(this);
                }

                // Otherwise the object is only deactivated, and Open can reactivate it later.
                if (DestroyOnClose)
                    Destroy(this.gameObject);
                else if(this)
                    this.gameObject.SetActive(false);
            }
            else
            {
                Dbg.LogError("OnCloseComplete called on null object");
            }
        }

        public void OnPop()
        {
        }
	}
}
