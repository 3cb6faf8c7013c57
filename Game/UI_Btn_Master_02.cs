/*
 * Attaches a shared button skin to this button and drives how it looks. On MAwake it copies the
 * HUD's skin prefab under groupScale and rewires groupDarken and the UIButton tween target to
 * children of that copy. MStart then resolves the localized display name, loads the icon texture
 * and, if startSelected, asks the parent UI_CategoryLabelController to select this button. Clicks
 * route selection through the same controller. SetSelected shows the darken overlay only while the
 * button is not selected.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Btn_Master_02 : ManagedBehaviour 
{	
	public GameObject groupDarken;
	public GameObject groupScale;
	
	[RootSelectorAttribute("Texture to Assign", "ImageChartData")]
	public string textureToAssign;
	private UITexture _texture;
	
	[RootSelectorAttribute("Localization", "LocalizationChartData", false, true)]
	public string localizationDefID;
	private string _displayName;
	public string displayName
	{
		get
		{
			return _displayName;
		}
		set
		{
			_displayName = value;
		}
	}

	private UI_CategoryLabelController _categoryLabelController;

	public bool startSelected;
	public bool noCategory;

	/// <summary>
	/// Building the skin in MAwake means groupDarken already points at the skin's "_darken" child
	/// before MStart can trigger a selection.
	/// </summary>
	override public void MAwake()
	{
		base.MAwake();
		InstantiateSkin();
	}

	private GameObject _skin;
    public bool animateOnEnabled;
	override public void MOnEnable()
	{
		base.MOnEnable ();
		// Stops any scale tween left over from an earlier enable, so it cannot fight the reset to
		// zero below.
		DOTween.Kill( transform );
	    if( animateOnEnabled )
	    {
	        transform.localScale = Vector3.zero;
	        // Grows from zero to full scale over 0.5 s with a bounce, after a random 0–0.3 s
	        // delay, so buttons enabled together pop in at staggered times.
	        transform.DOScale( 1.0f, 0.5f ).SetEase( Ease.OutBounce ).SetDelay( Random.Range( 0.0f, 0.3f ) );
	    }
	}

	override public void MOnDisable()
	{
		base.MOnDisable();
		if( animateOnEnabled )
		{
			// Leaves the button collapsed, so the next enable starts its pop-in from zero.
			transform.localScale = Vector3.zero;
		}
	}

	override public void MStart()
	{
		base.MStart ();

		// With no valid localization ID, displayName keeps any value set earlier through the
		// property.
		if( BaseDef.isValidDefID( localizationDefID ) )
		{
			_displayName = LocalizationChartData.GetString( localizationDefID );
		}

		// The true argument also searches inactive children.
		_texture = GetComponentInChildren<UITexture>( true );
		if( _texture && BaseDef.isValidDefID( textureToAssign ) )
		{
			// The image is assigned with a free aspect, then switched to BasedOnWidth so that
			// height is derived from width and the image's aspect ratio.
			_texture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			SharedUtils.SetIconUsingImageDefID(textureToAssign, _texture, SharedUtils.EImageQuality.DeviceHigh, null, true);
			_texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			StartCoroutine( SetWidth() );
		}

		_categoryLabelController = GetComponentInParent<UI_CategoryLabelController>();
		if( startSelected && _categoryLabelController )
		{
			_categoryLabelController.SetSelected( this );
		}
	}

	IEnumerator SetWidth()
	{
		// Waits three frames before forcing the width to 100; under BasedOnWidth the height then
		// follows from the texture's proportions.
		yield return null;
		yield return null;
		yield return null;
		_texture.width = 100;
	}

	void InstantiateSkin()
	{
		// Without a HUD instance or a groupScale no skin is made, and groupDarken keeps its
		// inspector value.
		if( UI_HUD.instance == null || groupScale == null )
		{
			return; 
		}

		_skin = Instantiate( UI_HUD.instance.skinButtonMaster2 ) as GameObject;
		_skin.transform.parent = groupScale.transform;
		_skin.transform.localScale = Vector3.one;
		_skin.transform.localPosition = Vector3.zero;
		_skin.transform.localRotation = Quaternion.identity;

		this.groupDarken = _skin.transform.FindChildByName( "_darken" ).gameObject;

		UIButton button = this.gameObject.GetComponent<UIButton>();

		if( button )
		{
			GameObject overlay = _skin.transform.FindChildByName( "_overlay" ).gameObject;

			if( overlay != null )
			{
				button.tweenTarget = overlay;
			}
		}
	}

	override public void MOnDestroy()
	{
		base.MOnDestroy();
		// Drops the texture reference held by the child UITexture when the button goes away.
		ClearTexture();
	}

	void ClearTexture()
	{
		if( _texture != null )
		{
			_texture.mainTexture = null;
		}
	}

	virtual public void OnClick() 
	{
		// Buttons flagged noCategory never change the controller's selection but still play the
		// rock animation.
		if( _categoryLabelController && noCategory == false )
		{
			_categoryLabelController.SetSelected( this );
		}
		
		if( _texture )
		{
			_texture.transform.DoRock( 15, 0.5f, true );
		}
	}

	private bool _selected;
	public bool Selected
	{
		get
		{
			return _selected;
		}
	}
	public void SetSelected( bool inValue )
	{
        // Darken is inverted against selection: visible when unselected, hidden when selected.
        SharedUtils.SetActiveUI( groupDarken, !inValue );

		_selected = inValue;
	}
} //class
