/*
 * Drives one NGUI window through open and close. Open and Close set state, sound, back-button
 * registration, window-stack membership and emote side effects, then either play a DOTween group
 * or finish at once. The longest tween found for each ID in InitTweens decides when OnOpenComplete
 * or OnCloseComplete runs, through step-complete callbacks that check play direction, because one
 * tween can serve both ways. Finishing a close pops the stack and then destroys or hides the
 * object, and disable or destroy clears shared assets once per open. Opening also starts an
 * asynchronous skin load that swaps textures by name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;

namespace FENSANOR.NGUI
{
    [AddComponentMenu("FENSANOR/NGUI/UI Window (NGUI)")]
    [RequireComponent(typeof(UIPanel))]
    [ManagedBehaviourManager("AJPWWindowManager")]
    public class AJPWWindow : ManagedBehaviour
    {
        public int OpenTweenGroup = 1;
        public int CloseTweenGroup = 2;

        [SerializeField]
        protected UIPanel _panel;

        public bool OpenOnStart;

        /// <summary>
        /// Both IDs are looked up as DOTween tween IDs in InitTweens; an empty or "0" open ID
        /// leaves the window with no open tween, so it finishes opening at once.
        /// </summary>
        [Tooltip("Set Open & Close ID to 0 if there are no animations")]
        public string OpenTweenID;

        /// <summary>
        /// When left empty, InitTweens copies OpenTweenID here, and the shared tween then counts as
        /// closed only when it finishes running backwards.
        /// </summary>
        [Tooltip("Leave blank to use OpenTween Animation in reverse")]
        public string CloseTweenID;

        /// <summary>
        /// Only read in OnOpen: when false and the window is not a Popup, opening closes the
        /// on-screen keyboard.
        /// </summary>
        public bool doNotCloseKeyboardOnOpen;

        public CoreAudioSource openSoundSource;

        public CoreAudioSource closeSoundSource;

        /// <summary>
        /// When this holds a valid definition ID, opening sends the emote through the chat handler,
        /// and closing clears it and hides it on the local avatar.
        /// </summary>
        [RootSelector("Screen Emote ID", "AvatarEmoteChartData", inFieldName = "activeEmoteDefID", inAllowCreate = false)]
        public string activeEmoteDefID;

        public UIWindowEvent OnOpenEvent;

        public UIWindowEvent OnOpenCompleteEvent;

        public UIWindowEvent OnCloseEvent;

        public UIWindowEvent OnCloseCompleteEvent;

        public UIWindowEvent OnBackButtonEvent;

        /// <summary>
        /// Set once CoreSharedUtils.ClearAssets has run, so a disable and a destroy in the same
        /// cycle clear only once; MAwake and OnOpen reset it.
        /// </summary>
        private bool _assetsCleared;

        [SerializeField]
        //transform that determines depth offset from panel depth
        private Transform _depthTransform;

        /// <summary>
        /// Assigned through WindowStack, which also reparents the window under the stack; OnOpen
        /// pushes the window and OnCloseComplete pops it only when this is set.
        /// </summary>
        protected UIWindowStack _windowStack;
        public StackType stackType = StackType.Window;

        public BackButtonBehavior backButtonBehavior = BackButtonBehavior.Close;

        /// <summary>
        /// When false, ClearAssets returns at once, so neither disabling nor destroying this window
        /// triggers the shared asset clear.
        /// </summary>
        public bool ClearAssetsOnClose = true;
        
        /// <summary>
        /// Also true for any window whose object is active in the hierarchy, even if Open was never
        /// called.
        /// </summary>
        public bool IsOpenOrOpening { get { return IsOpening || IsOpen || gameObject.activeInHierarchy; } }
        public bool IsOpen { get; private set; }
        /// <summary>
        /// A shared open/close tween running backwards counts as closing, not opening, which is how
        /// IsClosing and the anim-complete callbacks tell the two directions apart.
        /// </summary>
        public bool IsOpening { get { return mLongestOpenTween != null && mLongestOpenTween.IsPlaying() && !mLongestOpenTween.IsBackwards(); } }
        public bool IsClosing { get { return mLongestCloseTween != null && mLongestCloseTween.IsPlaying() && !IsOpening; } }
        public bool IsAnimating { get { return IsOpening || IsClosing; } }
        public bool DestroyOnClose { get; set; }
        public bool CanOpen { get { return !IsOpen && !IsOpening; } }
        /// <summary>
        /// A window still playing its open animation can be closed; one already closing cannot be
        /// closed again without inForceClose.
        /// </summary>
        public bool CanClose { get { return (IsOpen || IsOpening) && !IsClosing; } }
        public bool IsManaged { get { return WindowStack != null; } }
        public UIWindowStack WindowStack
        {
            get { return _windowStack; }
            set
            {
                _windowStack = value;

                // Reparenting keeps local transform values, and the scale is reset to one either
                // way, including when the stack is set to null.
                if (value)
                {
                    transform.SetParent(value.transform, false);
                }

                transform.localScale = Vector3.one;
            }
        }

        public float OpenAnimDuration { get; protected set; }
        public float CloseAnimDuration { get; protected set; }

        /// <summary>
        /// Moves the window panel and every sub-panel together: each sub-panel gets the new depth
        /// plus the depth it had at MAwake, so a sub-panel authored at 3 ends up at 53 when Depth
        /// is set to 50. The optional depth transform moves along z by -1.5 per depth step, so
        /// depth 10 gives z = -15.
        /// </summary>
        public int Depth { get { return _panel.depth; } set { _panel.depth = value; for (int i = 0; i < mSubPanels.Length; ++i) { mSubPanels[i].depth = value + mSubPanelDepthOffsets[i]; } if (_depthTransform != null) { _depthTransform.localPosition = new Vector3(_depthTransform.localPosition.x, _depthTransform.localPosition.y, _panel.depth * -1.5f); } } }
        
        /// <summary>
        /// Longest tween, by duration plus delay, among those carrying OpenTweenID; its completion
        /// stands for the whole open animation.
        /// </summary>
        private Tween mLongestOpenTween;
        /// <summary>
        /// The same object as mLongestOpenTween when both IDs match.
        /// </summary>
        private Tween mLongestCloseTween;

        /// <summary>
        /// Every UIPanel below the direct children, inactive ones included, with their authored
        /// depths kept in the parallel offset array.
        /// </summary>
        private UIPanel[] mSubPanels;
        private int[] mSubPanelDepthOffsets;

        void Reset()
        {
            _panel = GetComponent<UIPanel>();
        }

        public override void MAwake()
        {
            base.MAwake();

            // Registers the singleton instance before anything else runs; SingletonUIWindow
            // overrides this.
            SetInstanceInternal();

            _assetsCleared = false;

            // Tweens are looked up by ID only here, so tweens created later under the same IDs are
            // not picked up.
            InitTweens();

            List<UIPanel> foundPanels = new List<UIPanel>();

            // Searching from each child rather than from this transform keeps the window's own
            // UIPanel out of the sub-panel list.
            foreach (Transform child in transform)
            {
                foundPanels.AddRange(child.GetComponentsInChildren<UIPanel>(true));
            }

            mSubPanels = foundPanels.ToArray();

            mSubPanelDepthOffsets = new int[mSubPanels.Length];

            for (int i = 0; i < mSubPanels.Length; ++i)
            {
                mSubPanelDepthOffsets[i] = mSubPanels[i].depth;
            }
        }

        public override void MStart()
        {
            base.MStart();

            // A forced open skips the CanOpen check; otherwise the window starts hidden unless it
            // was already opened before start.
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
            if (CloseTweenID == string.Empty) { CloseTweenID = OpenTweenID; }

            List<Tween> tweens = new List<Tween>();

            if (OpenTweenID != string.Empty && OpenTweenID != "0")
            {
                tweens = DOTween.TweensById(OpenTweenID);

                if (tweens != null)
                {
                    for (int i = 0; i < tweens.Count; ++i)
                    {
                        // The strict comparison keeps the first tween on ties; a 0.3 s tween with
                        // a 0.1 s delay (0.4) wins over a 0.35 s tween with no delay.
                        if (mLongestOpenTween == null || tweens[i].Duration() + tweens[i].Delay() > mLongestOpenTween.Duration() + mLongestOpenTween.Delay())
                        {
                            mLongestOpenTween = tweens[i];
                        }
                    }
                }
            }

            // With a shared ID one tween handles both directions, and both completion callbacks
            // are attached to it below.
            if (CloseTweenID == OpenTweenID)
            {
                mLongestCloseTween = mLongestOpenTween;
            }
            else if (CloseTweenID != string.Empty && CloseTweenID != "0")
            {
                tweens = DOTween.TweensById(CloseTweenID);

                if (tweens != null)
                {
                    for (int i = 0; i < tweens.Count; ++i)
                    {
                        if (mLongestCloseTween == null || tweens[i].Duration() + tweens[i].Delay() > mLongestCloseTween.Duration() + mLongestCloseTween.Delay())
                        {
                            mLongestCloseTween = tweens[i];
                        }
                    }
                }

            }

            // AddOnStepComplete fires at the end of every run, backwards ones included, so
            // OnOpenAnimComplete and OnCloseAnimComplete filter by IsBackwards.
            if (mLongestOpenTween != null) { mLongestOpenTween.AddOnStepComplete(OnOpenAnimComplete); }

            if (mLongestCloseTween != null) { mLongestCloseTween.AddOnStepComplete(OnCloseAnimComplete); }
        }

        public override void MOnDisable()
        {
            base.MOnDisable();

            // Runs on every deactivation, including the SetActive(false) at the end of
            // OnCloseComplete and in MStart.
            AJPWWindowManager.WindowClosed();

            ClearAssets();
        }

        public override void MOnDestroy()
        {
            // Destroying a window that is still open runs OnClose, so its emote is cleared even
            // without going through Close.
            if (IsOpen) { OnClose(); }

            UnsetInstanceInternal();

            base.MOnDestroy();

            AJPWWindowManager.RemoveWindow(this);

            ClearAssets();

            // Removes the back-button callback registered in OnOpen.
            if (backButtonBehavior != BackButtonBehavior.None) { BackButtonHandler.Pop(BackButtonPressed); }
        }

        private void ClearAssets()
        {
            if (!ClearAssetsOnClose)
            {
                return;
            }

            if (!_assetsCleared)
            {
                CoreSharedUtils.ClearAssets(false, true);
                _assetsCleared = true;
            }
        }

        /// <summary>
        /// Decides only on IsOpen, so a window that is opening gets closed and one that is closing
        /// gets reopened.
        /// </summary>
        public void Toggle(GameObject sender = null)
        {
            if (IsOpen)
            {
                Close();
            }
            else
            {
                Open();
            }
        }

        //Invokes OnOpen
        public virtual void Open(bool force = false)
        {
            // force bypasses CanOpen, so every OnOpen step runs again on a window that is already
            // open.
            if (force || CanOpen)
            {
                OnOpen();
            }
        }

        protected virtual void OnOpen()
        {
            // A new open cycle lets the next disable or destroy clear assets again.
            _assetsCleared = false;

            // Activated first, so a window hidden since MStart or a previous close can show and
            // play its tweens.
            gameObject.SetActive(true);

            // Stops a close animation that is still running, so reopening mid-close does not end
            // with OnCloseComplete hiding the window.
            if (mLongestCloseTween != null)
            {
                mLongestCloseTween.Pause();
            }

            if (WindowStack)
            {
                WindowStack.Push(this);
            }

            if (backButtonBehavior != BackButtonBehavior.None) { BackButtonHandler.Push(BackButtonPressed); }

            CoreAudioManager.PlayUISound(openSoundSource);
            
            // IsOpen turns true here, before the open animation finishes; IsOpening covers the
            // animation span.
            IsOpen = true;

            if (stackType != StackType.Popup && KeyboardManager.instance != null && doNotCloseKeyboardOnOpen == false)
            {
                KeyboardManager.instance.Close();
            }

            if (BaseDef.isValidDefID(activeEmoteDefID))
            {
                ChatXtHandler.SendEmote(activeEmoteDefID);
            }

            if (OnOpenEvent != null) { OnOpenEvent.Invoke(this); }

            // With a zero-duration tween or none at all, opening completes synchronously, so
            // OnOpenCompleteEvent fires before OnOpen returns.
            if (mLongestOpenTween != null && mLongestOpenTween.Duration() > float.Epsilon)
            {
                UIUtils.PlayTweenGroup(OpenTweenID, true);
            }
            else
            {
                OnOpenComplete();
            }

            SetSkin();
        }

        public void SetSkin()
        {
            SetSkin(gameObject);
        }
        
        public static void SetSkin(GameObject inGameObject)
        {
            if (LevelBase.instance != null)
            {
                // Nothing happens unless the current level names a non-empty skin bundle ID.
                if (LevelBase.instance.windowSkinBundleID != null && LevelBase.instance.windowSkinBundleID.Length > 0)
                {
                    // Runs on GCR.instance rather than on this component.
                    GCR.instance.StartCoroutine(DownloadAndSetSkin(LevelBase.instance.windowSkinBundleID, inGameObject));
                }
            }
        }

        public static IEnumerator DownloadAndSetSkin(string inBundleIDDefDefine, GameObject inGameObject)
        {
            // The window may have been destroyed before this coroutine starts; Unity's overloaded
            // null check catches that.
            if (inGameObject == null)
            {
                yield break;
            }

            BundleIDDef def = BundleIDChartData.GetDefWithDefID(inBundleIDDefDefine);


            WindowSkin windowSkin = null;

            // Waits for the cache load; windowSkin stays null if the callback never delivers an
            // object, and SetUITextures then ignores it.
            yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<WindowSkin>(def.path, inGameObject, BundleLoadType.LoadAsset,
                BundleQueue.UI, (loadedObject) =>
                {
                    windowSkin = loadedObject;
                }));

            GCR.instance.StartCoroutine(DownloadAndSetSkin(windowSkin, inGameObject));
            
            yield return null;
        }

        private static IEnumerator DownloadAndSetSkin(WindowSkin inSkin, GameObject inGameObject)
        {
            // The level is captured now and compared one frame later in SetUITextures, so a level
            // change in between drops the skin.
            string currentLevelDefID = RoomManager.instance.CurrentLevelID;//do not set a skin if the player has left this level

            yield return null;

            SetUITextures(inSkin, inGameObject, currentLevelDefID);
        }

        private static void SetUITextures(WindowSkin inSkin, GameObject inGameObject, string inCurrentLevelID)
        {
            if (inGameObject == null || inSkin == null)
            {
                return;
            }

            if (RoomManager.instance == null || inCurrentLevelID != RoomManager.instance.CurrentLevelID)
            {
                return;//do not set a skin if the player has left this level
            }

            UITexture[] uiTextures = inGameObject.GetComponentsInChildren<UITexture>(true);

            if (uiTextures != null)
            {
                int skinCounter = 0;

                for (int i = 0; i < uiTextures.Length; ++i)
                {
                    UITexture uiTexture = uiTextures[i];

                    if (uiTexture == null || uiTexture.mainTexture == null)
                    {
                        continue;
                    }

                    for (int j = 0; j < inSkin.skinTextures.Count; ++j)
                    {
                        Texture skinTexture = inSkin.skinTextures[j];

                        if (skinTexture == null)
                        {
                            continue;
                        }

                        // Textures are paired by name only: a UITexture showing a texture named
                        // "frame" takes the skin texture also named "frame", unless it already
                        // holds that same object.
                        if (uiTexture.mainTexture.name == skinTexture.name && uiTexture.mainTexture != skinTexture)
                        {
                            //clearing the maintexture forces it to fade back in since it will have a null material now
                            uiTexture.mainTexture = null;
                            uiTexture.mainTexture = skinTexture;
                            ++skinCounter;
                        }
                    }
                }
            }
        }

        protected virtual void OnOpenAnimComplete()
        {
            // A shared tween also fires this callback when it finishes backwards during a close,
            // which must not count as opened.
            if (!mLongestOpenTween.IsBackwards())
            {
                OnOpenComplete();
            }
        }

        protected virtual void OnOpenComplete()
        {
            if (OnOpenCompleteEvent != null) { OnOpenCompleteEvent.Invoke(this); }
        }
        public void CloseUI()
        {
            Close();
        }
        
        private void Close(GameObject sender)
        {
            Close();
        }
        
        public void Close()
        {
            Close(false, true);
        }

        public virtual void Close(bool inForceClose, bool inAnimate = true)
        {
            if (inForceClose || CanClose)
            {
                if (mLongestOpenTween != null)
                {
                    // Pausing a half-played open tween keeps it from later firing
                    // OnOpenAnimComplete after the window has been closed.
                    if (mLongestOpenTween.IsPlaying()) { mLongestOpenTween.Pause(); } //make sure nothingodd happens should the close get called while showing
                }

                // OnClose runs only for a window that was open, so forcing a close on a closed
                // window skips the emote cleanup but still plays the sound and fires OnCloseEvent.
                bool wasOpen = IsOpen;

                IsOpen = false;
                
                CoreAudioManager.PlayUISound(closeSoundSource);
                
                if (wasOpen) { OnClose(); }

                if (OnCloseEvent != null) { OnCloseEvent.Invoke(this); }

                // With inAnimate false or no usable close tween, the close finishes synchronously.
                if (inAnimate && mLongestCloseTween != null && mLongestCloseTween.Duration() > float.Epsilon)
                {
                    // The extra arguments are true only when close has its own tween; with a
                    // shared tween they are false, and OnCloseAnimComplete then waits for the
                    // backwards finish.
                    UIUtils.PlayTweenGroup(CloseTweenID, OpenTweenID != CloseTweenID, OpenTweenID != CloseTweenID);
                }
                else
                {
                    OnCloseComplete();
                }
            }
        }

        protected virtual void OnClose()
        {
            if (BaseDef.isValidDefID(activeEmoteDefID))
            {
                ChatXtHandler.ClearActiveEmote();

                if (Avatar_Local.instance != null)
                {
                    Avatar_Local.instance.HideEmote();
                    Avatar_Local.instance.info.activeEmote = null;
                }
            }
        }

        protected virtual void OnCloseAnimComplete()
        {
            // With its own close tween, any run end finishes closing; with a shared tween, only
            // the backwards finish does, since the forward finish belongs to opening.
            if (OpenTweenID != CloseTweenID || mLongestCloseTween.IsBackwards())
            {
                OnCloseComplete();
            }
        }

        protected virtual void OnCloseComplete()
        {
            // Unity's overloaded comparison treats a destroyed component as null, so a late
            // callback on a destroyed window does nothing.
            if(this != null && this.gameObject != null) {
                if (WindowStack)
                {
                    WindowStack.Pop(this);
                }

                IsOpen = false;

                if (OnCloseCompleteEvent != null) { OnCloseCompleteEvent.Invoke(this); }

                if (backButtonBehavior != BackButtonBehavior.None) { BackButtonHandler.Pop(BackButtonPressed); }

                // DestroyOnClose defaults to false, so windows are normally hidden for reuse
                // unless a caller sets it.
                if (DestroyOnClose)
                {
                    Destroy(gameObject);
                }
                else if (this)
                {
                    gameObject.SetActive(false);
                }
            } else {
                //This can be called when trying to close hitting back button on text input box with keyboard open
            }
        }

        public void OnPop()
        {

        }

        protected void BackButtonPressed()
        {
            // Presses during an open or close animation are ignored entirely, including
            // OnBackButton and the event.
            if (IsOpening || IsClosing)
            {
                return;
            }

            OnBackButton();

            OnBackButtonEvent.Invoke(this);

            // Only Close acts here; Custom leaves the response to OnBackButton overrides and
            // OnBackButtonEvent listeners.
            switch (backButtonBehavior)
            {
                case BackButtonBehavior.Close:
                    Close();
                    break;
            }
        }

        protected virtual void OnBackButton() { }

        [Serializable]
        public enum StackType
        {
            Window = 0,
            HUD = 10,
            Popup = 20,
            Keyboard = 30,
        }

        public enum BackButtonBehavior
        {
            /// <summary>
            /// None also keeps the window from registering with BackButtonHandler at all.
            /// </summary>
            None,
            Close,
            Custom
        }
    }

    /// <summary>
    /// A serializable subclass lets the generic UnityEvent be assigned in the Inspector; listeners
    /// receive the window.
    /// </summary>
    [System.Serializable]
    public class UIWindowEvent : UnityEvent<AJPWWindow>
    {
    }

    /// <summary>
    /// Exposes the most recently awakened window of type T; it is set in MAwake and cleared when
    /// any instance of T is destroyed.
    /// </summary>
    public class SingletonUIWindow<T> : AJPWWindow where T:SingletonUIWindow<T>
    {
        protected static T _instance;
        public static T instance { get { return _instance; } }

        public override void SetInstanceInternal()
        {
            _instance = this as T;
        }

        public override void UnsetInstanceInternal()
        {
            _instance = null;
        }
    }

    public class UICloseButton : MonoBehaviour
    {
        /// <summary>
        /// NGUI sends OnClick to the clicked object; this closes the nearest AJPWWindow on this
        /// object or its parents, subject to the usual CanClose check.
        /// </summary>
        void OnClick()
        {
            AJPWWindow window = GetComponentInParent<AJPWWindow>();

            if (window)
            {
                window.Close();
            }
        }
    }

    public class UICloseButton_SpecificWindows : MonoBehaviour
    {
        public string[] windowID;

        /// <summary>
        /// Closes each named window through the manager, skipping null or empty entries; a null
        /// array does nothing.
        /// </summary>
        void OnClick()
        {
            if (windowID == null)
                return;

            for (int i = 0; i < windowID.Length; i++)
            {
                if (String.IsNullOrEmpty(windowID[i]))
                    continue;
                AJPWWindowManager.CloseWindow(windowID[i]);
            }
        }
    }
}
