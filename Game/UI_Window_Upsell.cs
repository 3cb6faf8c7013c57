/*
 * Shows an upsell prompt that sends the player on to either account registration or a parent
 * challenge. Open loads the bundled window and, in its callback, starts the Setup coroutine. Setup
 * picks the art and focus labels through SetImageDef, fills the title and message by type, and
 * records the window that BtnClicked will open. It waits one frame before applying the image, then
 * adjusts groups for the chat, jags, journal and general focuses. MOnDisable drops the texture and
 * clears cached assets.
 */
using System.Collections;
using System.Text;
using DG.Tweening;
using UnityEngine;

/* using declarations */
using FENSANOR.NGUI;
/* member declarations */

public class UI_Window_Upsell : AJPWWindow
{
	/// <summary>
	/// Set by Setup after the image is chosen; SetImageDef takes the type as an argument instead of
	/// reading this field.
	/// </summary>
	public ETYPE			type;
	public ECreateAccountFocus			createAccountFocus;
	public UILabel			labelFocus1;
	public UILabel			labelFocus2;
	public GameObject		groupFocusLabels;
	public GameObject		groupFocusChat;
	public UITexture		texture;
	public GameObject		groupLoading;
	public UILabel			labelTitle;
	public UILabel			labelButton;
	public UILabel			labelButtonCreateFreeAccount;
	public UITexture		textureButtonIcon;
	public UILabel			labelMessage;

	/// <summary>
	/// Name of the window BtnClicked opens; Setup assigns it only for the CREATEACCOUNT and
	/// PARENTCHANGECHATTYPE types.
	/// </summary>
	private string			_windowToOpen;
	private ImageDef		_imageDef;
	public GameObject		groupMessage;
	/// <summary>
	/// Null until the first Setup, then holds the texture's position as captured before any JOURNAL
	/// offset is applied.
	/// </summary>
	private Vector3?		_textureDefaultPosition;


#region UI_Window_Upsell

	public enum ETYPE
	{
		CREATEACCOUNT,
		PARENTCHANGECHATTYPE,
		CHATDEGRADED,
		NEEDPARENTPERMISSION
	}

	public enum ECreateAccountFocus
	{
		GENERAL,
		JAGS,
		BUDDIES_TREASUREHUNTS,
		TRADING_SWITCHING,
		CHAT,
		GEMBONUS,
		JOURNAL,
		CODEREDEMPTION
	}

	/// <summary>
	/// Open
	/// </summary>
	public static void Open(ETYPE inType, ECreateAccountFocus inCreateAccountFocus)
	{
		// Download bundle and open window when it is done
		System.Action <AJPWWindow> callback = (AJPWWindow window) => {

			// Looks the window up by name rather than using the callback's argument, then runs
			// Setup on the coroutine host so its frame wait can run.
			UI_Window_Upsell thisWindow = AJPWWindowManager.GetWindow("UI_Window_Upsell") as UI_Window_Upsell;

			GCR.instance.StartCoroutine(thisWindow.Setup(inType, inCreateAccountFocus));
		};

		// Open the window
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Upsell", callback));
	}

	/// <summary>
	/// Button clicked
	/// </summary>
	public void BtnClicked()
	{
		// Every window is closed before the target opens, so the target is not among those
		// CloseAll shuts.
		AJPWWindowManager.CloseAll(false);

		Close();

		AJPWWindowManager.OpenWindow<AJPWWindow>(_windowToOpen);
	}

	/// <summary>
	/// Loading
	/// </summary>
	public void Loading(bool inBool)
	{
		SharedUtils.SetActiveUI(groupLoading, inBool);
	}

	/// <summary>
	/// OnDisable
	/// </summary>
	public override void MOnDisable()
	{
		base.MOnDisable();

		// Remove textures/images
		texture.mainTexture = null;

		// Clear cached assets
		CoreSharedUtils.ClearAssets(true, true);
	}

