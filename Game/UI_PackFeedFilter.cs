/*
 * Switches the pack feed list between chat entries and all other entries by activating or
 * deactivating the UI_Btn_PackChat children. It highlights the matching filter button and shows an
 * empty-state group when nothing matches. The default filter is applied once, on the first update
 * after the parent UI_Window_Packs reports that its feed has spawned. While the component is
 * enabled, an incoming feed message of the current kind hides the empty-state group.
 */
using DG.Tweening;
using UnityEngine;
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_PackFeedFilter : ManagedBehaviour
{
    public enum Type
    {
        NONE,
        CHAT,
        NOTIFICATIONS
    }

    public Transform transformFilterButtonsParent;

    public Type defaultType;

    public Type currentType;

    public GameObject groupNoitemsNotifications;

    public GameObject groupNoItemsChat;

    private UI_Btn_PackFeedFilter[] _filterButtons;

    private UI_Window_Packs _windowPacks;

    private bool _initialized;

    public override void MAwake()
    {
        base.MAwake();
        _windowPacks = GetComponentInParent<UI_Window_Packs>();
        // Filter buttons are gathered once here, so only buttons present at MAwake are highlighted
        // by Filter.
        _filterButtons = transformFilterButtonsParent.GetComponentsInChildren<UI_Btn_PackFeedFilter>();
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        CoreMessageManager.AddListener<PackFeedInfoMessage>("PackFeedInfo", OnPackFeedInfo, string.Empty);
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        CoreMessageManager.RemoveListener<PackFeedInfoMessage>("PackFeedInfo", OnPackFeedInfo, string.Empty);
    }

    public override void MUpdate()
    {
        base.MUpdate();
        // Waiting for feedSpawned ensures the chat items exist before filtering, and _initialized
        // limits this to one call per component lifetime.
        if (!(_windowPacks == null) && _windowPacks.feedSpawned && !_initialized)
        {
            Filter(defaultType);
            _initialized = true;
        }
    }

    public void Filter(Type inType)
    {
        SharedUtils.SetActiveUI(groupNoItemsChat, false);
        SharedUtils.SetActiveUI(groupNoitemsNotifications, false);
        bool hasChat = false;
        bool hasNotifications = false;
        // Inactive children are included so that items hidden by an earlier filter can be shown
        // again.
        UI_Btn_PackChat[] chatButtons = GetComponentsInChildren<UI_Btn_PackChat>(true);
        foreach (UI_Btn_PackChat chatButton in chatButtons)
        {
            // Any type other than CHAT, including NONE, shows the non-chat entries. Example: for
            // entries chat, invite, chat, CHAT shows two and hides one, and hasChat stays true
            // once it is set.
            if (inType == Type.CHAT)
            {
                if (!hasChat)
                {
                    hasChat = chatButton.info.feedType == "packChat";
                }
                SharedUtils.SetActiveUI(chatButton.gameObject, chatButton.info.feedType == "packChat");
            }
            else
            {
                if (!hasNotifications)
                {
                    hasNotifications = chatButton.info.feedType != "packChat";
                }
                SharedUtils.SetActiveUI(chatButton.gameObject, chatButton.info.feedType != "packChat");
            }
        }
        foreach (UI_Btn_PackFeedFilter filterButton in _filterButtons)
        {
            filterButton.SetSelected(filterButton.type == inType);
        }
        // Both empty-state groups were hidden at the start, and only the one for the chosen filter
        // can reappear.
        SharedUtils.SetActiveUI(groupNoItemsChat, !hasChat && inType == Type.CHAT);
        SharedUtils.SetActiveUI(groupNoitemsNotifications, !hasNotifications && inType == Type.NOTIFICATIONS);
        _windowPacks.RefreshView(true);
        // currentType is set last; OnPackFeedInfo reads it to decide which empty-state group a new
        // entry clears.
        currentType = inType;
    }

    private void OnPackFeedInfo(PackFeedInfoMessage msg)
    {
        // This only hides empty-state groups and does not filter the new entry itself; with NONE
        // nothing changes.
        switch (currentType)
        {
            case Type.CHAT:
                if (msg.feed.feedType == "packChat")
                {
                    SharedUtils.SetActiveUI(groupNoItemsChat, false);
                }
                break;
            case Type.NOTIFICATIONS:
                if (msg.feed.feedType != "packChat")
                {
                    SharedUtils.SetActiveUI(groupNoitemsNotifications, false);
                }
                break;
        }
    }
}
