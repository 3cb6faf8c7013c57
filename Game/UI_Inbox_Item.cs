using UnityEngine;
using System;
using System.Collections;
using FENSANOR.Core;
using FENSANOR.NGUI;
using DG.Tweening;


/// <summary>
/// Class to define an inbox item in the inbox window.
/// </summary>
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Inbox_Item : ManagedBehaviour
{
    /// <summary>
    /// Public properties
    /// </summary>
    public UI_PageSystemItem pageSystemItem { get; private set; }           // Save off the page system item
    public JagInfo jagInfo { get; private set; }                            // Returns the associated JagInfo for this

    // Local storage
    private UI_Inbox  _messageWindow;           // Saving off the message window
    
    /// <summary>
    /// Public variables
    /// </summary>
    public Color unreadMessageColor;            // Color of unread message BG sprite
    public Color selectedMessageColor;          // Color of selected message BG sprite
    public Color unselectedMessageColor;        // Color of uneselected message BG sprite
    public Color nameLabelSelectedColor;        // Color of selected message FROM label text
    public Color nameLabelUnselectedColor;      // Color of selected message FROM label text
    public Color nameLabelUnreadColor;          // Color of unread message FROM label text
    public GameObject newMailIcon;              // Object to enable/disable when message is added/read
    public UILabel labelMessageFrom;            // Label for the user this message is from
    public UILabel labelMessageDate;            // Label for when this message was sent
    public UILabel labelMessagePreview;         // Label for the message preview section
    public UISprite spriteBG;                   // Sprite of background that will change colors
    public UITexture textureIcon;               // Texture for icon
    public UIWidget btnWidget;                  // Button widget

    /// <summary>
    /// Used only once to force opengl to update the scroll bar correctly
    /// </summary>
    public override void MStart()
    {
        base.MStart();
        SharedUtils.SetActiveUI(gameObject, false);
        SharedUtils.SetActiveUI(gameObject, true);
    }

    /// <summary>
    /// This is opened from the Pausemenu PageSystem
    /// </summary>
    public void Setup(JagInfo inJagInfo, UI_PageSystemItem inPageSystemItem)
    {
        if (inJagInfo == null)
        {
            return;
        }
        jagInfo = inJagInfo;
        pageSystemItem = inPageSystemItem;
        UI_Inbox mwindow = pageSystemItem.pageSystemPage.pageSystemInfo.inboxWindow;
        _messageWindow = mwindow;

        SharedSetup();
    }
    
    /// <summary>
    /// This is called from the actual inbox window.
    /// </summary>
    public void Setup(Transform parent, UIScrollView inboxScroll, JagInfo jInfo, UI_Inbox inMessageWindow)
    {
        transform.SetParent(parent);
        gameObject.layer = parent.gameObject.layer;
        transform.localPosition = CoreSharedUtils.Zero;
        transform.localScale = CoreSharedUtils.One;
        transform.localRotation = CoreSharedUtils.Identity;

        btnWidget.leftAnchor.target = inboxScroll.transform;
        btnWidget.leftAnchor.absolute = 0;
        btnWidget.rightAnchor.target = inboxScroll.transform;
        btnWidget.rightAnchor.absolute = 0;

        _messageWindow = inMessageWindow;
        jagInfo = jInfo;
 
        SharedSetup();
    }

    private void SharedSetup()
    {
        // The sender's UserInfo is used when it is known. Otherwise the display name is built from
        // the raw sender name and its status.
        UserInfo uInfo = UserInfo.GetByUserName(jagInfo.SenderUserName);

        string dName;
        if (uInfo != null)
        {
            dName = uInfo.GetUserName(true);
        }
        else
        {
            dName = SharedUtils.GetDisplayUserName(jagInfo.SenderUserName, jagInfo.UserNameStatus);
        }

        labelMessageFrom.text = dName;
        labelMessageDate.text = jagInfo.SentTs.ToString();
        labelMessagePreview.text = jagInfo.MessageText;

        // higher jag ids get lower names, so that newer
        // messages are sorted first in the list.
        int adjust = 10000 - jagInfo.MessageID;
        // Worked example: MessageID 42 gives adjust 9958 and name "9958-42", and MessageID 43
        // gives "9957-43", so newer messages sort first by name. Once MessageID passes 10000,
        // adjust goes negative and the order no longer holds.
        name = adjust.ToString("000") + "-" + jagInfo.MessageID.ToString();

        // Mark this either read or unread
        if (jagInfo.IsRead)
        {
            MarkRead();
        }
        else
        {
            MarkUnread();
        }

        // BUDDY messages replace the preview text set above with a localized string, so this must
        // run after that assignment.
        if (jagInfo.Type == JagInfo.JagMessageType.BUDDY)
        {
            GCR.instance.StartCoroutine(SetIconTexture("18990"));
            labelMessagePreview.text = LocalizationChartData.GetString("17521");
        }
        else
        {
            GCR.instance.StartCoroutine(SetIconTexture("18989"));
        }
    }


    /// <summary>
    /// Waits for the inbox singleton and its preset icons, then applies the texture. Any other
    /// image def is loaded through the object cache, and myTex stays null if the def is not found.
    /// </summary>
    public IEnumerator SetIconTexture(string inImageDef)
    {
        // wait for someone to initialize or destroy
        // because this is a GCR Coroutine, everything will be paused unless we wait
        // for someone else to break us out.
        while (UI_Inbox.instance == null)
        {
            // Unity's overloaded null check is true once this component is destroyed. Without it,
            // the loop would spin forever on a destroyed item.
            if (this == null)
            {
                yield break;
            }

            yield return null;
        }

        Texture2D myTex = null;

        // No image def, default set
        if (inImageDef == "18989")
        {
            //instance is initialized, but the screen has not popped onto the screen yet
            //thus when loading a new jag, let this loop and wait for the window
            //to download and popup on the cam
            while (UI_Inbox.instance.nonBuddyIcon == null)
            {
                yield return null;
            }
            myTex = UI_Inbox.instance.nonBuddyIcon;
        }
        else if (inImageDef == "18991")
        {
            while (UI_Inbox.instance.buddyIcon == null)
            {
                yield return null;
            }
            myTex = UI_Inbox.instance.buddyIcon;
        }
        else if (inImageDef == "18990")
        {
            while (UI_Inbox.instance.buddyRequestIcon == null)
            {
                yield return null;
            }
            myTex = UI_Inbox.instance.buddyRequestIcon;
        }
        else
        {
            ImageDef sid = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(inImageDef, true);
            if (sid != null)
            {
                yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(sid.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate (Texture2D loadedTexture)
                {
                    myTex = loadedTexture;
                }, AssetQualityLevel.None, string.Empty));
            }
        }
        // The texture reference is cleared in MOnDestroy, so a destroyed item stops here instead
        // of touching the widget.
        if (textureIcon == null)
        {
            yield break;
        }
        textureIcon.mainTexture = myTex;

        // MakePixelPerfect sets the native size, then the width is fixed at 160 and the height
        // follows the texture's aspect ratio.
        textureIcon.MakePixelPerfect();
        textureIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        textureIcon.width = 160;
    }

    /// <summary>
    /// Release the texture reference on destroy
    /// </summary>
    public override void MOnDestroy() 
    {
        base.MOnDestroy();
        textureIcon = null;
    }

    // Callback for clicking on this message item
    public void OnClick()
    {
        // Outside bulk delete, a click reads and opens the message. In bulk delete mode it only
        // toggles the deletion mark.
        if (!_messageWindow.BulkDeleteMode)
        {
            MarkRead();
            MarkSelected();

            // Call the update the message window with the new message content
            _messageWindow.UpdateMessage(this);
        }
        else
        {
            
            if (_selectedForDeletion)
            {
                MarkUnselected();
            }
            else
            {
                MarkSelected();
            }
        }
    }

    /// <summary>
    /// Mark this as read
    /// </summary>
    public void MarkRead()
    {
        // The read request is sent only on the unread-to-read transition, so repeated clicks do
        // not resend it.
        if (jagInfo != null && jagInfo.IsRead == false)
        {
            jagInfo.IsRead = true;
            JagXtHandler.RequestJagRead(jagInfo.MessageID);
        }

        spriteBG.color = unselectedMessageColor;
        labelMessageFrom.color = nameLabelUnselectedColor;
        SharedUtils.SetActiveUI(newMailIcon, false);
    }

    /// <summary>
    /// Mark this as unread
    /// </summary>
    public void MarkUnread()
    {
        spriteBG.color = unreadMessageColor;
        labelMessageFrom.color = nameLabelUnreadColor;
        SharedUtils.SetActiveUI(newMailIcon, true);
    }

    bool _selectedForDeletion;

    /// <summary>
    /// Called when the user selects a message. When the user selects another 
    /// message, this gets called to mark it so.
    /// </summary>
    public void MarkSelected()
    {
        if(!_messageWindow.BulkDeleteMode)
        {
            // Assumes selectedInboxItem is already set. This is also called when this item is
            // itself the current selection, in which case it is unmarked first and then re-marked
            // below.
            _messageWindow.selectedInboxItem.MarkUnselected();

            if (jagInfo.IsRead == false)
                JagXtHandler.RequestJagRead(jagInfo.MessageID);

            _messageWindow.selectedInboxItem = this;
        }
        else
        {
            // The guard keeps a second select from reporting the same item to the window twice.
            if (!_selectedForDeletion)
            {
                _messageWindow.OnBulkDeletionSelection(this);
                _selectedForDeletion = true;
            }
        }

        labelMessageFrom.color = nameLabelSelectedColor;
        spriteBG.color = selectedMessageColor;
    }

    public void MarkUnselected()
    {
        // Outside bulk delete mode, this only restores the colors. The window is told only when
        // deletion state changes.
        spriteBG.color = unselectedMessageColor;
        labelMessageFrom.color = nameLabelUnselectedColor;

        if (_messageWindow.BulkDeleteMode)
        {
            _messageWindow.OnBulkDeletionDeselection(this);
            _selectedForDeletion = false;
        }
    }
}
