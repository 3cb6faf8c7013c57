/*
 * Drives one row of a buddy list: when started, it stretches the row across its panel, and it
 * fills in a player's name, level, status icons and colors from either a BuddyInfo or a bare
 * UserInfo. SetBuddyInfo and SetUserInfo are the two entry points. Each stores the data, calls
 * UpdateUserName, toggles the nearby and blocked icons, then applies a color set through SetColor
 * and a label layout through SetIcon. The status it decides is kept in statusIndicator for other
 * code to read.
 */
using UnityEngine;

[ManagedBehaviourManager("CALRELIAWindowManager")]
public class UI_Buddy : ManagedBehaviour
{
	/// <summary>
	/// Three colors that SetColor applies together, to the background sprite, the foreground sprite
	/// and the name label.
	/// </summary>
	[System.Serializable]
	public class BuddyRowColor
	{
		public Color	colorBG;
		public Color	colorFG;
		public Color	colorLabel;
	}
	
	public enum RowSelectAction
	{
		BUDDYCARD,
		COMPOSE,
	}
	
	public enum BuddyStatusIndicator
	{
		Online,
		Offline,
		Nearby,
		Blocked
	}
	
	[SerializeField] private UILabel				_name;
	[SerializeField] private GameObject				_blockedIcon;
	[SerializeField] private RectOffset				_margin;
	
	[Header("Colors")]
	public BuddyRowColor							colorOffline;
	public BuddyRowColor							colorOnline;
	public BuddyRowColor							colorNearby;
	public BuddyRowColor							colorBlocked;
	
	[Header("Sprites")]
	public UISprite									spriteBG;
	public UISprite									spriteFG;
	public UISprite									spriteNearby;
	
	[Header("Groups")]
	public GameObject								groupHighlight;
	public UILabel									labelLevel;
	
	public BuddyInfo								buddyInfo	{ get; private set; }
	public UserInfo									userInfo	{ get; private set; }
	public RowSelectAction							mode		{ get; set; }
	public BuddyStatusIndicator						statusIndicator { get; private set; }
		
	/// <summary>
	/// Only SetBuddyInfo sets this; SetUserInfo leaves it unchanged.
	/// </summary>
	bool											_isBlocked;

	/// <summary>
	/// Label positions used by SetIcon; the icon layout starts 65 units further right than the
	/// plain one.
	/// </summary>
	Vector3											labelPositionNoIcon = new Vector3(-360, 0, 0);
	Vector3											labelPositionIcon = new Vector3(-295, 0, 0);

	public bool IsBlocked {
		get { return _isBlocked; }
	}

	public override void MStart ()
	{
		base.MStart ();
		
		// Pins the left and right anchors to the enclosing UIPanel, or to the parent transform
		// when there is none, so the row spans that width minus the margins; nothing happens
		// without a UIWidget.
		UIWidget widget = GetComponent<UIWidget>();
		if(widget)
		{
			UIPanel panel = GetComponentInParent<UIPanel>();
			Transform anchorTarget = null;
			if(panel)
			{
				anchorTarget = panel.transform;
			}
			else
			{
				anchorTarget = widget.transform.parent;
			}
			
			widget.leftAnchor.target = anchorTarget;
			widget.rightAnchor.target = anchorTarget;
			widget.bottomAnchor.target = null;
			widget.topAnchor.target = null;
			
			widget.leftAnchor.absolute = _margin.left;
			widget.rightAnchor.absolute = _margin.right;
			widget.bottomAnchor.absolute = _margin.bottom;
			widget.topAnchor.absolute = _margin.top;
			// Relative 0 and 1 tie the left edge to the target's left side and the right edge to
			// its right side.
			widget.leftAnchor.relative = 0;
			widget.rightAnchor.relative = 1;
			
			widget.ResetAnchors();
			widget.UpdateAnchors();
		}
	}

	public void UpdateUserName()
	{
		string objectName = string.Empty;
		
		// Only online buddies get a leading underscore on the GameObject name; the label text
		// never shows it.
		if(buddyInfo != null && buddyInfo.IsOnline)
		{
			objectName = "_"; 
		}
		
		// With no userInfo, neither the object name nor the labels change.
		if(userInfo != null)
		{
			name = objectName + userInfo.GetUserName(true);
			_name.text = userInfo.GetUserName(true);
			
			if(labelLevel)
			{
				labelLevel.text = userInfo.level.ToString();	
			}
		}
	}
	
