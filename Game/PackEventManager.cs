/*
 * Routes pack-related network messages from CoreMessageManager to PackManager. Listeners are added
 * in MStart and removed in MOnDestroy. Every handler except pack creation starts a coroutine that
 * first waits in WaitForLevel until loading is over, a non-minigame level is current and
 * PackManager exists. Only then does it call the matching PackManager method, so a message that
 * arrives during loading or a minigame is held rather than dropped. Pack creation is passed on at
 * once.
 */
using System.Collections;
using UnityEngine;

public class PackEventManager : SingletonManagerBase<PackEventManager>
{
#region SingletonManagerBase IMPLEMENTATION
	public override void MStart()
	{
		// Subscribing after base.MStart means no network handler can run before the base startup
		// has finished.
		base.MStart();

		SubscribeEvents();
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		UnsubscribeEvents();
	}
#endregion

#region EVENTS
	/// <summary>
	/// Subscribe to events via CoreMessageManager
	/// </summary>
	private void SubscribeEvents()
	{
		CoreMessageManager.AddListener<PackJoinMessage>("Network.#pj", OnPackJoin, string.Empty);
		// Pack kick is received as a plain Message; every other key has its own message type,
		// which must match what is sent under that key.
		CoreMessageManager.AddListener<Message>("Network.#pk", OnPackKick, string.Empty);
		CoreMessageManager.AddListener<PackCreateMessage>("Network.#pc", OnPackCreate, string.Empty);
		CoreMessageManager.AddListener<PackInviteInfoMessage>("Network.#ii", OnInviteInfo, string.Empty);
		CoreMessageManager.AddListener<PackFeedInfoMessage>("Network.#fi", OnPackFeedInfo, string.Empty);
		CoreMessageManager.AddListener<PackMembersMessage>("Network.#pm", OnPackMembers, string.Empty);
		CoreMessageManager.AddListener<PackFeedListMessage>("Network.#fl", OnPackFeedList, string.Empty);
		CoreMessageManager.AddListener<PackMemberStatusMessage>("Network.#pms", OnPackMemberStatus, string.Empty);
	}

	/// <summary>
	/// Unsubscribe from events via CoreMessageManager
	/// </summary>
	private void UnsubscribeEvents()
	{
		// Each RemoveListener call must match its AddListener exactly in message type, key and
		// handler, or that listener would stay registered after this manager is destroyed.
		CoreMessageManager.RemoveListener<PackJoinMessage>("Network.#pj", OnPackJoin, string.Empty);
		CoreMessageManager.RemoveListener<Message>("Network.#pk", OnPackKick, string.Empty);
		CoreMessageManager.RemoveListener<PackCreateMessage>("Network.#pc", OnPackCreate, string.Empty);
		CoreMessageManager.RemoveListener<PackInviteInfoMessage>("Network.#ii", OnInviteInfo, string.Empty);
		CoreMessageManager.RemoveListener<PackFeedInfoMessage>("Network.#fi", OnPackFeedInfo, string.Empty);
		CoreMessageManager.RemoveListener<PackMembersMessage>("Network.#pm", OnPackMembers, string.Empty);
		CoreMessageManager.RemoveListener<PackFeedListMessage>("Network.#fl", OnPackFeedList, string.Empty);
		CoreMessageManager.RemoveListener<PackMemberStatusMessage>("Network.#pms", OnPackMemberStatus, string.Empty);
	}
#endregion

#region MESSAGE_CALLBACKS
	/// <summary>
	/// Wait for playable level to load
	/// </summary>
	private IEnumerator WaitForLevel()
	{
		// Yields once before testing, so even when every condition already holds, the forwarded
		// call happens no earlier than one frame after the message arrives.
		yield return null;

		// Keeps waiting while loading, while there is no room or level definition, while the level
		// is a minigame, or while PackManager is missing. The routines dereference
		// PackManager.instance only after this loop exits.
		while (CoreLoadingManager.IsLoading || RoomManager.instance == null || RoomManager.instance.CurrentLevelDef == null || RoomManager.instance.CurrentLevelDef.levelType == ELevelType.MINIGAME || PackManager.instance == null)
		{
			yield return null;
		}
	}

	/// <summary>
	/// On network packMemberStatus callback
	/// </summary>
	public void OnPackMemberStatus(PackMemberStatusMessage inMessage)
	{
		// Returns at once; the message reaches PackManager later, after WaitForLevel completes.
		StartCoroutine(OnPackMemberStatusRoutine(inMessage));
	}

	private IEnumerator OnPackMemberStatusRoutine(PackMemberStatusMessage inMessage)
	{
		yield return StartCoroutine(WaitForLevel());

		PackManager.instance.OnPackMemberStatus(inMessage);
	}

	/// <summary>
	/// On network packFeedList callback
	/// </summary>
	public void OnPackFeedList(PackFeedListMessage inMessage)
	{
		StartCoroutine(OnPackFeedListRoutine(inMessage));
	}

	private IEnumerator OnPackFeedListRoutine(PackFeedListMessage inMessage)
	{
		yield return StartCoroutine(WaitForLevel());

		PackManager.instance.OnPackFeedList(inMessage);
	}

	/// <summary>
	/// On network packMembers callback
	/// </summary>
	public void OnPackMembers(PackMembersMessage inMessage)
	{
		StartCoroutine(OnPackMembersRoutine(inMessage));
	}

	private IEnumerator OnPackMembersRoutine(PackMembersMessage inMessage)
	{
		yield return StartCoroutine(WaitForLevel());

		PackManager.instance.OnPackMembers(inMessage);
	}

	/// <summary>
	/// On network packFeedInfo callback
	/// </summary>
	public void OnPackFeedInfo(PackFeedInfoMessage inMessage)
	{
		StartCoroutine(OnPackFeedInfoRoutine(inMessage));
	}

	private IEnumerator OnPackFeedInfoRoutine(PackFeedInfoMessage inMessage)
	{
		yield return StartCoroutine(WaitForLevel());

		PackManager.instance.OnPackFeedInfo(inMessage);
	}

	/// <summary>
	/// On network inviteInfo callback
	/// </summary>
	public void OnInviteInfo(PackInviteInfoMessage inMessage)
	{
		StartCoroutine(OnInviteInfoRoutine(inMessage));
	}

	private IEnumerator OnInviteInfoRoutine(PackInviteInfoMessage inMessage)
	{
		yield return StartCoroutine(WaitForLevel());

		PackManager.instance.OnInviteInfo(inMessage);
	}

	/// <summary>
	/// On network packCreate callback
	/// </summary>
	public void OnPackCreate(PackCreateMessage inMessage)
	{
		// Unlike the other handlers, this forwards immediately without waiting, so
		// PackManager.instance must be present when the message arrives.
		PackManager.instance.OnPackCreate(inMessage);
	}

	/// <summary>
	/// On network packJoin callback
	/// </summary>
	private void OnPackJoin(PackJoinMessage inMessage)
	{
		StartCoroutine(OnPackJoinRoutine(inMessage));
	}

	private IEnumerator OnPackJoinRoutine(PackJoinMessage inMessage)
	{
		yield return StartCoroutine(WaitForLevel());

		PackManager.instance.OnPackJoin(inMessage);
	}

	/// <summary>
	/// On network packKick callback
	/// </summary>
	private void OnPackKick(Message inMessage)
	{
		StartCoroutine(OnPackKickRoutine(inMessage));
	}

	private IEnumerator OnPackKickRoutine(Message inMessage)
	{
		yield return StartCoroutine(WaitForLevel());
	
		PackManager.instance.OnPackKick(inMessage);
	}
#endregion
}
