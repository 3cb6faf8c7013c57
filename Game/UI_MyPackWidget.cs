/*
 * Serves as a base for widgets that react to pack membership. CheckMyPack does nothing here and is
 * meant to be overridden. It runs once user data exists when checkOnStart is set, after a pack
 * kick or leave, after a successful join once PackManager reports membership, and on level load
 * when checkOnLevelLoad is set. Listeners are added on enable and removed on disable.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_MyPackWidget : ManagedBehaviour {

	private UIWidget _widget;
	public UIWidget  Widget { get { return _widget; } set { _widget = value; } }

	public bool checkOnStart = true;
	public bool checkOnLevelLoad = false;

	public override void MStart() {
		base.MStart();

		// RequireComponent guarantees a UIWidget exists, but it is only fetched here in MStart.
		_widget = GetComponent<UIWidget>();
		StartCoroutine(WaitForUser());
	}

	IEnumerator WaitForUser() {
		// Waits frame by frame, because the user object may not exist yet when the widget starts.
		while(UserInfo.Me.User == null) {
			yield return null;
		}
		if(!checkOnStart) { yield break; }
		if(_widget == null) { yield break; }
		CheckMyPack();
	}

	#region EventHandlers
	public override void MOnEnable() {
		base.MOnEnable();
		CoreMessageManager.AddListener<PackJoinMessage>("Network.#pj", OnPackJoin, string.Empty);
		CoreMessageManager.AddListener("Network.#pk", OnPackKick, string.Empty);
		CoreMessageManager.AddListener("Network.#pl", OnPackLeave, string.Empty);

		// setup in case we need to wait for the pack member data
		if(checkOnLevelLoad) {
			CoreMessageManager.AddListener("LevelLoaded", OnLevelLoaded, string.Empty);
		}
	}

	public override void MOnDisable() {
		base.MOnDisable();
		CoreMessageManager.RemoveListener <PackJoinMessage>("Network.#pj", OnPackJoin);
		CoreMessageManager.RemoveListener("Network.#pk", OnPackKick);
		CoreMessageManager.RemoveListener("Network.#pl", OnPackLeave);

		// The flag is read again here, so the LevelLoaded listener is removed only if
		// checkOnLevelLoad has the same value it had on enable.
		if(checkOnLevelLoad) {
			CoreMessageManager.RemoveListener("LevelLoaded", OnLevelLoaded);
		}
	}
	#endregion

    public virtual void CheckMyPack() { }

    #region NetworkEvents
    void OnPackKick(Message inMessage)
    {
        CheckMyPack();
    }

    void OnPackLeave(Message inMessage)
    {
        CheckMyPack();
    }

    public void OnPackJoin(PackJoinMessage msg)
    {
        if (!msg.Success)
        {
            return;
        }
        // A successful join can arrive before PackManager reports inPack, so the check waits for
        // it.
        StartCoroutine(WaitForPackInitialization());
    }

    IEnumerator WaitForPackInitialization()
    {
        while (!PackManager.inPack)
        {
            yield return null;
        }
        CheckMyPack();
    }

    void OnLevelLoaded(Message inMessage)
    {
        CheckMyPack();
    }

	void OnPackChange(Message inMessage) {
        CheckMyPack();
    }
    #endregion
}