	public void SetUserInfo(UserInfo inUserInfo)
	{
		// Clearing buddyInfo stops UpdateUserName from adding the online prefix, and the status is
		// always reported as Nearby on this path.
		buddyInfo = null;
		userInfo = inUserInfo;
		
		statusIndicator = BuddyStatusIndicator.Nearby;
		
		UpdateUserName();
		
		// The blocked and buddy lookups use GetUserName(false), while the label shows
		// GetUserName(true).
		if(SingletonManagerBase<BuddyManager>.instance.IsBlocked( userInfo.GetUserName(false) ) )
		{
			SharedUtils.SetActiveUI( _blockedIcon.gameObject, true );
			SharedUtils.SetActiveUI( spriteNearby.gameObject, false );

			SetColor( colorBlocked );
		}
		else
		{
			SharedUtils.SetActiveUI( _blockedIcon.gameObject, false );
			SharedUtils.SetActiveUI( spriteNearby.gameObject, true );

			if ( SingletonManagerBase<BuddyManager>.instance.IsBuddy( userInfo.GetUserName(false) ) )
				SetColor( colorOnline  );
			else
				SetColor( colorNearby  );
		}
			
		SetIcon(true);
	}
		
	public void SetBuddyInfo (BuddyInfo inBuddy, bool isNearby)
	{
		buddyInfo = inBuddy;
		userInfo = inBuddy.UserInfo;

		// The checks run in priority order, so a blocked buddy is never shown as nearby or online,
		// and a nearby buddy shows as nearby even when also online.
		if( SingletonManagerBase<BuddyManager>.instance.IsBlocked(buddyInfo.UserName) )
			statusIndicator = BuddyStatusIndicator.Blocked;
		else if( SharedUtils.IsPlayerNearby(inBuddy) )
			statusIndicator = BuddyStatusIndicator.Nearby;
		else if( buddyInfo.IsOnline )
			statusIndicator = BuddyStatusIndicator.Online;
		else if( !buddyInfo.IsOnline )
			statusIndicator = BuddyStatusIndicator.Offline;

		UpdateUserName();
		
		SharedUtils.SetActiveUI( spriteNearby.gameObject, statusIndicator == BuddyStatusIndicator.Nearby );
		SharedUtils.SetActiveUI( _blockedIcon.gameObject, statusIndicator == BuddyStatusIndicator.Blocked );
		_isBlocked = statusIndicator == BuddyStatusIndicator.Blocked;
		
		// Nearby reuses the online colors; Nearby and Blocked both show an icon, so both take the
		// narrower label layout.
		switch(statusIndicator)
		{
			case BuddyStatusIndicator.Online:
			{
				SetColor( colorOnline );
				SetIcon(false);
			}
			break;
			
			case BuddyStatusIndicator.Offline:
			{
				SetColor( colorOffline );
				SetIcon(false);
			}
			break;
			
			case BuddyStatusIndicator.Nearby:
			{
				SetColor( colorOnline );
				SetIcon(true);
			}
			break;
			
			case BuddyStatusIndicator.Blocked:
			{
				SetColor( colorBlocked );
				SetIcon(true);
			}
			break;
		}
	}
	
	/// <summary>
	/// With an icon, the label moves from x -360 to -295 and shrinks from 720 to 680 wide to leave
	/// room for it.
	/// </summary>
	void SetIcon(bool inValue)
	{
		if(inValue)
		{
			_name.transform.localPosition = labelPositionIcon;
			_name.width = 680;
		}
		else
		{
			_name.transform.localPosition = labelPositionNoIcon;
			_name.width = 720;	
		}
	}
	
	public void SetColor(BuddyRowColor inRowColor)
	{
		spriteBG.color = inRowColor.colorBG;
		spriteFG.color = inRowColor.colorFG;
		_name.color = inRowColor.colorLabel;
	}
	
	public virtual void OnClick()
	{	
		
	}
}
