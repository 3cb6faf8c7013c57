/*
 * Runs a pet actor as a state machine over PetAIStates: sitting, following its owner or wandering,
 * running to and playing with den toys, and turning toward the local avatar in a store. Init picks
 * the starting state from _aiMode and starts an endless blink coroutine. SetState sets up the
 * machine on first use and then switches state, and the base machine then runs the matching
 * _Enter, _Update and _Exit methods. PerchOnDenItem sets the target toy and perch index, and the
 * DenToys states run to a cached nav-mesh point, slide onto the perch and branch by toy type.
 * StopPlayingWithDenItem undoes this and returns to following, and den customize messages park the
 * toy target and restore it afterwards.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

/// <summary>
/// The base state machine calls the methods named after the current PetAIStates value with _Enter,
/// _Update and _Exit suffixes, and an _Enter that returns IEnumerator runs as a coroutine.
/// </summary>
public class Actor_Pet_StateMachine : MonsterLove.StateMachine.StateBehaviour {
  /// <summary>
  /// Init maps each mode to its starting state. Store has the explicit value 3, so no mode has the
  /// value 2.
  /// </summary>
  [System.Serializable]
  public enum PetAIMode { Sit, FollowOwnerOrWander, Store = 3, }
  /// <summary>
  /// Read only by Init, so changing it later has no effect until Init runs again.
  /// </summary>
  public PetAIMode _aiMode;

  /// <summary>
  /// Each name must match the prefix of its _Enter/_Update/_Exit methods below. A state lacking one
  /// of them, such as Sit_Idle with no update, does nothing in that phase.
  /// </summary>
  public enum PetAIStates { Sit_Idle, FollowOwnerOrWander, DenToys_RunToToy, DenToys_PlayWithToy, DenToys_PlayWithAnimatedToyIntro, DenToys_PlayWithAnimatedToyAction, DenToys_PlayWithAnimatedToyIdle, DenToys_CantClimbSoSad, Store, }

  /// <summary>
  /// The first SetState sets this, so Initialize runs exactly once even if SetState is called
  /// before Start.
  /// </summary>
  private bool _stateMachineInitialized;
  /// <summary>
  /// Makes the parent lookup happen once, even when it finds nothing and _denItemTransform stays
  /// null.
  /// </summary>
  private bool _checkedDenItemTransform;
  private Transform _denItemTransform;
  /// <summary>
  /// GetComponentInParent also checks this object itself. The result is fixed after the first
  /// access, so a later reparenting does not refresh it.
  /// </summary>
  private Transform DenItemTransform {
    get {
      if (!_checkedDenItemTransform) {
        _checkedDenItemTransform = true;
        DenItem denItem = GetComponentInParent<DenItem>();
        if (denItem != null) {
          _denItemTransform = denItem.transform;
        }
      }
      return _denItemTransform;
    }
  }

  /// <summary>
  /// Seconds until the next idle action. Wander_Update uses it for random actions, and
  /// FollowOwner_Update uses it to space out pet-node repositioning.
  /// </summary>
  private		float				_wanderTimer;
  /// <summary>
  /// These five names match the actions FollowOwner_Update mirrors from the owner.
  /// </summary>
  private		string[]			_randomAnims = new string[] { "Action_Dance", "Action_Hop", "Action_Sit", "Action_Sleep", "Action_Persona" };


  /// <summary>
  /// A copy of an Attach toy parented to the pet's head; the original den item is hidden while the
  /// copy exists.
  /// </summary>
  private		GameObject			_attachedToy;

  /// <summary>
  /// Throttles the catch-up navigation request in FollowOwner_Update to about once per second.
  /// </summary>
  private float _attemptNavTimer;

  private Actor_Pet _actor;




  /// <summary>
  /// Returns null once this component or its GameObject is destroyed, using Unity's overloaded null
  /// check. That lets SetState and PerchOnDenItem bail out, and otherwise the Actor_Pet lookup is
  /// cached.
  /// </summary>
  private Actor_Pet Actor {
    get {
      if (this == null || gameObject == null) {
        return null;
      }
      if (_actor == null) {
        _actor = gameObject.GetComponent<Actor_Pet>();
      }
      return _actor;
    }
  }

  /// <summary>
  /// The toy being run to or played with. Null means no toy, and the toy coroutines compare it each
  /// frame to notice a cleared or swapped target.
  /// </summary>
  private		DenItem				_targetDenItem;
  /// <summary>
  /// The nav-mesh point from TargetPerchPos, cached so pets pushing each other in a den don't keep
  /// shifting their own goal.
  /// </summary>
  private Vector3 _lastTargetDenItemPos = Vector3.zero;
  /// <summary>
  /// Filled lazily by TargetPerchPoint and set back to null whenever the target or perch index
  /// changes, so it gets resolved again.
  /// </summary>
  private		Transform			_targetPerchPoint;
  private		int					_targetPerchIndex;

  /// <summary>
  /// Loops until the coroutine is stopped: it swaps in the Eye05 eye mesh, holds it, then reloads
  /// the pet's own eye def. Each eye load is awaited before the next step.
  /// </summary>
  private IEnumerator BlinkUpdate() {
    for (;;) {
      // Random.Range with int arguments excludes the upper bound, so the wait is 3, 4 or 5 whole
      // seconds.
      yield return new WaitForSeconds(UnityEngine.Random.Range(3, 6));
      Actor.Mesh.SetEyeMesh("Eye05");
      yield return StartCoroutine(Actor.Mesh.LoadAndApplyEye());

      // While the sleep animation plays, the swapped mesh stays on, polled once per frame until
      // another animation starts.
      if (Actor.Mesh.CurrentAnimationName == "Action_Sleep") {
        while (Actor.Mesh.CurrentAnimationName == "Action_Sleep") {
          yield return null;
        }
      }
      yield return new WaitForSeconds(0.25f);
      // If the pet's own eye def ID finds no def, a fixed fallback def ID is used.
      AvatarEyeDef eyeDef = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetDefWithDefID(Actor.info.eyeDefID, true);
      if (eyeDef == null) {
        eyeDef = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetDefWithDefID("2956", true);
      }
      Actor.Mesh.SetEyeMesh(eyeDef.bundleID);
      yield return StartCoroutine(Actor.Mesh.LoadAndApplyEye());
    }
  }

  /// <summary>
  /// Each Init call starts another BlinkUpdate coroutine.
  /// </summary>
  void Start() {
    Init();
  }

  /// <summary>
  /// OnDenCustomize only gets messages while this component is enabled, and OnDisable removes the
  /// same listener.
  /// </summary>
  private void OnEnable() {
    CoreMessageManager.AddListener("OnDenCustomize", OnDenCustomize, string.Empty);
  }

  private void OnDisable() {
    CoreMessageManager.RemoveListener("OnDenCustomize", OnDenCustomize, string.Empty);
  }

  /// <summary>
  /// Values outside the three modes set no state, but blinking still starts.
  /// </summary>
  public void Init() {
    switch (_aiMode) {
      case PetAIMode.Sit:
        SetState(PetAIStates.Sit_Idle);
        break;
      case PetAIMode.FollowOwnerOrWander:
        SetState(PetAIStates.FollowOwnerOrWander);
        break;
      case PetAIMode.Store:
        SetState(PetAIStates.Store);
        break;
    }

    StartCoroutine(BlinkUpdate());
  }

  /// <summary>
  /// Every caller in this class passes a PetAIStates value, which is boxed to System.Enum for
  /// ChangeState. Initialize runs before the Actor check, so the machine is bound even when this
  /// call returns early.
  /// </summary>
  public void SetState<T>(T inState) where T : struct, System.IConvertible {
    if (!_stateMachineInitialized) {
      _stateMachineInitialized = true;
      Initialize<PetAIStates>();
    }

    //don't attempt to set state if this state machine has been destroyed
    if (Actor == null) {
      return;
    }
    System.Enum e = inState as System.Enum;

    ChangeState(e);
  }

  /// <summary>
  /// Sit_Idle has no update, so the pet stays where it is and keeps its current animation.
  /// </summary>
  private IEnumerator Sit_Idle_Enter() {
    yield break;
  }

  /// <summary>
  /// Resolves the perch and caches it. An Animated toy uses the indexed perch only if
  /// usePetAttachOnAnimatedToy is set, and otherwise the toy root. Any other type uses the indexed
  /// perch. A null result falls back to the toy root, for example a Perch toy with index 2 where
  /// GetPetPerchWithIndex returns null. With no target it returns null.
  /// </summary>
  private Transform TargetPerchPoint {
    get {
      if (_targetPerchPoint == null && _targetDenItem != null) {
        if (_targetDenItem.dataObject != null && _targetDenItem.dataObject.petToyInfo.petToyType == DenAccessoryDataObject.PetToyType.Animated) {
          if (_targetDenItem.dataObject.petToyInfo.usePetAttachOnAnimatedToy) {
            _targetPerchPoint = _targetDenItem.GetPetPerchWithIndex(_targetPerchIndex);
          }
          else {
            _targetPerchPoint = _targetDenItem.transform;
          }
        }
        else {
          _targetPerchPoint = _targetDenItem.GetPetPerchWithIndex(_targetPerchIndex);
        }

        if (_targetPerchPoint == null) {
          _targetPerchPoint = _targetDenItem.transform;
        }
      }
      return _targetPerchPoint;
    }
  }

  /// <summary>
  /// Needs _targetDenItem set, because it reads both that item and TargetPerchPoint. It takes x and
  /// z from the perch and y from the toy root, then snaps to the nav mesh.
  /// </summary>
  private Vector3 TargetPerchPos {
    get {
      Vector3 startPoint = new Vector3(TargetPerchPoint.position.x, _targetDenItem.transform.position.y, TargetPerchPoint.position.z); // We don't want the row to affect the sampling height because it may move the pet not up a step
      NavMeshHit navMeshHit;
      // Sample position gives back false if no valid nav mesh spot is within the specified distance. Calling this just to try and get the valid nav mesh position to direct the pet to.
      bool samplePositionResult = NavMesh.SamplePosition(startPoint, out navMeshHit, 20.0f, 1);

      // The sample uses area mask 1 within 20 units. If it fails, the unsnapped point is returned
      // unchanged.
      if (samplePositionResult) {
        startPoint = navMeshHit.position;
      }
      return startPoint;
    }
  }

  /// <summary>
  /// Holds the toy to return to once customizing ends. PerchOnDenItem also stores requests here
  /// while customizing is on.
  /// </summary>
  private		DenItem				_targetDenItemBeforeCustomize;
  private		int					_targetPerchIndexBeforeCustomize;
  private		bool				_denCustomizeActive;

  /// <summary>
  /// Turning customize on parks the current target, stops play and recentres a pet that sits under
  /// a den item. Turning it off re-perches on the parked target without teleporting, so the pet
  /// runs back to it.
  /// </summary>
  private void OnDenCustomize(Message inMessage) {
    bool customize = inMessage.GetParam<bool>("isOn");
    _denCustomizeActive = customize;

    if (customize) {
      _targetDenItemBeforeCustomize = _targetDenItem;
      _targetPerchIndexBeforeCustomize = _targetPerchIndex;

      // This must come after saving, because StopPlayingWithDenItem clears _targetDenItem and
      // _targetPerchIndex.
      StopPlayingWithDenItem();

      if (DenItemTransform != null) {
        // Resets only the position relative to the parent den item, putting the pet at that item's
        // origin.
        transform.localPosition = Vector3.zero;
      }
    }
    else if (_targetDenItemBeforeCustomize != null) {
      // The saved values are cleared before PerchOnDenItem is called, so the order of these lines
      // matters.
      DenItem savedDenItem = _targetDenItemBeforeCustomize;
      int savedPerchIndex = _targetPerchIndexBeforeCustomize;
      _targetDenItemBeforeCustomize = null;
      _targetPerchIndexBeforeCustomize = 0;
      // If the saved fields were still set, PerchOnDenItem's pending-target check would clear them
      // and return without perching.
      PerchOnDenItem(savedDenItem, savedPerchIndex, false);
    }
  }

  /// <summary>
  /// Hides the head copy and shows the toy again, replays the toy's Intro clip for Animated toys,
  /// and clears the target. It always ends in FollowOwnerOrWander, even when there was no target.
  /// </summary>
  public void StopPlayingWithDenItem() {
    // Detaching must happen before the target is cleared, because AttachTargetDenItem reads
    // _targetDenItem.
    if (_attachedToy != null) {
      AttachTargetDenItem(false);
    }

    if (_targetDenItem != null) {
      if (_targetDenItem.dataObject.petToyInfo.petToyType == DenAccessoryDataObject.PetToyType.Animated) {
        Animation targetAnim = _targetDenItem.GetComponentInChildren<Animation>();
        if (targetAnim != null) {
          // Iterating an Animation yields its AnimationStates. Only the first clip whose name
          // contains Intro is played.
          foreach (AnimationState state in targetAnim) {
            if (state.name.Contains("Intro")) {
              targetAnim.Play(state.name);
              break;
            }
          }
        }
      }

      // The perch index and cached perch point are cleared together with the target, so the next
      // target resolves its perch again.
      _targetDenItem = null;
      _targetPerchIndex = 0;
      _targetPerchPoint = null;
    }
    SetState(PetAIStates.FollowOwnerOrWander);
  }

  /// <summary>
  /// Does nothing unless the target is an Attach toy. Attaching replaces any existing copy, clones
  /// the toy, removes the DenItem component from the clone, puts it on the head and hides the
  /// original. Detaching destroys the copy and shows the original.
  /// </summary>
  private void AttachTargetDenItem(bool inAttach) {
    if (_targetDenItem == null || _targetDenItem.dataObject.petToyInfo.petToyType != DenAccessoryDataObject.PetToyType.Attach) {
      return;
    }

    if (inAttach) {
      if (_attachedToy != null) {
        AttachTargetDenItem(false);
      }

      _attachedToy = Instantiate(_targetDenItem.gameObject);
      DenItem denItem = _attachedToy.GetComponent<DenItem>();
      if (denItem != null) {
        Destroy(denItem);
      }
      // Passing false keeps the copy's local values, so the next two lines set its pose relative
      // to the head node.
      _attachedToy.transform.SetParent(Actor.Mesh.HeadNode, false);
      _attachedToy.transform.localPosition = _targetDenItem.dataObject.petToyInfo.attachOffset;
      _attachedToy.transform.localRotation = Quaternion.identity;
      _targetDenItem.SetVisibility(false);
    }
    else {
      if (_attachedToy != null) {
        Destroy(_attachedToy);
      }
      _targetDenItem.SetVisibility(true);
    }
  }


  /// <summary>
  /// If a toy is already targeted, that toy is stopped first, which also switches to
  /// FollowOwnerOrWander. While customizing, the request is only stored as pending. Example: toy A
  /// is parked, then a request for toy B arrives during customizing, so B becomes pending. When
  /// customizing ends, OnDenCustomize clears the pending fields and perches on B.
  /// </summary>
  public void PerchOnDenItem(DenItem inDenItem, int inPerchIndex, bool inIsTeleport) {
    if (this == null || gameObject == null) {
      return;
    }
    if (_targetDenItem != null) {
      StopPlayingWithDenItem();
    }

    // Outside room editing, a pending pre-customize target makes this call only clear that target
    // and return, so the incoming item is dropped.
    if (_targetDenItemBeforeCustomize != null && !_denCustomizeActive) {
      _targetDenItemBeforeCustomize = null;
      return;
    }

    if (_denCustomizeActive) {
      // The pending target is replaced, so only the last request made during customizing survives.
      _targetDenItemBeforeCustomize = inDenItem;
      _targetPerchIndexBeforeCustomize = inPerchIndex;
      _targetPerchPoint = null;
    }
    else {
      _targetDenItem = inDenItem;
      _targetPerchPoint = null;
      _targetPerchIndex = inPerchIndex;

      // The target and index must be set before this line, because TargetPerchPos resolves the
      // perch from them.
      _lastTargetDenItemPos = TargetPerchPos; // Cache the position because if we're in a den and others are in the same den as they they keep getting pushed such that they can never reach their target
      if (inIsTeleport) {
        // Uses the same speed and nav type as DenToys_RunToToy_Enter, then skips the run and
        // starts playing at once.
        Actor.Mover.navMaxSpeed = 5f; //Reset
        Actor.Mover.NavType = ActorMoverNavType.StandardPathFind;
        Actor.Mover.Teleport(_lastTargetDenItemPos);
        SetState(PetAIStates.DenToys_PlayWithToy);
      }
      else {
        SetState(PetAIStates.DenToys_RunToToy);
      }
    }
  }

  /// <summary>
  /// Hops with an emote for a second, hides the bubble with a coroutine started on GCR.instance,
  /// then starts navigating. If the target was cleared during the wait, play stops instead.
  /// </summary>
  private IEnumerator DenToys_RunToToy_Enter() {
    Actor.PlayAnim("Action_Hop");
    Actor.ActorUI.ShowEmote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("1558", true));
    yield return new WaitForSeconds(1.0f);
    GCR.instance.StartCoroutine(Actor.ActorUI.HideEmoteBubble());

    Actor.Mover.navMaxSpeed = 5f; //Reset
    Actor.Mover.NavType = ActorMoverNavType.StandardPathFind;

    if (_targetDenItem == null) {
      StopPlayingWithDenItem();
      yield break;
    }
    else {
      // Perch toys pass the extra 180 argument to NavigateToPos, while other toy types use the
      // one-argument call.
      if (_targetDenItem.dataObject != null && _targetDenItem.dataObject.petToyInfo.petToyType == DenAccessoryDataObject.PetToyType.Perch) {
        Actor.Mover.NavigateToPos(_lastTargetDenItemPos, (180.0f));
      }
      else {
        Actor.Mover.NavigateToPos(_lastTargetDenItemPos);
      }
    }
  }

  /// <summary>
  /// Each frame it follows the toy if it moves. Once within 0.5 units of the cached point, it goes
  /// to the sad state if Interactable.CanClimb refuses the toy, and otherwise plays. For example, a
  /// pet 0.4 units away from a climbable toy starts playing.
  /// </summary>
  private void DenToys_RunToToy_Update() {
    if (_targetDenItem == null) {
      SetState(PetAIStates.FollowOwnerOrWander);
      return;
    }

    // This compares against the sampled nav-mesh point, not the previous perch position. Any
    // difference in height or snapping between the two also triggers a fresh sample and a new
    // navigation request.
    if (TargetPerchPoint.position != _lastTargetDenItemPos) {
      _lastTargetDenItemPos = TargetPerchPos; // Sometimes the item can move during its intro animation so make sure we update the position to run towards if its changed this way it should just end up where the item ends up settling
      if (_targetDenItem != null && _targetDenItem.dataObject != null && _targetDenItem.dataObject.petToyInfo.petToyType == DenAccessoryDataObject.PetToyType.Perch) {
        Actor.Mover.NavigateToPos(_lastTargetDenItemPos, (180.0f));
      }
      else {
        Actor.Mover.NavigateToPos(_lastTargetDenItemPos);
      }
    }

    if (Vector3.Distance(transform.position, _lastTargetDenItemPos) <= .5f) {
      if (!Interactable.CanClimb(_targetDenItem)) {
        SetState(PetAIStates.DenToys_CantClimbSoSad);
      }
      else {
        SetState(PetAIStates.DenToys_PlayWithToy);
      }
    }
  }

  /// <summary>
  /// Shows an emote and hops. There is no update, so the pet stays in this state until another call
  /// such as StopPlayingWithDenItem or PerchOnDenItem changes it.
  /// </summary>
  private void DenToys_CantClimbSoSad_Enter() {
    if (_targetDenItem == null || TargetPerchPoint == null) {
      SetState(PetAIStates.FollowOwnerOrWander);
      return;
    }

    Actor.ActorUI.ShowEmote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("1549", true));
    Actor.PlayAnim("Action_Hop");
  }

  /// <summary>
  /// Switches the mesh back to movement animation when leaving, after the hop played on enter.
  /// </summary>
  private void DenToys_CantClimbSoSad_Exit() {
    Actor.Mesh.IsMovementAnimation = true;
  }

  /// <summary>
  /// Waits half a second, then slides the pet horizontally onto the perch, keeping its own height,
  /// and takes the perch rotation. It then waits for the toy's data and branches by toy type. A
  /// Perch toy leaves the pet in this state, and toy types without a case do nothing.
  /// </summary>
  private IEnumerator DenToys_PlayWithToy_Enter() {
    if (_targetDenItem == null || TargetPerchPoint == null) {
      SetState(PetAIStates.FollowOwnerOrWander);
      yield break;
    }

    Vector3 perchPoint = new Vector3(TargetPerchPoint.position.x, transform.position.y, TargetPerchPoint.position.z);
    Quaternion perchRot = TargetPerchPoint.rotation;
    yield return new WaitForSeconds(.5f);

    // Each frame lerps from the current position by a growing t. At 60 fps the first step covers
    // about 1.7% of the gap, and the loop ends after about one second of frames, then snaps
    // exactly.
    for (float i = 0; i <= 1; i += Time.deltaTime) {
      transform.position = Vector3.Lerp(transform.position, perchPoint, i);
      transform.rotation = Quaternion.Slerp(transform.rotation, perchRot, i);
      yield return null;
    }
    transform.position = perchPoint;
    transform.rotation = perchRot;

    // The target can be cleared or its perch lost during the wait and slide, so it is checked
    // again.
    if (_targetDenItem == null || TargetPerchPoint == null) {
      SetState(PetAIStates.FollowOwnerOrWander);
      yield break;
    }

    while (_targetDenItem.dataObject == null) {
      yield return null;
    }

    switch (_targetDenItem.dataObject.petToyInfo.petToyType) {
      // An Attach toy goes onto the head, and the pet then goes back to following with it.
      case DenAccessoryDataObject.PetToyType.Attach:
        AttachTargetDenItem(true);
        SetState(PetAIStates.FollowOwnerOrWander);
        break;
      case DenAccessoryDataObject.PetToyType.Animated:
        SetState(PetAIStates.DenToys_PlayWithAnimatedToyIntro);
        break;
      case DenAccessoryDataObject.PetToyType.Perch:
        Actor.PlayAnim(_targetDenItem.dataObject.petToyInfo.actorAnimationID); //once animation finishes it will be set back to default via state machine behaviour
        break;
    }
  }

  /// <summary>
  /// Faces the toy's rotation and plays the pet's &lt;id&gt;_Intro animation. The toy's first Intro
  /// clip sets the wait. With no Animation or no matching clip the timer stays 0, and the state
  /// moves straight to Action.
  /// </summary>
  private IEnumerator DenToys_PlayWithAnimatedToyIntro_Enter() {
    DenItem cTargetDenItem = _targetDenItem;
    Actor.PlayAnim(_targetDenItem.dataObject.petToyInfo.actorAnimationID + "_Intro");
    transform.rotation = cTargetDenItem.transform.rotation;

    float timer = 0f;

    bool cFoundAnim = false;
    Animation targetAnim = _targetDenItem.GetComponentInChildren<Animation>();
    if (targetAnim != null) {
      foreach (AnimationState state in targetAnim) {
        if (state.name.Contains("Intro")) {
          targetAnim.Play(state.name);
          timer = state.length; //once anim finishes it will be set to next
          cFoundAnim = true;
          break;
        }
      }
    }

    // A cleared target stops play. A different target means a newer perch now owns the state, so
    // this coroutine leaves without changing state.
    while (timer > 0f) {
      yield return null;
      timer -= Time.deltaTime;
      if (_targetDenItem == null) {
        //item removed
        StopPlayingWithDenItem();
        yield break;
      }
      if (_targetDenItem != cTargetDenItem) {
        //somethings wrong, this state isn't valid anymore
        yield break;
      }
    }

    if (_targetDenItem == cTargetDenItem) {
      SetState(PetAIStates.DenToys_PlayWithAnimatedToyAction);
    }
  }

  /// <summary>
  /// Same pattern as the intro, using &lt;id&gt;_Action and the toy's first Action clip, then moves
  /// on to the Idle state.
  /// </summary>
  private IEnumerator DenToys_PlayWithAnimatedToyAction_Enter() {
    DenItem cTargetDenItem = _targetDenItem;
    transform.rotation = cTargetDenItem.transform.rotation;
    Actor.PlayAnim(_targetDenItem.dataObject.petToyInfo.actorAnimationID + "_Action");

    float timer = 0f;

    bool cFoundAnim = false;
    Animation targetAnim = _targetDenItem.GetComponentInChildren<Animation>();
    if (targetAnim != null) {
      foreach (AnimationState state in targetAnim) {
        if (state.name.Contains("Action")) {
          targetAnim.Play(state.name);
          timer = state.length; //once anim finishes it will be set to next
          cFoundAnim = true;
          break;
        }
      }
    }

    while (timer > 0f) {
      yield return null;
      timer -= Time.deltaTime;
      if (_targetDenItem == null) {
        //item removed
        StopPlayingWithDenItem();
        yield break;
      }
      if (_targetDenItem != cTargetDenItem) {
        //somethings wrong, this state isn't valid anymore
        yield break;
      }
    }

    if (_targetDenItem == cTargetDenItem) {
      SetState(PetAIStates.DenToys_PlayWithAnimatedToyIdle);
    }
  }

  /// <summary>
  /// Plays &lt;id&gt;_Idle with the toy's Idle clip, waits at least one clip length, then returns
  /// to Action. So Action and Idle keep alternating until the target changes or is cleared.
  /// </summary>
  private IEnumerator DenToys_PlayWithAnimatedToyIdle_Enter() {
    DenItem cTargetDenItem = _targetDenItem;
    Actor.PlayAnim(_targetDenItem.dataObject.petToyInfo.actorAnimationID + "_Idle");
    float timer = 0f;
    float clipLength = 0f;

    bool cFoundAnim = false;
    Animation targetAnim = _targetDenItem.GetComponentInChildren<Animation>();
    if (targetAnim != null) {
      foreach (AnimationState state in targetAnim) {
        if (state.name.Contains("Idle")) {
          clipLength = state.length;
          targetAnim.Play(state.name);
          timer = clipLength; //once anim finishes it will be set to next
          cFoundAnim = true;
          break;
        }
      }
    }

    bool firstPlay = true;
    while (firstPlay || Random.Range(0, 1) != 0) {
      if (_targetDenItem != cTargetDenItem) {
        yield break;
      }

      firstPlay = false;
      // The timer restarts from the stored clip length on every pass. With a clip length of 0, the
      // wait loop is skipped.
      timer = clipLength;
      while (timer > 0) {
        yield return null;
        timer -= Time.deltaTime;
        if (_targetDenItem == null) {
          //item removed
          StopPlayingWithDenItem();
          yield break;
        }
        if (_targetDenItem != cTargetDenItem) {
          //somethings wrong, this state isn't valid anymore
          yield break;
        }
      }
    }

    if (_targetDenItem == cTargetDenItem) {
      SetState(PetAIStates.DenToys_PlayWithAnimatedToyAction);
    }
  }

  /// <summary>
  /// Resets rotation, movement animation and speed 9. With an owner, the pet smoothly follows the
  /// owner's pet nodes after a first delay of 5 to 7 seconds. Without one, it pathfinds and aligns
  /// with its parent den item a frame later.
  /// </summary>
  private IEnumerator FollowOwnerOrWander_Enter() {
    transform.rotation = Quaternion.identity;
    Actor.Mesh.IsMovementAnimation = true; //Make sure we're in a movement anim or we wont follow the owner, and make sure to do it first because the intro anim timer can override this
    Actor.Mover.navMaxSpeed = 9f;
    if (Actor.OwnerActor != null) {
      _wanderTimer = UnityEngine.Random.Range(5, 8);
      Actor.Mover.NavType = ActorMoverNavType.SmoothFollowTarget;
      Actor.Mover.FollowTargets = Actor.OwnerActor.PetNodes;
    }
    else {
      Actor.Mover.NavType = ActorMoverNavType.StandardPathFind;
      if (DenItemTransform != null) {
        yield return null;
        transform.rotation = DenItemTransform.rotation; //Set it after a frame so that it happens after the parent den item does its snap rotation code
      }
    }
  }

  /// <summary>
  /// The owner is checked each frame, so the pet switches between wander and follow logic without
  /// entering the state again.
  /// </summary>
  private void FollowOwnerOrWander_Update() {
    if (Actor.OwnerActor == null) {
      Wander_Update();
    }
    else {
      FollowOwner_Update();
    }
  }

  /// <summary>
  /// Paused while either the den manager or this pet's own flag says customizing is on. When the
  /// timer runs out, it picks one of five equally likely actions, then waits 6 to 13 seconds.
  /// </summary>
  private void Wander_Update() {
    if (SingletonManagerBase<DenManager>.instance != null && SingletonManagerBase<DenManager>.instance.isCustomizing) {
      return;
    }

    if (_denCustomizeActive) {
      return;
    }

    _wanderTimer -= Time.deltaTime;
    if (_wanderTimer <= 0) {
      Vector3 endPos = Vector3.zero;
      // Cases 0 to 2 give a 3 in 5 chance to walk. Without a den item that roll does nothing.
      switch (UnityEngine.Random.Range(0, 5)) {
        case 0:
        case 1:
        case 2:
          if (DenItemTransform != null) {
            endPos = DenItemTransform.position;
            // Picks a point within plus or minus 2 units on x and z around the den item, then
            // snaps it to the nav mesh within 50 units.
            endPos = new Vector3(UnityEngine.Random.Range(-2.0f, 2.0f) + endPos.x, endPos.y, UnityEngine.Random.Range(-2.0f, 2.0f) + endPos.z);
            NavMeshHit hit; // Sample position gives back false if no valid nav mesh spot is within the specified distance. Calling this just to try and get the valid nav mesh position to direct the pet to.
            NavMesh.SamplePosition(endPos, out hit, 50f, 1);
            endPos = hit.position;
            Actor.NavigateToPos(endPos);
          }
          break;
        case 3:
          // Picks a random user emote, but a persistent emote skips this round.
          AvatarEmoteDef emote = ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.instance.AvatarUserEmoteList[UnityEngine.Random.Range(0, ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.instance.AvatarUserEmoteList.Count)];
          if (emote.isPersistent) {
            break;
          }
          Actor.Emote(emote);
          break;
        case 4:
          string animPlayed = _randomAnims[UnityEngine.Random.Range(0, _randomAnims.Length)];
          Actor.PlayAnim(animPlayed);
          break;
      }
      _wanderTimer = UnityEngine.Random.Range(6, 14);
    }
  }

  /// <summary>
  /// Only the first matching branch runs each frame. In order: mirror the owner's non-movement
  /// action; catch up by pathfinding; go back to smooth follow when close; force movement
  /// animation; sync with the owner's world exit; stay behind a moving owner; and, when the owner
  /// stands still, move to a new spot around the owner.
  /// </summary>
  private void FollowOwner_Update() {
    if (!Actor.OwnerActor.Mesh.IsMovementAnimation) {
      string animationNameToMirrorPet = Actor.OwnerActor.Mesh.CurrentAnimationName;
      switch (animationNameToMirrorPet) {
        case ("Action_Dance"):
        case ("Action_Hop"):
        case ("Action_Sit"):
        case ("Action_Sleep"):
        case ("Action_Persona"):
          // Unlisted owner animations map to Action_Dance. An action is only started when the pet
          // is not already playing it.
          if (Actor.Mesh.CurrentAnimationName != animationNameToMirrorPet) {
            Actor.PlayAnim(animationNameToMirrorPet);
            Actor.Mover.SnapRotationForward(0.0f); //The action is already playing, we just did this block to pipe the action through
          }
          break;
        default:
          if (Actor.Mesh.CurrentAnimationName != animationNameToMirrorPet) {
            Actor.PlayAnim("Action_Dance");
            Actor.Mover.SnapRotationForward(0.0f);
          }
          break;
      }
    }
    else if (Vector3.Distance(transform.position, Actor.OwnerActor.PetNodes[0].position) >= 3f && Actor.OwnerActor.Mover.State == ActorMoverState.MoveInWorld) {
      if (Actor.Mover.NavType != ActorMoverNavType.StandardPathFind) {
        Actor.Mover.NavType = ActorMoverNavType.StandardPathFind;
      }

      // Sometimes pets can break off the nav mesh or hit some other artefact where they stop following their owner.
      // Periodically re-issue a navigation request so they can recover.
      if (_attemptNavTimer <= 0) {
        _attemptNavTimer = 1f;
        Actor.NavigateToPos(Actor.OwnerActor.PetNodes[0].position);
      }
      else {
        _attemptNavTimer -= Time.deltaTime;
      }
    }
    else if (Actor.Mover.NavType == ActorMoverNavType.StandardPathFind && Vector3.Distance(transform.position, Actor.OwnerActor.PetNodes[0].position) < 3f) {
      Actor.Mover.NavType = ActorMoverNavType.SmoothFollowTarget;
    }
    else if (!Actor.Mesh.IsMovementAnimation) {
      Actor.Mesh.IsMovementAnimation = true;
    }
    else if (Actor.OwnerActor.Mover.State == ActorMoverState.WorldExitTransition || Actor.OwnerActor.Mover.State == ActorMoverState.WorldExitTransitionNoSync) {
      // Pulls the pet node close behind the owner, raises speed to 20 and disables the character
      // controller. The zeroed timer makes the pet pick a new spot on the first still frame
      // afterwards.
      Actor.Mover.State = ActorMoverState.WorldExitTransition; //We're entering transition so lets catch up and sync back up to the owner
      Actor.OwnerActor.petNodeRotDest = 0.0f; //Reset to 0
      Actor.OwnerActor.PetNodes[0].localPosition = new Vector3(0f, 0f, -0.5f);
      Actor.Mover.navMaxSpeed = 20f;
      if (Actor.Mover.CharController != null) {
        Actor.Mover.CharController.enabled = false;
      }
      _wanderTimer = 0f;
    }
    else if (Actor.OwnerActor.Mover.VelocityMagnitude >= 0.1f) {
      Actor.OwnerActor.petNodeRotDest = 0.0f; //Reset to 0
      // The local pet trails 1.5 units behind and others trail 0.9. The zeroed timer has the same
      // effect as in the exit branch.
      Actor.OwnerActor.PetNodes[0].localPosition = new Vector3(0f, 0f, Actor.Mover.IsLocalOwnedPet ? -1.5f : -.9f);
      _wanderTimer = 0f;
    }
    else if (Actor.OwnerActor.Mover.VelocityMagnitude < 0.1f) {
      _wanderTimer -= Time.deltaTime;

      if (_wanderTimer > 0) {
        return;
      }

      if (Actor.OwnerActor.Mover.State == ActorMoverState.WorldExitTransition || Actor.OwnerActor.Mover.State == ActorMoverState.WorldExitTransitionNoSync) {
        Actor.OwnerActor.petNodeRotDest = 0f;
      }
      else {
        // Turns the node target by 60 to 120 degrees either way, adding to the earlier offset. For
        // example, +90 followed by -70 leaves 20.
        float randomRot = (60f + UnityEngine.Random.value * 60f) * ((UnityEngine.Random.Range(0, 2) == 0) ? -1 : 1);
        Actor.OwnerActor.petNodeRotDest += randomRot;
      }

      Quaternion targetLocalRot = Quaternion.Euler(new Vector3(0, Actor.OwnerActor.transform.localRotation.eulerAngles.y + Actor.OwnerActor.petNodeRotDest, 0));
      // The absolute quaternion dot is the cosine of half the angle between the two rotations.
      // Example: an offset of 0 gives 1, so the distance is -1.5. An offset of 180 gives 0, so it
      // is -1.2. An offset of 90 gives about 0.707, so the random distance from -1.0 to -1.5
      // stays.
      float dot = Mathf.Abs(Quaternion.Dot(targetLocalRot, Actor.OwnerActor.transform.localRotation));
      float distance = ((-0.5f * UnityEngine.Random.value) - 1.0f);

      if (dot >= 0.85f) //extreme ends of the spectrum
      {
        distance = -1.5f;
      }
      else if (dot <= 0.35f) {
        distance = -1.2f;
      }

      // Example: -1.2 becomes -0.84 for a pet that is not the local one.
      if (!Actor.Mover.IsLocalOwnedPet) {
        distance *= .7f;
      }

      Actor.OwnerActor.PetNodes[0].localPosition = new Vector3(0f, 0f, distance);
      // The local pet repositions every 6 to 8 seconds and others every 12 to 14, since the int
      // range excludes the upper bound.
      if (Actor.Mover.IsLocalOwnedPet) {
        _wanderTimer = UnityEngine.Random.Range(6, 9);
      }
      else {
        _wanderTimer = UnityEngine.Random.Range(12, 15);
      }
    }
  }

  /// <summary>
  /// Does nothing beyond 10 units from the local avatar. Within 3 units the pet hops, and otherwise
  /// it uses movement animation. In both cases it turns to face the avatar.
  /// </summary>
  public void Store_Update() {
    if (Avatar_Local.instance == null) {
      return;
    }

    if (Vector3.Distance(transform.position, Avatar_Local.instance.transform.position) > 10.0f) {
      return;
    }

    if (Vector3.Distance(transform.position, Avatar_Local.instance.transform.position) <= 3.0f) {
      Actor.PlayAnim("Action_Hop");
    }
    else {
      Actor.Mesh.IsMovementAnimation = true;
    }

    //Only do y so we dont look up and down at the player
    Quaternion spinTo = Quaternion.LookRotation(Avatar_Local.instance.transform.position - transform.position, transform.TransformDirection(Vector3.up));
    transform.rotation = new Quaternion(0, spinTo.y, 0, spinTo.w);
  }
}
