/*
 * Runs the tutorial zone as a chain of coroutines and UI callbacks that share Peck, the NPC
 * manager and the UI manager. MAwake starts a fixed sequence: intro, follow Peck across the
 * bridge, then meet Peck. After that each step waits for a player action (avatar button, Next
 * presses, closing the customizer, emoting, closing the reward menu, checking currency), and each
 * of these starts the next dialogue. A network message sets _tutorialEnded and stops all
 * coroutines, which cuts every dialogue short. DialogueItem holds one chat line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using FENSANOR.NGUI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Master manager of the tutorial zone
/// </summary>
public class TutorialManager : ManagedBehaviour
{
    #region Public Variables
    /// <summary>
    /// Set in MAwake and cleared in MOnDestroy; the tutorial phases are started through it, so it
    /// must be set before StartTutorial runs.
    /// </summary>
    public static TutorialManager instance = null;

    public TutorialNPCManager npcManager   = null;
    public Transform peckSpawnPoint        = null;
    public PeckFootprints bridgePath       = null;
    public PeckFootprints jamaaPath        = null;
    public GameObject bridgeBlocker        = null;
    public GameObject gateBlocker          = null;
    public GameObject gateLeaves           = null;
    public GameObject jamaaGate            = null;
    
    public ParticleSystem confetti         = null;

    public TutorialUIManager uiManager     = null;
    public TutorialChest chest             = null;

    private Peck _peck                     = null;
    /// <summary>
    /// Static, so it stays set after this component is destroyed; the creation callback in MakePeck
    /// reads it rather than its parameter.
    /// </summary>
    public static ActorBase avatarPeck         = null;
    #endregion

    #region Dialogue
    /// <summary>
    /// Each list is played in order by DoTutorialDialogue, and some of their last entries are
    /// reused by RepeatDialogue as the nag line.
    /// </summary>
    public List<DialogueItem> welcomeDialogue;
    public List<DialogueItem> preCustomizeDialogue;
    public List<DialogueItem> customizeDialogue;
    public List<DialogueItem> respondToCustomizationDialogue;
    public List<DialogueItem> respondToEmoteDialogue;
    public List<DialogueItem> gemCountDialogue;
    public List<DialogueItem> tutorialEndDialogue;
    #endregion

    #region Public Properties
    public bool TutorialEnded { get { return _tutorialEnded; } }
    #endregion

    #region Private Variables
    /// <summary>
    /// Index of the next customizeDialogue entry; each OnNextBtnPressed call uses it and then adds
    /// one.
    /// </summary>
    private int _customizeCounter               = 0;
    /// <summary>
    /// Holds the latest non-final customization chat, so the next press can stop it before it
    /// finishes.
    /// </summary>
    private Coroutine _uiDialogueRoutine        = null;
    /// <summary>
    /// The running nag loop, kept so StopRepeatingDialogue can end it when the player acts.
    /// </summary>
    private Coroutine _repeatDialogueRoutine    = null;

    /// <summary>
    /// Once true, DoTutorialDialogue skips every remaining line without waiting.
    /// </summary>
    private bool _tutorialEnded                 = false;
    #endregion

    #region Initialization

    public override void MAwake()
    {
        base.MAwake();

        // Assigned before StartTutorial starts, because that coroutine starts the phases through
        // instance.
        instance = this;

        // Registered before the tutorial starts; OnTutorialCompleted removes it again so it only
        // handles this message once.
        CoreMessageManager.AddListener("Network.rj.requested", OnTutorialCompleted);

        // The intro is started here, so NPCs and Peck are created in the same frame this component
        // wakes.
        StartCoroutine(StartTutorial());
	}

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        // Cleared so nothing reaches a destroyed manager through the static reference.
        instance = null;

        CoreMessageManager.RemoveListener("Network.rj.requested", OnTutorialCompleted);
        // Undoes the Push in StartTutorial; if the tutorial ended before that Push, there is no
        // OnBackButton entry to remove.
        BackButtonHandler.Pop(OnBackButton);
    }

    private IEnumerator StartTutorial()
    {
        #region Timing critical stuff
        //spawn custom NPCs, to greet player
        npcManager.MakeNPCs();

        //-Can't delay this call, since we need to interact with the local
        //player character in the DoMeetPeck() coroutine
        _peck = MakePeck();
        #endregion

        #region Secondary Objects
        //These objects don't need to be precisely synchronized 
        //either with the coroutine or the NPC creation
        
        uiManager.Initialize();

        // Set before the wait loop below, so it is stored even while the loading screen is still
        // up.
        CoreLocalSaveManager.instance.SetBool("InTutorial", true, true, true);
        #endregion

        #region Finish Waiting
        //wait till the playercharacter is loaded and the loading screen is hidden (whatever is later)
        while (UI_HUD.instance == null || CoreLoadingManager.IsLoading) { yield return null; }
        #endregion

        #region Analytics
        // Analytics events throughout this class are sent only when an AnalyticsManager exists.
        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22076"); //LogUserFlow__StartTutorial
            AnalyticsManager.instance.AJEvent(def);
        }
        #endregion

        #region UI
        //After Tutorial Loads, Tween in the HUD and activate the listener for the back button.
        UI_HUD.instance.TweenIn();
        // Skip and back are tied together: OnBackButton forwards to the skip button's click.
        uiManager.ShowSkipBtn(true);
        BackButtonHandler.Push(OnBackButton);
        #endregion

        #region Tutorial phases

        //begin the tutorial
        yield return StartCoroutine(instance.DoIntro());
        // Each phase is awaited, so follow and meet never overlap the intro dialogue.
        yield return StartCoroutine(instance.DoFollowPeck());
        yield return StartCoroutine(instance.DoMeetPeck());

        //after this, it's a free for all with the UI and dialogue
        #endregion
    }

    private void OnBackButton()
    {
        // Back on the device acts exactly like pressing the on-screen skip button.
        uiManager.skipBtn.OnClick();
    }

    /// <summary>
    /// Create Peck avatar for the tutorial
    /// </summary>
    private Peck MakePeck()
    {
        // Builds NPC avatar info for the tutorial guide; the returned Peck component drives its
        // chat, walking and appearance.
        AvatarInfo info = AvatarInfo.CreateNPC("Peck", "19752");
        // The avatar object is returned at once and stored in the static avatarPeck; the callback
        // hides the name bar when creation reports done.
        avatarPeck = AvatarManager.CreateAvatarNow("22197", info, peckSpawnPoint.position, peckSpawnPoint.rotation, (OnPeckCreated) =>
        {
            avatarPeck.ActorUI.DisableNameBar();
        });

        // Peck is added right away to the returned object, so DoMeetPeck and the other phases can
        // use it before the creation callback.
        Peck p = avatarPeck.gameObject.AddComponent<Peck>();
        p.name = "Peck";

        return p;
    }
    #endregion

    #region Tutorial
    
    //iterator method for clarity of tutorial
    private IEnumerator DoTutorial()
    {
        //begin the tutorial
        yield return StartCoroutine(instance.DoIntro());
        yield return StartCoroutine(instance.DoFollowPeck());
        yield return StartCoroutine(instance.DoMeetPeck());

        //after this, it's a free for all with the UI
    }
    
    #region 1 - INTRO
    private IEnumerator DoIntro()
    {
        // Peck appears 1.5 seconds before the welcome lines begin.
        _peck.Appear();

        yield return new WaitForSeconds(1.5f);

        //go through introduction dialogue
        yield return StartCoroutine(DoTutorialDialogue(welcomeDialogue));
    }
    #endregion

    #region 2 - Follow Peck

    /// <summary>
    /// Opens the bridge and sends Peck to (0,0,-5), then waits each frame until Peck stops moving
    /// and the player comes within 6 units of him. For example, a player 10 units away keeps the
    /// loop waiting, and at 5.9 units the phase ends; the loop also ends if either avatar is null.
    /// </summary>
    private IEnumerator DoFollowPeck()
    {
        //Begin tracking Peck. His location is going to be the main indicator for the player
        uiManager.StartPeckTracker(_peck);

        //enable the footsteps path
        CoreSharedUtils.SetActive(instance.bridgePath.gameObject, true);
        // Removes the blocker so the player can walk across; DoMeetPeck turns it on again.
        CoreSharedUtils.SetActive(instance.bridgeBlocker, false);

        // Waits one frame after enabling the path before Peck starts walking.
        yield return null;

        //Tell peck to go the other side of the bridge
        _peck.WalkToPosition(new Vector3(0, 0, -5));
        
        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22056"); //LogUserFlow__TutorialStart__NPCCutSceneStart
            AnalyticsManager.instance.AJEvent(def);
        }

        //Wait until peck is done
        while (_peck.IsMoving())
            yield return null;

        //Turn on Peck's waypoint marker once peck is done walking 
        _peck.TogglePlayerLookat(true);

        //wait until player gets close to the other side of the bridge
        while (Avatar_Local.instance != null && avatarPeck != null &&
               Vector3.Distance(Avatar_Local.instance.gameObject.transform.position, avatarPeck.transform.position) > 6.0f)
            yield return null;
    }

    //called by the output volume of the path
    public void OnPlayerCrossedBridge()
    {
        // Raised by a trigger volume, independent of the coroutine chain, so the NPC greetings can
        // come before or after the distance check finishes.
        npcManager.DoAnimations();
        npcManager.DoGreeting();
    }
    #endregion

    #region 3 - Meet Peck
    private IEnumerator DoMeetPeck()
    {
        //remove the bridge footstep path
        bridgePath.FadeSteps();
        // Fading the path and turning the blocker back on stops the player from going back over
        // the bridge once they reach Peck.
        confetti.Play();

        //re-enable traversal blocker
        CoreSharedUtils.SetActive(bridgeBlocker, true);
        
        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22059"); //LogUserFlow__TutorialStart__NPCCutSceneEnd
            AnalyticsManager.instance.AJEvent(def);
        }

        //Wait a bit before starting tutorial chat
        yield return new WaitForSeconds(0.5f);

        //go through introduction dialogue
        yield return StartCoroutine(DoTutorialDialogue(preCustomizeDialogue));

        // After the dialogue ends, the last line repeats every 10 seconds until OnAvatarBtnPressed
        // stops it.
        _repeatDialogueRoutine = StartCoroutine(RepeatDialogue(preCustomizeDialogue.Last(), 10));

        // DoMeetPeck ends here, and so does StartTutorial; what follows is driven by button
        // callbacks.
        uiManager.EnableAvatarBtn();

        //after this, it's a free for all with the UI and dialogue
    }
    #endregion

    #region 4 - Customize Avatar
    public void OnAvatarBtnPressed()
    {
        // Stops the nag loop and its audio before the customization menu opens.
        StopRepeatingDialogue();

        uiManager.PrepareCustomizationMenu();

        //From here, the sequence of dialogue with the AvatarCustomizer is all
        //going to be handled through listeners
    }

    public void OnEmoteBtnPressed()
    {
        // Focus elements are hidden when the emote button is pressed; the emote itself is handled
        // in OnPlayerEmote.
        uiManager.HideFocusElements();
    }

    public void OnNextBtnPressed()
    {
        //Don't play the waiting to choose dialogue if we hit next.
        if (_uiDialogueRoutine != null)
            StopCoroutine(_uiDialogueRoutine);

        //For the last one, make the raine indicator persist when the window closes
        if (_customizeCounter == customizeDialogue.Count - 1)
        {
            // The final chat gets true and is not stored, so a later press cannot stop it.
            StartCoroutine(uiManager.DoPeckUIChat(customizeDialogue[_customizeCounter], true));
        }
        else if (_customizeCounter <= customizeDialogue.Count - 2)
        {
            _uiDialogueRoutine = StartCoroutine(uiManager.DoPeckUIChat(customizeDialogue[_customizeCounter], false));
        }

        // The tab or back-button change is chosen by the counter before it is incremented.
        switch (_customizeCounter)
        {
            case 1:
                StartCoroutine(uiManager.OpenEyeTab());
                break;
            case 2:
                StartCoroutine(uiManager.OpenFurTab());
                break;
            case 3:
                // From here, back closes the customizer instead of advancing; OnExitCustomization
                // pops that same handler.
                BackButtonHandler.Pop(OnNextBtnPressed);
                BackButtonHandler.Push(UI_AvatarCustomizer.instance.customizeCloseBtn.GetComponent<UIButton>().OnClick);
                break;
        }

        // Incremented after use, so the counter always equals the number of presses so far.
        _customizeCounter++;
    }

    public void OnExitCustomization()
    {
        // Builds an equal delegate from the same button to remove the handler pushed on the fourth
        // Next press.
        BackButtonHandler.Pop(UI_AvatarCustomizer.instance.customizeCloseBtn.GetComponent<UIButton>().OnClick);

        uiManager.ShowSkipBtn(false);
        uiManager.HideFocusElements();
        uiManager.HideMenuPeck();
        uiManager.DisableAvatarBtn();

        // All customization UI is hidden first, so the NPC reaction and Peck's reply play with the
        // menu closed.
        StartCoroutine(DoRespondToCustomization());
    }

    /// <summary>
    /// One second, NPC reaction, another second, then Peck's reply.
    /// </summary>
    private IEnumerator DoRespondToCustomization()
    {
        yield return new WaitForSeconds(1.0f);

        npcManager.DoCustomizationReaction();

        yield return new WaitForSeconds(1.0f);

        // The end action runs as the last reply line starts, so the emote button and nag loop
        // begin while Peck is still speaking.
        yield return StartCoroutine(DoTutorialDialogue(respondToCustomizationDialogue, () =>
        {
            _repeatDialogueRoutine = StartCoroutine(RepeatDialogue(respondToCustomizationDialogue.Last(), 10));
            uiManager.EnableEmoteBtn();

            if (AnalyticsManager.instance != null)
            {
                AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22073"); //LogUserFlow__Tutorial_AvatarMenu_Exited
                AnalyticsManager.instance.AJEvent(def);
            }
        }));
    }
    #endregion

    #region 5 - Emote
    public void OnPlayerEmote(AvatarEmoteDef inEmoteDef)
    {
        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22062"); //LogUserFlow__Tutorial__PeckEmotesShown
            AnalyticsManager.instance.AJEvent(def);
        }


        // Stops any Peck line still playing, so the emote reply starts clean.
        TutorialAudio.StopTutorialAudio();
        StopRepeatingDialogue();

        // Closes the emote window and disables its button, so the emote step runs once.
        AJPWWindowManager.CloseWindow("UI_Window_Emotes");
        uiManager.DisableEmoteBtn();
        uiManager.HideFocusElements();

        StartCoroutine(DoRespondToEmote());
    }

    private IEnumerator DoRespondToEmote()
    {
        yield return new WaitForSeconds(1.0f);

        // The chest appears as the last emote reply line starts.
        yield return StartCoroutine(DoTutorialDialogue(respondToEmoteDialogue, () =>
        {
            StartCoroutine(chest.Appear());

            if (AnalyticsManager.instance != null)
            {
                AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22071"); //LogUserFlow__Tutorial_ChestDay1_Given
                AnalyticsManager.instance.AJEvent(def);
            }
        }));
    }
    #endregion

    #region 6 - Gem Count

    public void OnRewardMenuClosed(AJPWWindow inWindow)
    {
        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22069"); //LogUserFlow__Tutorial_ChestDay1_Opened
            AnalyticsManager.instance.AJEvent(def);
        }

        // Closing the reward window is the trigger that moves the tutorial on to the gem step.
        StartCoroutine(DoGemCount());
    }

    private IEnumerator DoGemCount()
    {
        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22072"); //LogUserFlow__Tutorial_Gem_Prompted
            AnalyticsManager.instance.AJEvent(def);
        }

        // The currency button is enabled as the last gem line starts, so the player can check gems
        // while Peck is speaking.
        yield return StartCoroutine(DoTutorialDialogue(gemCountDialogue, () => 
        {
            uiManager.EnableCurrencyBtn();
        }));
    }

    public void OnCurrencyChecked()
    {
        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22058"); //LogUserFlow__Tutorial_Gem_Checked
            AnalyticsManager.instance.AJEvent(def);
        }

        uiManager.DisableCurrencyBtn();
        uiManager.HideFocusElements();

        // NPC reactions start together with the closing dialogue.
        npcManager.DoCurrencyReaction();

        StartCoroutine(DoTutorialEnding());
    }

    /// <summary>
    /// Plays the closing lines, then opens the way out and sends Peck toward the gate.
    /// </summary>
    private IEnumerator DoTutorialEnding()
    {
        yield return StartCoroutine(DoTutorialDialogue(tutorialEndDialogue));

        // Turns off all tutorial HUD elements.
        UI_HUD.instance.ToggleTutorialElements(UI_TutorialObject.Type.NONE, false);

        // Opens the way to the gate: shows its path and gate and removes its leaves and blocker.
        jamaaPath.gameObject.SetActive(true);
        gateLeaves.SetActive(false);
        gateBlocker.SetActive(false);
        jamaaGate.SetActive(true);

        // One frame passes after the scene objects change before Peck is told to walk.
        yield return null;

        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22063"); //LogUserFlow__Tutorial_Journal_NudgeGiven
            AnalyticsManager.instance.AJEvent(def);
        }

        _peck.WalkToPosition(new Vector3(24.0f, 0.64f, 7.13f));
    }
    #endregion
    #endregion

    #region Peck's Chat
    /// <summary>
    /// Plays each line in order. For each line it sends the chat to Peck, logs its analytics ID if
    /// set, waits for tutorial audio (or 4 seconds when there is no audio source), then waits the
    /// item's postDelay. With 3 lines of postDelay 1 and no audio source this takes 15 seconds. An
    /// empty list returns at once and never calls inEndAction. Once _tutorialEnded is set, the
    /// remaining lines are skipped without any waiting.
    /// </summary>
    private IEnumerator DoTutorialDialogue(List<DialogueItem> inDialogues, Action inEndAction = null)
    {
        for (int i = 0; i < inDialogues.Count; i++)
        {
            if (!this._tutorialEnded)
            {
                // DialogueItem defines no == operator, so this is a reference match with the last
                // item; the action runs before that line is shown, not after it ends.
                if (inDialogues[i] == inDialogues.Last() && inEndAction != null)
                    inEndAction();

                _peck.DoChat(inDialogues[i].textID, inDialogues[i].audioClip);

                //Log Analytics
                if (inDialogues[i].analyticsID != null && inDialogues[i].analyticsID != string.Empty)
                {
                    AnalyticsDef def = AnalyticsChartData.GetDefWithDefID(inDialogues[i].analyticsID);
                    AnalyticsManager.instance.AJEvent(def);
                }

                // With an audio source, the wait follows the clip length instead of the fixed 4
                // seconds.
                if (TutorialAudio.TutorialAudioSourceExists)
                {
                    yield return StartCoroutine(TutorialAudio.WaitForTutorialAudioToPlay());
                }
                else
                {
                    yield return new WaitForSeconds(4.0f);
                }

                // postDelay is an extra pause after each line, on top of the audio or fixed wait.
                yield return new WaitForSeconds(inDialogues[i].postDelay);
            }
        }
    }

    /// <summary>
    /// The first repeat comes only after a full interval; then the line repeats forever, waiting
    /// for its audio if present plus another interval each time, until it is stopped.
    /// </summary>
    private IEnumerator RepeatDialogue(DialogueItem inDialogue, float inInterval)
    {
        yield return new WaitForSeconds(inInterval);

        while (true)
        {
            _peck.DoChat(inDialogue.textID, inDialogue.audioClip);

            if (TutorialAudio.RepeatAudioSourceExists)
                yield return StartCoroutine(TutorialAudio.WaitForRepeatAudioSourceToPlay());

            yield return new WaitForSeconds(inInterval);
        }
    }

    private void StopRepeatingDialogue()
    {
        // Guarded because the routine exists only once a nag loop has been started.
        if (_repeatDialogueRoutine != null)
            StopCoroutine(_repeatDialogueRoutine);

        // Repeat audio is stopped even when no routine was stored.
        TutorialAudio.StopRepeatAudio();
    }
    #endregion

    #region Utilities

    /// <summary>
    /// Does nothing until the local avatar exists; otherwise it asks for confirmation first.
    /// </summary>
    public void SkipTutorial()
    {
        if (Avatar_Local.instance != null)
        {
            AJPWWindowManager.QueuePopupYesNo(
            LocalizationChartData.GetString("36107"),
            LocalizationChartData.GetString("17562"),
            delegate (string btn)
            {
                // Only the yes button joins the room; any other result leaves the tutorial
                // running.
                if (btn == "btn_yes")
                {
                    RoomXtHandler.RequestJoinRoom(LevelChartData.GetDefWithDefID("1446"), false);

                    if (AnalyticsManager.instance != null)
                    {
                        AnalyticsDef def = AnalyticsChartData.GetDefWithDefID("22077"); //LogUserFlow__Tutorial_Skiped
                        AnalyticsManager.instance.AJEvent(def);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Mark tutorial as completed by the gameplay logic. It's assumed that by now the player has finished everything.
    /// </summary>
    private void OnTutorialCompleted(Message inMessage)
    {
        // Set first, so any dialogue coroutine that still gets a step skips its remaining lines.
        _tutorialEnded = true;

        AccountXtHandler.RequestTutorialComplete();
        // Sets a user variable as well as sending the tutorial-complete request.
        UserVarXtHandler.SetUserVar("27872", 1, true);

        //cut off dialogue once user successfully navigates to own plot
        StopAllCoroutines();
        // Peck's and the UI manager's own coroutines are stopped too, since StopAllCoroutines here
        // ends only those started on this component.
        _peck.StopAllCoroutines();
        uiManager.StopAllCoroutines();

        TutorialAudio.StopAllTutorialAudio();

        // Removed here so a later message with the same name does not repeat the completion
        // requests.
        CoreMessageManager.RemoveListener("Network.rj.requested", OnTutorialCompleted);
    }

    private void TransionHUDforGameplay()
    {
    }

    /// <summary>
    /// Scene-view aid only: a translucent cyan sphere of radius 0.3 at the spawn point.
    /// </summary>
    private void OnDrawGizmos()
    {
        //peck spawn point
        if (peckSpawnPoint != null)
        {
            Color c = Color.cyan;
            c.a = 0.4f;
            Gizmos.color = c;

            Gizmos.DrawSphere(peckSpawnPoint.position, 0.3f);

            //display forward direction
            c = Color.blue;
            c.a = 0.2f;
            Gizmos.color = c;

            // A one-unit blue line shows the direction Peck faces when spawned.
            Gizmos.DrawLine(peckSpawnPoint.position, peckSpawnPoint.position + peckSpawnPoint.forward);
        }
    }
    #endregion
}

/// <summary>
/// One chat line for Peck, set up in the inspector and consumed by DoTutorialDialogue and
/// RepeatDialogue.
/// </summary>
[Serializable]
public class DialogueItem
{
    [RootSelector("Text", "LocalizationChartData", false, false)]
    public string textID;

    public CoreAudioClip audioClip;
    /// <summary>
    /// Seconds to wait after the line's audio or fixed 4-second wait, before the next line.
    /// </summary>
    public float postDelay;

    /// <summary>
    /// DoTutorialDialogue logs this event when it is not null or empty.
    /// </summary>
    [RootSelector("Analytics", "AnalyticsChartData", false, false)]
    public string analyticsID;
}