	public IEnumerator Setup(ETYPE inType, ECreateAccountFocus inCreateAccountFocus)
	{
		Loading(true);
		// Assigned before SetImageDef runs, because that method reads this field to pick the image
		// and labels.
		createAccountFocus = inCreateAccountFocus;

		// Restore the layout a previous focus may have changed on this reused window.
		if (_textureDefaultPosition == null)
			_textureDefaultPosition = texture.transform.localPosition;
		texture.transform.localPosition = _textureDefaultPosition.Value;
		// Both groups are switched back on here because later branches may hide them for the
		// current type or focus.
		SharedUtils.SetActiveUI(groupMessage, true);
		SharedUtils.SetActiveUI(groupFocusLabels, true);

		SetImageDef(inType);

		type = inType;

		switch (inType)
		{
			case ETYPE.CREATEACCOUNT:

				if (createAccountFocus == ECreateAccountFocus.GEMBONUS)
				{
					labelMessage.text = LocalizationChartData.GetString("20921");
					labelTitle.text = LocalizationChartData.GetString("20922");
				}
				else if (createAccountFocus == ECreateAccountFocus.CODEREDEMPTION)
				{
					labelTitle.text = LocalizationChartData.GetString("20645"); // Sign In
					labelMessage.text = LocalizationChartData.GetString("37219");
				}
				else
				{
					labelMessage.text = LocalizationChartData.GetString("20651");
					labelTitle.text = LocalizationChartData.GetString("20645"); // Sign In
				}


				_windowToOpen = "UI_Window_Account_Register";

				// Account creation shows the free-account button label and hides the generic one;
				// PARENTCHANGECHATTYPE does the reverse.
				SharedUtils.SetActiveUI(labelButtonCreateFreeAccount.gameObject, true);
				SharedUtils.SetActiveUI(labelButton.gameObject, false);
				break;

			case ETYPE.PARENTCHANGECHATTYPE:
				labelTitle.text = LocalizationChartData.GetString("20640");
				labelMessage.text = LocalizationChartData.GetString("20652");
				_windowToOpen = "UI_Window_ParentChallenge";

				SharedUtils.SetActiveUI(groupFocusLabels, false);
				SharedUtils.SetActiveUI(labelButtonCreateFreeAccount.gameObject, false);
				SharedUtils.SetActiveUI(labelButton.gameObject, true);

				break;
			// CHATDEGRADED and NEEDPARENTPERMISSION set no text, buttons or target window here,
			// and SetImageDef leaves their image null.
			default:
				break;
		}

		// only causes problems if instant, causes weird timing issues on texture
		yield return new WaitForEndOfFrame();

		SharedUtils.SetIconUsingImageDef(_imageDef,
										texture,
										null,false);

		// Toggle the chat/jags page info
		SharedUtils.SetActiveUI(groupFocusChat, (createAccountFocus == ECreateAccountFocus.CHAT || createAccountFocus == ECreateAccountFocus.JAGS) && inType != ETYPE.PARENTCHANGECHATTYPE);

		// For the JOURNAL, we dont need any focus labels
		if(createAccountFocus == ECreateAccountFocus.JOURNAL)
		{
			// Runs for any type with the JOURNAL focus and overrides the title chosen in the
			// switch; the fixed texture offset stays until the next Setup restores the saved
			// position.
			labelTitle.text = LocalizationChartData.GetString("20645");
			SharedUtils.SetActiveUI(groupMessage, false);
			texture.transform.localPosition = new Vector3(0, -40, 0); // offset the image when it no longer has the message
			SharedUtils.SetActiveUI(groupFocusLabels, false);
		}
		if(createAccountFocus == ECreateAccountFocus.GENERAL)
		{
			// GENERAL keeps its image from SetImageDef but hides the two focus labels it filled
			// in.
			SharedUtils.SetActiveUI(groupFocusLabels, false);
		}
		Loading(false);
	}

	public void SetImageDef(ETYPE inType)
	{
		// Reset so that a type with no matching case keeps no image from a previous Setup.
		_imageDef = null;

		switch (inType)
		{
			case ETYPE.CREATEACCOUNT:

				switch (createAccountFocus)
				{
					case ECreateAccountFocus.GENERAL:
					// JOURNAL shares the GENERAL image and labels, though Setup hides those labels
					// for JOURNAL afterwards.
					case ECreateAccountFocus.JOURNAL:
						_imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("20642", true);
						labelFocus1.text = LocalizationChartData.GetString("21039");
						labelFocus2.text = LocalizationChartData.GetString("21037");
						break;
					case ECreateAccountFocus.BUDDIES_TREASUREHUNTS:
						_imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("20647", true);
						labelFocus1.text = LocalizationChartData.GetString("21041");
						labelFocus2.text = LocalizationChartData.GetString("21032");
						break;
					case ECreateAccountFocus.JAGS:
						_imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("20649", true);
						labelFocus1.text = LocalizationChartData.GetString("21040");
						labelFocus2.text = LocalizationChartData.GetString("21033");
						break;
					case ECreateAccountFocus.TRADING_SWITCHING:
						_imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("20648", true);
						labelFocus1.text = LocalizationChartData.GetString("21038");
						labelFocus2.text = LocalizationChartData.GetString("21045");
						break;
					// CHAT uses the same focus labels as JAGS but a different image.
					case ECreateAccountFocus.CHAT:
						_imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("20650", true);
						labelFocus1.text = LocalizationChartData.GetString("21040");
						labelFocus2.text = LocalizationChartData.GetString("21033");
						break;
					case ECreateAccountFocus.GEMBONUS:
						_imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("20923", true);
						labelFocus1.text = LocalizationChartData.GetString("21044");
						labelFocus2.text = LocalizationChartData.GetString("21043");
						break;
					case ECreateAccountFocus.CODEREDEMPTION:
						// Hides the focus labels and sets no text for them, so whatever
						// labelFocus1 and labelFocus2 held stays but is not shown.
						SharedUtils.SetActiveUI(groupFocusLabels, false);
						_imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("20647", true); // Just use the same as Buddies because the account creation fits the theme
						break;
				}

				break;
			case ETYPE.PARENTCHANGECHATTYPE:
				_imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("20643", true);
				break;
			default:
				break;
		}
	}

#endregion
}
