using System.Collections.Generic;

/// <summary>
/// The canned (bubble) phrases, in categories, for world chat and for mail (Jag). Each mode reads
/// one list of the List chart whose refs are the category lists; a category list's refs are the
/// category's name (entry 0) and its phrases (entries 1..n), all localization def IDs, as the
/// bubble-chat window reads them. A phrase is
/// sent as its localization def ID, so every player reads it in their own language.
/// </summary>
public static class BubbleChat
{
	/// <summary>The list of bubble-chat category lists (the bubble-chat window reads the same one).</summary>
	public const string CHAT_CATEGORIES_LIST = "29413";
	/// <summary>Mail phrases: no list of their own is named by the code, so mail uses the chat set.</summary>
	public const string JAG_CATEGORIES_LIST = "29413";

	public static BubbleChatMode Chat { get; private set; }
	public static BubbleChatMode Jag { get; private set; }

	static BubbleChat()
	{
		Chat = new BubbleChatMode(CHAT_CATEGORIES_LIST);
		Jag = new BubbleChatMode(JAG_CATEGORIES_LIST);
	}

	/// <summary>
	/// Reloads both phrase sets (the chart may have changed since the last start).
	/// </summary>
	public static void Init()
	{
		Chat = new BubbleChatMode(CHAT_CATEGORIES_LIST);
		Jag = new BubbleChatMode(JAG_CATEGORIES_LIST);
	}

	public class BubbleChatMode
	{
		private readonly string _listDefID;
		private List<string[]> _categories;

		public BubbleChatMode(string inListDefID)
		{
			_listDefID = inListDefID;
		}

		private List<string[]> Categories
		{
			get
			{
				if (_categories == null)
				{
					_categories = new List<string[]>();
					ListDef list = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID(_listDefID, true);
					if (list != null)
					{
						for (int i = 0; i < list.refs.Count; i++)
						{
							ListDef category = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID(list.refs[i], true);
							if (category == null)
							{
								continue;
							}
							_categories.Add(category.refs.ToArray());
						}
					}
				}
				return _categories;
			}
		}

		public int CategoryCount
		{
			get { return Categories.Count; }
		}

		/// <summary>
		/// The category's own name (entry 0) and its phrases (entries 1..n).
		/// </summary>
		public string[] GetCategoryDefIds(int inCategory)
		{
			return Categories[inCategory];
		}

		/// <summary>
		/// The localization def ID of a phrase; category -1 names a category itself (by its index
		/// in inID). Null when there is no such phrase.
		/// </summary>
		public string GetLocalizationDefId(int inCategory, int inID)
		{
			if (inCategory < 0)
			{
				return inID >= 0 && inID < Categories.Count ? Categories[inID][0] : null;
			}
			if (inCategory >= Categories.Count)
			{
				return null;
			}
			string[] ids = Categories[inCategory];
			return inID >= 0 && inID < ids.Length ? ids[inID] : null;
		}

		public string GetString(int inCategory, int inID)
		{
			string defID = GetLocalizationDefId(inCategory, inID);
			return defID == null ? string.Empty : LocalizationChartData.GetString(defID);
		}

		/// <summary>
		/// The text of a phrase as stored in a message: a localization def ID, or the old
		/// "category,phrase" form; any other text is shown as it is.
		/// </summary>
		public string GetString(string inMessage)
		{
			if (string.IsNullOrEmpty(inMessage))
			{
				return string.Empty;
			}
			string[] parts = inMessage.Split(',');
			int category;
			int id;
			if (parts.Length == 2 && int.TryParse(parts[0], out category) && int.TryParse(parts[1], out id))
			{
				return GetString(category, id);
			}
			if (int.TryParse(inMessage, out id))
			{
				return LocalizationChartData.GetString(inMessage);
			}
			return inMessage;
		}
	}
}
