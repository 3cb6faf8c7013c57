/*
 * Shows an info button with a text bubble. Awake hides the bubble and fills in text when a valid
 * default localization ID is set. Setup sizes and pivots the background around the label, and
 * press and release play tween groups 22 and 23. The treasure hunt keys variant shows groupFocus
 * until the user releases the button once, which sets a packed user flag.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_MoreInfo : ManagedBehaviour {
	public enum Type {
		BOTLEFT = 0,
		BOTRIGHT,
		TOPLEFT,
		TOPRIGHT
	}
	public enum SpecialType
	{
		NONE = 0,
		TREASUREHUNTKEYS
	};
	public Type			type;
	[RootSelector("Localization", "LocalizationChartData", false, true)]
	public string		localizationDefID;
	public UILabel		label;
	public UISprite		spriteBG;
	public UITweener	tween;
	public UIButton		buttonInfo;
	public GameObject	groupFocus;
	public SpecialType	specialType;
	
	//---------------------------------MONO------------------------
	// ------------------------------------------------------------
	public override void MAwake () {
		base.MAwake ();
		
		// hide the tween
		SharedUtils.SetActiveUI(tween.gameObject, false);
		// The bubble starts at zero scale so its open tween grows it from nothing.
		tween.transform.localScale = Vector2.zero;
		
		// establish the text
		if(BaseDef.isValidDefID(localizationDefID)) {
			Setup(localizationDefID);
		}
	}
	
	//---------------------------------SETUP -----------------------
	// ------------------------------------------------------------
	public void Setup(string inLocalizationDefID) {
		label.text = LocalizationChartData.GetString(inLocalizationDefID);
		
		// decide the pivot direction for the label
		switch(type) {
		// The pivot is the corner opposite the named type. For example, BOTLEFT pins the top
		// right, so the bubble grows down and to the left.
		case Type.BOTLEFT:
			spriteBG.pivot = UIWidget.Pivot.TopRight;
			break;
		case Type.BOTRIGHT:
			spriteBG.pivot = UIWidget.Pivot.TopLeft;
			break;
		case Type.TOPLEFT:
			spriteBG.pivot = UIWidget.Pivot.BottomRight;
			break;
		case Type.TOPRIGHT:
			spriteBG.pivot = UIWidget.Pivot.BottomLeft;
			break;
		}
		// Set the siding pixel points
		spriteBG.width 	= label.width + 110;
		// Padding is added to the label size, so a 200 by 40 label gives a 310 by 120 background.
		spriteBG.height = label.height + 80;
		PositionText();
		
		// and show the button
		SharedUtils.SetActiveUI(buttonInfo.gameObject, true);
		
		if(specialType == SpecialType.TREASUREHUNTKEYS)
		{
			// Reads the tutorial bit from the packed user var, so the focus highlight shows only
			// until the tutorial is marked played.
			bool isPlayed = UserInfo.Me.GetUserVarBit("20515",(int)UserInfo.EPackedBitFlagsTH.KEYS_TUTORIAL_PLAYED);
			SharedUtils.SetActiveUI(groupFocus, !isPlayed);
		}
	}
	
	//---------------------------------BUTTONS ---------------------
	// ------------------------------------------------------------
	public void OnInfoPressed() {
		// The bubble object must be active before tween group 22 plays, or the tween would not be
		// visible.
		SharedUtils.SetActiveUI(tween.gameObject, true);
		UIUtils.PlayTweenGroup(gameObject, 22, true, true);
	}
	
	public void OnInfoReleased() {
		UIUtils.PlayTweenGroup(gameObject, 23, true, true);
		if(specialType == SpecialType.TREASUREHUNTKEYS)
		{
			// Storing the bit here keeps groupFocus hidden on later Setup calls.
			UserInfo.Me.SetUserVar("20515", (int)UserInfo.EPackedBitFlagsTH.KEYS_TUTORIAL_PLAYED, true);
			SharedUtils.SetActiveUI(groupFocus,false);
		}
	}
	
	//---------------------------------Positioning ---------------
	// this method sets the object in relationship to its parent (or itself depending how you look at it) :)
	// ------------------------------------------------------------
	void PositionText() {
		// Anchors the label inside the background: 50 in from the left and right edges and 30 in
		// from the top and bottom.
		label.leftAnchor.target = spriteBG.transform;
		label.leftAnchor.absolute = 50;
		label.rightAnchor.target = spriteBG.transform;
		label.rightAnchor.absolute = -50;
		label.topAnchor.target = spriteBG.transform;
		label.topAnchor.absolute = -30;
		label.bottomAnchor.target = spriteBG.transform;
		label.bottomAnchor.absolute = 30;
	}


	//---------------------------------------------------------
	//---------------------------------PUBLIC FUNCTIONS -------
	//---------------------------------------------------------
	public void Hide () {
		SharedUtils.SetActiveUI(buttonInfo.gameObject, false);
		// Resetting the scale to zero means the next press opens from a collapsed bubble again.
		tween.transform.localScale = Vector2.zero;
		SharedUtils.SetActiveUI(tween.gameObject, false);
	}
}
