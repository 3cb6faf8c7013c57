/*
 * Receives den-related network messages through CoreMessageManager and hands each one to
 * DenItemManager or HotSpotManager once that manager is ready. Listeners are added in MStart and
 * removed in MOnDestroy. Each handler starts its own coroutine, which waits until DenItemManager
 * exists and CoreLoadingManager has finished loading, then calls the matching _External method.
 * Hotspot messages also wait for HotSpotManager. A message that arrives during loading is
 * therefore delivered later instead of being dropped.
 */
using System.Collections;

public class DenEventManager : SingletonManagerBase<DenEventManager>
{
  public override void MStart()
  {
    base.MStart();

    SubscribeEvents();
  }

  public override void MOnDestroy()
  {
    base.MOnDestroy();

    // Removing the listeners stops message callbacks from reaching this destroyed component.
    UnsubscribeEvents();
  }

  private void OnDenState(DenStateMessage inMsg)
  {
    StartCoroutine(SendMessageToDenItemManager(inMsg));
  }

  private void OnHotspotState(DenHotspotStateMessage inMsg)
  {
    StartCoroutine(SendMessageToHotSpotManager(inMsg));
  }
  private void OnDenStateError(DenStateErrorMessage inMsg)
  {
    StartCoroutine(SendMessageOnDenStateError(inMsg));
  }

  private void OnDenAudioSwitched(DenAudioSwitchMessage inMsg)
  {
    StartCoroutine(SendAudioSwitchedToDenItemManager(inMsg));
  }

  private void OnDenAssignedPets(DenAssignedPetsMessage inMsg)
  {
    StartCoroutine(SendAssignedPetsToDenItemManager(inMsg));
  }

  private IEnumerator WaitForDenItemManager()
  {
    // This first yield delays delivery by at least one frame, even when the manager already exists
    // and nothing is loading.
    yield return null;
    // The loop continues while either condition holds. Delivery needs the instance to be present
    // and loading to be over.
    while (DenItemManager.instance == null || CoreLoadingManager.IsLoading)
    {
      yield return null;
    }
  }

  private IEnumerator WaitForHotSpotManager()
  {
    while (HotSpotManager.instance == null)
    {
      yield return null;
    }
  }

  private IEnumerator SendMessageOnDenStateError(DenStateErrorMessage inMsg)
  {
    yield return StartCoroutine(WaitForDenItemManager());

    DenItemManager.instance.OnDenStateError_External(inMsg);
  }

  private IEnumerator SendMessageToHotSpotManager(DenHotspotStateMessage inMsg)
  {
    // Hotspot messages first go through the same manager and loading wait as the other messages.
    // Only after that do they wait for HotSpotManager.
    yield return StartCoroutine(WaitForDenItemManager());
    yield return StartCoroutine(WaitForHotSpotManager());

    HotSpotManager.instance.OnHotSpotState_External(inMsg);
  }

  private IEnumerator SendMessageToDenItemManager(DenStateMessage inMsg)
  {
    yield return StartCoroutine(WaitForDenItemManager());

    DenItemManager.instance.OnDenState_External(inMsg);
  }

  private IEnumerator SendAudioSwitchedToDenItemManager(DenAudioSwitchMessage inMsg)
  {
    yield return StartCoroutine(WaitForDenItemManager());

    DenItemManager.instance.OnDenAudioSwitched_External(inMsg);
  }

  private IEnumerator SendAssignedPetsToDenItemManager(DenAssignedPetsMessage inMsg)
  {
    yield return StartCoroutine(WaitForDenItemManager());

    DenItemManager.instance.OnDenAssignedPets_External(inMsg);
  }

  private void SubscribeEvents()
  {
    // Each key and type pair here must match its RemoveListener call exactly, or that listener
    // stays registered after destroy.
    CoreMessageManager.AddListener<DenHotspotStateMessage>("Network.dos", OnHotspotState);
    CoreMessageManager.AddListener<DenStateMessage>("Network.ds", OnDenState);
    CoreMessageManager.AddListener<DenAudioSwitchMessage>("Network.dms", OnDenAudioSwitched);
    CoreMessageManager.AddListener<DenAssignedPetsMessage>("Network.dpa", OnDenAssignedPets);
    CoreMessageManager.AddListener<DenStateErrorMessage>("Network.dsERR", OnDenStateError);
  }

  private void UnsubscribeEvents()
  {
    CoreMessageManager.RemoveListener<DenHotspotStateMessage>("Network.dos", OnHotspotState);
    CoreMessageManager.RemoveListener<DenStateMessage>("Network.ds", OnDenState);
    CoreMessageManager.RemoveListener<DenAudioSwitchMessage>("Network.dms", OnDenAudioSwitched);
    CoreMessageManager.RemoveListener<DenAssignedPetsMessage>("Network.dpa", OnDenAssignedPets);
    CoreMessageManager.RemoveListener<DenStateErrorMessage>("Network.dsERR", OnDenStateError);
  }
}
