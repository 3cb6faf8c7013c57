/*
 * Shows one item included in an IAP offer, with a name, an icon and optional gem styling, and lets
 * the player hold it to preview its items in the details window. Setup stores the window and the
 * item list, and a non-null list makes the entry previewable. Holding tweens the label color and
 * icon scale and calls SetPreview on the window. Releasing reverses both and clears the preview.
 * Half a second after Setup, the previewable group's panel depth is set 10 above its parent panel.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UI_Btn_IAP_Included_Item : MonoBehaviour
{
	public UILabel labelName;

	public UITexture texture;

	public GameObject groupIsGems;

	public GameObject groupisPreviewable;

	private bool _isPreviewable;

	private UI_Window_IAP_Details _windowDetails;

	public GameObject groupOnSale;

	private List<PurchasableDef> _includedItems = new List<PurchasableDef>();

	public Color colorPreview = Color.white;

	public Color colorDefault = Color.white;

	public void Setup(string inLocalizedName, string inImageDefId, bool isGemBonus, UI_Window_IAP_Details inWindowDetails, List<PurchasableDef> inItemList = null, IAPDef inIAPDef = null)
	{
		// Gem styling is applied only when isGemBonus is true. The other path leaves the label's
		// color, overflow and effect as they are.
		if (isGemBonus)
		{
			labelName.overflowMethod = UILabel.Overflow.ShrinkContent;
			labelName.color = SharedUtils.SetColor(66f, 177f, 255f);
			// OnTapRelease restores colorDefault, so it is updated to the gem color here.
			colorDefault = labelName.color;
			labelName.effectStyle = UILabel.Effect.Outline;
			SharedUtils.SetActiveUI(groupIsGems, true);
		}
		_windowDetails = inWindowDetails;
		labelName.text = inLocalizedName;
		if (inImageDefId != null)
		{
			texture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			SharedUtils.SetIconUsingImageDefID(inImageDefId, texture, SharedUtils.EImageQuality.DeviceHigh, SetIconScale, true, true, true);
		}
		else
		{
			SharedUtils.SetActiveUI(texture.gameObject, false);
		}
		_includedItems = inItemList;
		// A null list turns off preview, and both tap handlers then do nothing.
		_isPreviewable = inItemList != null;
		SharedUtils.SetActiveUI(groupisPreviewable, _isPreviewable);
		StartCoroutine(SetIncludedItemPanelDepth());
	}

	/// <summary>
	/// Runs as the icon-load callback. The larger side is set to 100 and the other follows the
	/// aspect ratio, so a 200 by 120 widget becomes 100 by 60.
	/// </summary>
	private void SetIconScale(Texture2D inTexture)
	{
		if (texture.width > texture.height)
		{
			texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			texture.width = 100;
		}
		else
		{
			texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			texture.height = 100;
		}
	}

	public void OnTapHold()
	{
		if (_isPreviewable && !(_windowDetails == null))
		{
			float duration = 0.25f;
			labelName.DOColor(colorPreview, 0.25f);
			texture.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), duration);
			_windowDetails.SetPreview(true, labelName.text, _includedItems);
		}
	}

	public void OnTapRelease()
	{
		if (_isPreviewable && !(_windowDetails == null))
		{
			float duration = 0.25f;
			labelName.DOColor(colorDefault, duration);
			texture.transform.DOScale(CoreSharedUtils.One, duration);
			_windowDetails.SetPreview(false, string.Empty, null);
		}
	}

	private IEnumerator SetIncludedItemPanelDepth()
	{
		// The depth is only set if both panels exist after the half-second wait.
		yield return new WaitForSeconds(0.5f);
		UIPanel parentPanel = gameObject.GetComponentInParent<UIPanel>();
		UIPanel thisPanel = groupisPreviewable.GetComponent<UIPanel>();
		if ((bool)parentPanel && (bool)thisPanel)
		{
			thisPanel.depth = parentPanel.depth + 10;
		}
	}
}
