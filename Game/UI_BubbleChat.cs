/*
 * Builds and switches a pool of chat-bubble buttons for either chat or jag phrases. MAwake runs
 * Build once, creating a category bubble and hidden phrase bubbles for each category. The bubbles
 * are stored in a dictionary keyed by category index, with -1 for the category row and -2 for
 * reposts. SetCategory moves one list from inactiveParent into the category grid or the chat grid.
 * In chat mode, every enable rebuilds the repost category from chat history.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_BubbleChat : ManagedBehaviour
{
  [Serializable]
  public enum BubbleButtonType
  {
    Chat,
    Jag,
    ChatCategory,
    JagCategory,
    Repost
  }

  /// <summary>
  /// Chat selects the chat phrase set; every other value selects the jag set.
  /// </summary>
  public UI_BubbleChat.BubbleButtonType buttonType;

  public UI_Btn_ChatBubble buttonPrefab;

  [FormerlySerializedAs("grid1")]
  public UIGrid categoryGrid;

  [FormerlySerializedAs("grid2")]
  public UIGrid chatGrid;

  /// <summary>
  /// Parent for hidden bubbles; a bubble goes here whenever it is not shown in a grid.
  /// </summary>
  public Transform inactiveParent;

  public UnityEvent onSetCategory;

  /// <summary>
  /// Stored so that repositioning the chat grid changes only its Y, never its X.
  /// </summary>
  private float _originalChatGridX;

  /// <summary>
  /// Refers to the same list object held in chatBubblesListDict, not a copy.
  /// </summary>
  public List<UI_Btn_ChatBubble> currentChatBubblesList { get; private set; }

  /// <summary>
  /// Key -1 holds the category bubbles, -2 the repost bubbles, and 0..CategoryCount-1 each
  /// category's phrase bubbles.
  /// </summary>
  public Dictionary<int, List<UI_Btn_ChatBubble>> chatBubblesListDict { get; private set; }

  public bool isBuilt { get; private set; }

  public override void MAwake()
  {
    base.MAwake();
    this.currentChatBubblesList = new List<UI_Btn_ChatBubble>();
    this.chatBubblesListDict = new Dictionary<int, List<UI_Btn_ChatBubble>>();
    this._originalChatGridX = this.chatGrid.transform.localPosition.x;
    this.Build();
  }

  public override void MOnEnable()
  {
    base.MOnEnable();
    // The dictionary is only non-empty after Build, so this guards the repost rebuild.
    if (this.chatBubblesListDict.Count > 0 && this.currentChatBubblesList != null)
    {
      this.BuildRepostCategory();
    }
  }

  public void Build()
  {
    BubbleChat.BubbleChatMode chatMode = (this.buttonType != UI_BubbleChat.BubbleButtonType.Chat) ? BubbleChat.Jag : BubbleChat.Chat;
    List<UI_Btn_ChatBubble> categoryBubbles = new List<UI_Btn_ChatBubble>();
    this.isBuilt = true;
    for (int i = 0; i < chatMode.CategoryCount; i++)
    {
      List<UI_Btn_ChatBubble> bubbles = new List<UI_Btn_ChatBubble>();
      string[] categoryDefIds = chatMode.GetCategoryDefIds(i);
      // Element 0 of each category is the category's own label and the rest are phrases, so every
      // category array must have at least one entry.
      string firstDefId = categoryDefIds[0];
      bool prefixBubble = firstDefId.Length > 3 && firstDefId.Substring(firstDefId.Length - 3) == "...";
      UI_Btn_ChatBubble categoryBubble = SharedUtils.Instance(this.buttonPrefab) as UI_Btn_ChatBubble;
      // A category bubble gets category -1 and ID i; its phrase bubbles below get category i and
      // IDs from 1 upward.
      categoryBubble.Setup(categoryDefIds[0], -1, i, this, false, (this.buttonType != UI_BubbleChat.BubbleButtonType.Chat) ? UI_BubbleChat.BubbleButtonType.JagCategory : UI_BubbleChat.BubbleButtonType.ChatCategory, ChatType.Safe);
      categoryBubbles.Add(categoryBubble);
      for (int j = 1; j < categoryDefIds.Length; j++)
      {
        UI_Btn_ChatBubble chatBubble = SharedUtils.Instance(this.buttonPrefab) as UI_Btn_ChatBubble;
        chatBubble.Setup(categoryDefIds[j], i, j, this, prefixBubble, this.buttonType, ChatType.Safe);
        SharedUtils.SetActiveUI(chatBubble.gameObject, false);
        bubbles.Add(chatBubble);
      }
      this.AddBubbleList(i, bubbles);
    }
    this.AddBubbleList(-1, categoryBubbles);
    this.BuildRepostCategory();
  }

  private void BuildRepostCategory()
  {
    // Repost bubbles exist only in Chat mode and only while the history holds at least one repost.
    if (UI_ChatHistory.instance.repostChatList.Count <= 0 || this.buttonType != UI_BubbleChat.BubbleButtonType.Chat)
    {
      return;
    }
    List<UI_Btn_ChatBubble> categoryBubbles;
    this.chatBubblesListDict.TryGetValue(-1, out categoryBubbles);
    UI_Btn_ChatBubble repostCategoryBubble = null;
    // A last category bubble with ID -2 means the repost category was added on an earlier call and
    // is reused. Otherwise it is created and appended, which changes the -1 list in place.
    if (categoryBubbles[categoryBubbles.Count - 1].ID != -2)
    {
      repostCategoryBubble = SharedUtils.Instance(this.buttonPrefab) as UI_Btn_ChatBubble;
      repostCategoryBubble.Setup("32063", -1, -2, this, false, UI_BubbleChat.BubbleButtonType.ChatCategory, ChatType.Safe);
      repostCategoryBubble.transform.parent = this.inactiveParent;
      repostCategoryBubble.transform.localPosition = CoreSharedUtils.Zero;
      repostCategoryBubble.transform.localScale = CoreSharedUtils.One;
      repostCategoryBubble.transform.localRotation = CoreSharedUtils.Identity;
      SharedUtils.SetActiveUI(repostCategoryBubble.gameObject, false);
      categoryBubbles.Add(repostCategoryBubble);
    }
    else
    {
      repostCategoryBubble = categoryBubbles[categoryBubbles.Count - 1];
    }
    List<UI_Btn_ChatBubble> repostBubbles;
    if (this.chatBubblesListDict.TryGetValue(-2, out repostBubbles))
    {
      for (int i = 1; i < repostBubbles.Count; i++)
      {
        UnityEngine.Object.Destroy(repostBubbles[i].gameObject);
      }
      // The old -2 entry is removed so that AddBubbleList can add it again without a duplicate-key
      // error.
      repostBubbles.Clear();
      this.chatBubblesListDict.Remove(-2);
    }
    else
    {
      repostBubbles = new List<UI_Btn_ChatBubble>();
    }
    for (int j = 0; j < UI_ChatHistory.instance.repostChatList.Count; j++)
    {
      UI_Btn_ChatBubble repostBubble = SharedUtils.Instance(this.buttonPrefab) as UI_Btn_ChatBubble;
      // IDs start at 1, so three reposts get IDs 1, 2 and 3 under category -2.
      repostBubble.Setup(UI_ChatHistory.instance.repostChatList[j].message, -2, j + 1, this, false, UI_BubbleChat.BubbleButtonType.Repost, UI_ChatHistory.instance.repostChatList[j].chatType);
      SharedUtils.SetActiveUI(repostBubble.gameObject, false);
      repostBubbles.Add(repostBubble);
    }
    this.AddBubbleList(-2, repostBubbles);
    // After the rebuild, the view returns to the category row.
    this.SetCategory(-1, null);
  }

  private void AddBubbleList(int inCategory, List<UI_Btn_ChatBubble> inBubbleList)
  {
    foreach (UI_Btn_ChatBubble bubble in inBubbleList)
    {
      bubble.transform.parent = this.inactiveParent;
      bubble.transform.localPosition = CoreSharedUtils.Zero;
      bubble.transform.localScale = CoreSharedUtils.One;
      bubble.transform.localRotation = CoreSharedUtils.Identity;
      SharedUtils.SetActiveUI(bubble.gameObject, false);
    }
    // Dictionary.Add throws if the key already exists, so each category key can be added only once
    // unless it is removed first.
    this.chatBubblesListDict.Add(inCategory, inBubbleList);
  }

  public void SetCategory(int inCategory, UI_Btn_ChatBubble inCategoryBubble = null)
  {
    this.ClearCategory();
    List<UI_Btn_ChatBubble> bubbles;
    // If the category is unknown, the previous current list is shown again.
    if (this.chatBubblesListDict.TryGetValue(inCategory, out bubbles))
    {
      this.currentChatBubblesList = bubbles;
    }
    foreach (UI_Btn_ChatBubble bubble in this.currentChatBubblesList)
    {
      if (inCategory == -1)
      {
        bubble.transform.parent = this.categoryGrid.transform;
      }
      else
      {
        bubble.transform.parent = this.chatGrid.transform;
      }
      bubble.transform.localPosition = CoreSharedUtils.Zero;
      bubble.transform.localScale = CoreSharedUtils.One;
      bubble.transform.localRotation = CoreSharedUtils.Identity;
      SharedUtils.SetActiveUI(bubble.gameObject, true);
    }
    float categoryY = 0f;
    if (inCategory == -1)
    {
      this.categoryGrid.Reposition();
    }
    else
    {
      float cellHeight = this.chatGrid.cellHeight;
      // Example: cellHeight 40 with 5 bubbles gives 200. A category bubble at local Y 150 is
      // lower, so the grid is bottom-pivoted at Y 0. At Y 250 the grid is top-pivoted at Y 250,
      // hanging from the bubble's height.
      float gridHeight = cellHeight * (float)this.currentChatBubblesList.Count;
      if (inCategoryBubble != null)
      {
        categoryY = inCategoryBubble.transform.localPosition.y;
      }
      bool gridTallerThanCategory = gridHeight > categoryY;
      if (gridTallerThanCategory)
      {
        this.chatGrid.transform.localPosition = new Vector3(this._originalChatGridX, 0f, 0f);
        this.chatGrid.pivot = UIWidget.Pivot.Bottom;
      }
      else
      {
        this.chatGrid.pivot = UIWidget.Pivot.Top;
        this.chatGrid.transform.localPosition = new Vector3(this._originalChatGridX, categoryY, 0f);
      }
      this.chatGrid.Reposition();
    }
    // Any highlight left over from the previous view is cleared.
    this.DeselectAll();
  }

  public void ClearCategory()
  {
    foreach (UI_Btn_ChatBubble bubble in this.currentChatBubblesList)
    {
      // Only bubbles whose groupSubmit is active go back to inactiveParent; the others stay in
      // their grid.
      if (bubble.groupSubmit.activeSelf)
      {
        bubble.transform.parent = this.inactiveParent;
        bubble.transform.localPosition = CoreSharedUtils.Zero;
        bubble.transform.localScale = CoreSharedUtils.One;
        bubble.transform.localRotation = CoreSharedUtils.Identity;
        SharedUtils.SetActiveUI(bubble.gameObject, false);
      }
    }
  }

  /// <summary>
  /// Destroys every pooled bubble and empties both the current list and the dictionary.
  /// </summary>
  private void ClearAll()
  {
    foreach (KeyValuePair<int, List<UI_Btn_ChatBubble>> entry in this.chatBubblesListDict)
    {
      foreach (UI_Btn_ChatBubble bubble in entry.Value)
      {
        UnityEngine.Object.Destroy(bubble.gameObject);
      }
    }
    this.currentChatBubblesList.Clear();
    this.chatBubblesListDict.Clear();
  }

  public void DeselectAll()
  {
    foreach (KeyValuePair<int, List<UI_Btn_ChatBubble>> entry in this.chatBubblesListDict)
    {
      foreach (UI_Btn_ChatBubble bubble in entry.Value)
      {
        // SetSelected(false) is called only on bubbles whose selected group is currently shown.
        if (bubble.groupSelected.activeSelf)
        {
          bubble.SetSelected(false);
        }
      }
    }
  }
}
