/*
 * Pops up a grid of recent chat lines from UI_ChatHistory.instance.repostChatList, placed above
 * the button that opened it. Open loads the bundled window and then calls Setup. Setup positions
 * the close sprite and the grid and spawns one button per entry. When the window is opened from a
 * keyboard key, Setup also swaps that key's icon to a close icon until OnClose restores it. When
 * the list is empty, a notice shows and MUpdate closes the window after three seconds.
 */
using System;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_RepostChat : AJPWWindow
{
    /// <summary>
    /// Set in OnOpen and cleared in MOnDestroy, so it is null while no window exists.
    /// </summary>
    public static UI_Window_RepostChat instance;

    public UISprite spriteCloseButton;
    public UIGrid grid;
    public UI_Btn_RepostChat buttonPrefab;
    public GameObject groupNoRecentChats;

    /// <summary>
    /// Countdown in seconds; SpawnButtons sets it to 3 only when there is nothing to show.
    /// </summary>
    private float _autoCloseTimer;
    /// <summary>
    /// Static key whose icon this window changes; OnClose restores the icon and sets this back to
    /// null.
    /// </summary>
    private static KeyboardKeyInfo _keyboardKeyInfo;

    public static void Open(GameObject inOpenButton, int inColumnCount, KeyboardKeyInfo inInfo = null)
    {
        Action<AJPWWindow> onLoaded = (AJPWWindow window) =>
        {
            // The lambda ignores its argument and looks the window up by name.
            UI_Window_RepostChat repostWindow = AJPWWindowManager.GetWindow("UI_Window_RepostChat") as UI_Window_RepostChat;
            repostWindow.Setup(inOpenButton, inColumnCount, inInfo);
        };
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_RepostChat", onLoaded));
    }

    private void Setup(GameObject inOpenButton, int inColumnCount, KeyboardKeyInfo inKeyboardInfo = null)
    {
        // Without a keyboard key, the close sprite is anchored with zero offsets on every side, so
        // it covers the opening button exactly. With a key, the sprite is hidden and the key's
        // icon is changed below.
        if (inKeyboardInfo == null)
        {
            spriteCloseButton.SetAnchor(inOpenButton.transform);
            spriteCloseButton.leftAnchor.absolute = 0;
            spriteCloseButton.rightAnchor.absolute = 0;
            spriteCloseButton.bottomAnchor.absolute = 0;
            spriteCloseButton.topAnchor.absolute = 0;
            spriteCloseButton.ResetAnchors();
        }
        else
        {
            SharedUtils.SetActiveUI(spriteCloseButton.gameObject, false);
        }
        // The grid starts at the button's world position and is then raised by 200 local units.
        Vector3 gridOffset = new Vector3(0f, 200f, 0f);
        grid.transform.position = inOpenButton.transform.position;
        grid.transform.localPosition += gridOffset;
        // Each line of the grid holds at most inColumnCount buttons.
        grid.maxPerLine = inColumnCount;
        SpawnButtons();
        _keyboardKeyInfo = inKeyboardInfo;
        if (_keyboardKeyInfo != null)
        {
            _keyboardKeyInfo.skinIconID = KeyboardSkinID.MenuCloseIcon;
            SingletonManagerBase<KeyboardManager>.instance.ApplyActiveSkin();
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();
        // Counts down only while the list is empty and the timer has not gone below zero. Starting
        // from 3 at 60 frames per second, it reaches zero after about 180 frames and closes the
        // window.
        if (UI_ChatHistory.instance.repostChatList.Count <= 0 && _autoCloseTimer >= 0f)
        {
            _autoCloseTimer -= Time.deltaTime;
            if (_autoCloseTimer <= 0f)
            {
                Close();
            }
        }
    }

    private void SpawnButtons()
    {
        if (UI_ChatHistory.instance.repostChatList.Count > 0)
        {
            // Old children are destroyed before the new buttons are added.
            SharedUtils.DestroyChildren(grid.transform);
            for (int i = 0; i < UI_ChatHistory.instance.repostChatList.Count; i++)
            {
                UI_Btn_RepostChat chatButton = SharedUtils.Instance(buttonPrefab) as UI_Btn_RepostChat;
                chatButton.transform.parent = grid.transform;
                chatButton.transform.localPosition = CoreSharedUtils.Zero;
                chatButton.transform.localRotation = CoreSharedUtils.Identity;
                chatButton.transform.localScale = CoreSharedUtils.One;
                chatButton.Setup(UI_ChatHistory.instance.repostChatList[i]);
                // The delay is (Count - i) * 0.02 seconds. With 5 entries, the first button waits
                // 0.1 s and the last waits 0.02 s, so the buttons animate from the end of the list
                // backwards.
                UIUtils.PlayTweenGroup(chatButton.gameObject, 10, true, true, (UI_ChatHistory.instance.repostChatList.Count - i) * 0.02f, false, -1f, -1f);
            }
        }
        else
        {
            SharedUtils.SetActiveUI(groupNoRecentChats, true);
            _autoCloseTimer = 3f;
        }
        // Runs on both paths, so the grid lays out whatever children it has.
        grid.Reposition();
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        instance = this;
        // Opening this window closes the emote and action windows.
        AJPWWindowManager.CloseWindow("UI_Window_Emotes", true);
        AJPWWindowManager.CloseWindow("UI_Window_Actions", true);
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (_keyboardKeyInfo != null)
        {
            _keyboardKeyInfo.skinIconID = KeyboardSkinID.RepostChat;
            SingletonManagerBase<KeyboardManager>.instance.ApplyActiveSkin();
            _keyboardKeyInfo = null;
        }
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }
}
