/*
 * Drives one clickable marker on the 3D map. Setup copies land, button type and level ID from a
 * UI_Btn_Map3D_Location, moves the name label and touch-timer group under that location's label
 * anchor, sets tint colors and subscribes to the window's land and all-lands events. A LAND button
 * zooms the window to its land when clicked. Building buttons are shown and enabled only while
 * their parentLand is selected. ToggleGoIndicatorOn starts a countdown that MUpdate drains each
 * frame; when it runs out, or the held button is clicked, the player teleports and the window
 * closes. Setup must run before ToggleGoIndicatorOn or ToggleGoIndicatorOff, which use fields it
 * fills.
 */
using UnityEngine;
using DG.Tweening;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Map3D : ManagedBehaviour
{
	/// <summary>
	/// Each access reads the window's static instance, so a null instance fails at the first member
	/// used through it.
	/// </summary>
	private UI_Window_Map3D _mainWindow { get { return UI_Window_Map3D.instance; } }
	/// <summary>
	/// Local Y offset given to transIcon at the end of Setup.
	/// </summary>
	public float iconHeight = 42;
	public Transform transIcon;
	/// <summary>
	/// Assigned by SetParentLand; GoToLand reads its isSelected to decide whether this building
	/// button is visible and clickable.
	/// </summary>
	public UI_Btn_Map3D parentLand { get; private set; }
	public UI_Window_Map3D.EButtonType enumButtonType {  get; private set; }
	public UI_Window_Map3D.EBuildings enumBuildings { get; private set; }
	public UI_Window_Map3D.ELands enumLand { get; private set; }
	
	Renderer _locationMesh;
	Transform _locationTransform;
	public Collider newCollider;
	public UILabel labelName;
	public UITexture textureBuildingType;
	public GameObject groupGo;
	public GameObject groupIsNew;
	public CoreAudioSource buttonGrow;
	public CoreAudioSource buttonShrink;
	public CoreAudioSource mapZoom;
	
	/// <summary>
	/// True from ToggleGoIndicatorOn until TapHoldCancel; it gates both the countdown and the
	/// immediate teleport on a second click.
	/// </summary>
	bool tapHold;
	string _levelID;
	
	Color colorSelected;
	Color colorUnselected;
	
	/// <summary>
	/// On every enable, a LAND button hides its Go group and clears its selection; other types
	/// refresh the building icon.
	/// </summary>
	public override void MOnEnable()
	{
		base.MOnEnable();
		
		if (enumButtonType == UI_Window_Map3D.EButtonType.LAND)
		{
			SharedUtils.SetActiveUI(groupGo, false);
			MarkSelected(false);
		}
		else
		{
			SetBuildingTypeIcon();
		}
	}
	
	/// <summary>
	/// Besides the location data, this fills _locationMesh, childMeshRenderers, the colors and, for
	/// non-LAND types, _locationTransform, which the indicator methods rely on.
	/// </summary>
	public void Setup(UI_Btn_Map3D_Location inLocation)
	{
		enumLand = inLocation.land;
		enumButtonType = inLocation.type;
		_levelID = inLocation.levelID;
		
		_locationMesh = inLocation.GetComponent<Renderer>();
		// The label and timer group are moved only when both the label and the anchor exist;
		// otherwise they keep their prefab parent.
		if (labelName != null && inLocation.transformBuildingName != null)
		{
			labelName.transform.parent = inLocation.transformBuildingName;
			labelName.transform.localPosition = CoreSharedUtils.Zero;
			labelName.transform.localRotation = CoreSharedUtils.Identity;
			labelName.transform.localScale = CoreSharedUtils.One;
			labelName.gameObject.layer = inLocation.transformBuildingName.gameObject.layer;
			if (enumButtonType == UI_Window_Map3D.EButtonType.LAND)
			{
				labelName.depth = 10;
			}
			labelName.gameObject.name = "New Label Name";
			
			// The timer group shares the label's anchor, so the countdown sprite appears at the
			// location's name.
			groupTouchTimer.transform.parent = inLocation.transformBuildingName;
			groupTouchTimer.transform.localPosition = CoreSharedUtils.Zero;
			groupTouchTimer.transform.localRotation = CoreSharedUtils.Identity;
			groupTouchTimer.gameObject.layer = inLocation.transformBuildingName.gameObject.layer;
			
			if (enumButtonType == UI_Window_Map3D.EButtonType.LAND)
			{
				// LAND timers use 4x scale and buildings 6x; LAND anchors also get a billboard
				// that turns toward the UI camera, and the label is flipped 180 degrees about Y.
				groupTouchTimer.transform.localScale = new Vector3(4f, 4f, 4f);
				
				UI_Btn_Map3D_Billboard billboard = inLocation.transformBuildingName.gameObject.AddComponent<UI_Btn_Map3D_Billboard>();
				billboard.uiCam = _mainWindow.tweenCam.gameObject.GetComponentInChildren<UICamera>();
				labelName.transform.localEulerAngles = new Vector3(0, 180, 0);
			}
			else
			{
				groupTouchTimer.transform.localScale = new Vector3(6f, 6f, 6f);
			}
		}
		
		SetLabelName();
		
		if (enumButtonType != UI_Window_Map3D.EButtonType.LAND)
		{
			SetBuildingTypeIcon();
		}
		
		SharedUtils.SetActiveUI(groupGo, false);
		// A button whose type is the enum's default value starts with its building icon and
		// selected group hidden.
		if (enumButtonType == default(UI_Window_Map3D.EButtonType))
		{
			ToggleTextureBuildingIcon(false);
		}
		
		// Only non-LAND buttons record their parent transform, which the 1.2 and 1.0 scale tweens
		// act on.
		if (enumButtonType != UI_Window_Map3D.EButtonType.LAND)
			SetupClickScale();
		
		colorSelected = SharedUtils.SetColor(180, 180, 180);
		childMeshRenderers = inLocation.meshRenderers;
		
		//SIZZLER/Holiday defs
		bool thanksgivingPart2 = SharedUtils.CalendarDateIsAvailable("26359");
		bool clubPenguin25th = SharedUtils.CalendarDateIsAvailable("34796");
		
		// When either calendar definition is available (the first one only for JAMAA), the
		// unselected color becomes a blue tint and the selected color a darker grey; otherwise the
		// unselected color is white.
		if ((thanksgivingPart2 && enumLand == UI_Window_Map3D.ELands.JAMAA) || clubPenguin25th)
		{
			colorUnselected = SharedUtils.SetColor(120, 160, 250);
			colorSelected = SharedUtils.SetColor(100, 100, 100);
			
			if (childMeshRenderers != null)
			{
				for (int m = 0; m < childMeshRenderers.Length; m++)
				{
					for (int n = 0; n < childMeshRenderers[m].materials.Length; n++)
					{
						// Writing to sharedMaterials changes the material assets themselves, so
						// every renderer using them shows the tint.
						childMeshRenderers[m].sharedMaterials[n].color = colorUnselected;
					}
				}
			}
		}
		else
		{
			colorUnselected = Color.white;
		}
		MarkSelected(false);
		
		// Captured after SetLabelName so ToggleGoIndicatorOff can restore the label's starting
		// colors.
		colorLabelDefault = labelName.color;
		colorLabelDefault_Gradient = labelName.gradientBottom;
		
		transIcon.localPosition = new Vector3(0, iconHeight, 0);
		gameObject.name = enumLand.ToString() + " - " + enumBuildings.ToString() + " - " + enumButtonType.ToString();				
		SharedUtils.SetActiveUI(groupIsNew, inLocation.isNew);
		
		// Each call to Setup adds another pair of listeners.
		_mainWindow.OnGoToLand.AddListener(GoToLand);
		_mainWindow.OnGoToAll.AddListener(GoToAll);
	}
	
	public void SetParentLand(UI_Btn_Map3D inParentLand)
	{
		parentLand = inParentLand;
	}
	
	/// <summary>
	/// LAND buttons never show the selected group, whatever the flag says.
	/// </summary>
	public void MarkSelected(bool inBool)
	{
		if (isSelected != inBool)
			isSelected = inBool;
		
		if (enumButtonType != UI_Window_Map3D.EButtonType.LAND)
		{
			SharedUtils.SetActiveUI(groupBuildingSelected, isSelected);
		}
		else
		{
			SharedUtils.SetActiveUI(groupBuildingSelected, false);
		}
	}
	
	/// <summary>
	/// An unselected LAND plays the zoom sound, clears every selection through the window, selects
	/// itself and moves the view to its land. An unselected building does nothing here. A selected
	/// button still in a tap-hold teleports at once instead of waiting for the countdown.
	/// </summary>
	public void BtnClicked()
	{
		if (!isSelected)
		{
			if (enumButtonType == UI_Window_Map3D.EButtonType.LAND)
			{
				CoreAudioManager.PlayUISound(mapZoom);
				_mainWindow.UnselectAll();
				MarkSelected(true);
				_mainWindow.GoTo(enumLand);
			}
		}
		else if (tapHold)
		{
			TouchTimerExecute();
		}
	}
	
	/// <summary>
	/// Types with no case keep whatever texture is already set.
	/// </summary>
	public void SetBuildingTypeIcon()
	{
		if (textureBuildingType != null)
		{
			switch (enumButtonType)
			{
				case UI_Window_Map3D.EButtonType.DENITEMSTORE:
					textureBuildingType.mainTexture = _mainWindow.buildings.textureDenItemStore;
					break;
				
				case UI_Window_Map3D.EButtonType.CLOTHINGSTORE:
					textureBuildingType.mainTexture = _mainWindow.buildings.textureClothingStore;
					break;
				
				case UI_Window_Map3D.EButtonType.VIDEOS:
					textureBuildingType.mainTexture = _mainWindow.buildings.textureVideo;
					break;
				
				case UI_Window_Map3D.EButtonType.GAMES:
					textureBuildingType.mainTexture = _mainWindow.buildings.textureGames;
					break;
				
				case UI_Window_Map3D.EButtonType.DENSTORE:
					textureBuildingType.mainTexture = _mainWindow.buildings.textureDenStore;
					break;
				
				case UI_Window_Map3D.EButtonType.EBOOK:
					textureBuildingType.mainTexture = _mainWindow.buildings.textureEbook;
					break;
				
				case UI_Window_Map3D.EButtonType.PET:
					textureBuildingType.mainTexture = _mainWindow.buildings.texturePet;
					break;
				
				case UI_Window_Map3D.EButtonType.STORE_GENERIC:
					textureBuildingType.mainTexture = _mainWindow.buildings.textureStore;
					break;
			}
			
			// Under Free aspect, MakePixelPerfect sizes the widget to the texture. Locking the
			// aspect to width and then setting width to 180 rescales the height proportionally, so
			// a 90x60 texture ends at 180x120.
			textureBuildingType.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			textureBuildingType.MakePixelPerfect();
			textureBuildingType.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			textureBuildingType.width = 180;
		}
	}
	
	/// <summary>
	/// Every available custom date writes the stroke color, so when several are available the last
	/// one in the array wins. The text stays unchanged when the level ID has no definition.
	/// </summary>
	void SetLabelName()
	{
		//Vacations must override
		for(int i = 0; i < _mainWindow.customDateInfo.Length; i ++)
		{
			UI_Window_Map3D.CustomDateInfo custom = _mainWindow.customDateInfo[i];
			
			bool calendarSelected = SharedUtils.CalendarDateIsAvailable(custom.calendarDefID);
			
			if(calendarSelected)
			{
				labelName.effectColor = _mainWindow.customDateInfo[i].labelStrokeColor;
			}
		}
		
		if (labelName != null)
		{
			LevelDef landmarkDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(_levelID);
			if (landmarkDef != null)
			{
				labelName.text = LocalizationChartData.GetString(landmarkDef.localizedNameID);
			}
		}
	}
	
	/// <summary>
	/// Outside the editor, teleporting needs a level definition that reports IsAvailable; inside
	/// the editor that check is skipped.
	/// </summary>
	void TelportToLevel()
	{
		if (!Application.isEditor)
		{
			LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(_levelID);
			if (levelDef == null || !levelDef.IsAvailable)
				return;
		}
		
		RoomManager.instance.TeleportToLevel(_levelID);
	}

	/// <summary>
	/// Listener for OnGoToLand. LAND labels shrink to half size over 0.35 s. Building buttons copy
	/// their parent land's selection into their collider, their selection state and their label
	/// visibility.
	/// </summary>
	void GoToLand()
	{
		if (enumButtonType == UI_Window_Map3D.EButtonType.LAND)
		{
			labelName.transform.DOScale(.5f, .35f).SetEase(Ease.InOutQuad);
		}
		else if (parentLand != null)
		{
			newCollider.enabled = parentLand.isSelected;
			MarkSelected(parentLand.isSelected);
			
			if (labelName != null)
			{
				SharedUtils.SetActiveUI(labelName.gameObject, parentLand.isSelected);
			}
		}
	}
	
	/// <summary>
	/// Starts the 1.75 s countdown and highlights the button: Go group for non-LAND types, selected
	/// label colors, hidden building icon, child meshes fading to colorSelected over 0.25 s, and
	/// the location scaled to 1.2.
	/// </summary>
	public void ToggleGoIndicatorOn()
	{
		tapHold = true;
		StartTouchTimer();
		
		bool showIndicator = enumButtonType != UI_Window_Map3D.EButtonType.LAND;
		SharedUtils.SetActiveUI(groupGo, showIndicator);
		labelName.color = colorLabelSelected;
		labelName.gradientBottom = colorLabelSelected_Gradient;
		
		if (enumButtonType != default(UI_Window_Map3D.EButtonType) && enumButtonType != UI_Window_Map3D.EButtonType.LAND)
		{
			ToggleTextureBuildingIcon(false);
		}
		
		if (childMeshRenderers != null)
		{
			for (int m = 0; m < childMeshRenderers.Length; m++)
			{
				for (int n = 0; n < childMeshRenderers[m].materials.Length; n++)
				{
					childMeshRenderers[m].sharedMaterials[n].DOColor(colorSelected, .25f).SetEase(Ease.Linear);
				}
			}
		}
		
		_locationTransform.DOScale(1.2f, .25f).SetEase(Ease.InOutQuad);
	}
	
	/// <summary>
	/// Listener for OnGoToAll. It reverses GoToLand: LAND labels return to full size, building
	/// buttons lose their collider, selection and label.
	/// </summary>
	void GoToAll()
	{
		if (enumButtonType == UI_Window_Map3D.EButtonType.LAND)
		{
			labelName.transform.DOScale(1f, .35f).SetEase(Ease.InOutQuad);
		}
		else
		{
			newCollider.enabled = false;
			MarkSelected(false);
			if (labelName != null)
			{
				SharedUtils.SetActiveUI(labelName.gameObject, false);
			}
		}
	}
	
	/// <summary>
	/// Cancels the countdown and the hold, then restores the label colors and building icon. Only
	/// materials on the location's own renderer that have a _Color property fade back to
	/// colorUnselected, and the scale returns to 1.
	/// </summary>
	public void ToggleGoIndicatorOff()
	{
		CancelTouchTimer();
		TapHoldCancel();
		
		SharedUtils.SetActiveUI(groupGo, false);
		labelName.color = colorLabelDefault;
		labelName.gradientBottom = colorLabelDefault_Gradient;
		
		if (enumButtonType != default(UI_Window_Map3D.EButtonType))
		{
			ToggleTextureBuildingIcon(true);
		}
		
		for (int m = 0; m < _locationMesh.materials.Length; m++)
		{
			if (_locationMesh.materials[m].HasProperty("_Color"))
			{
				_locationMesh.materials[m].DOColor(colorUnselected, .25f).SetEase(Ease.Linear);
			}
		}
		_locationTransform.DOScale(1f, .25f).SetEase(Ease.InOutQuad);
	}
	
	/// <summary>
	/// Switches the icon's parent object and the selected group together; does nothing for LAND or
	/// when there is no texture.
	/// </summary>
	void ToggleTextureBuildingIcon(bool inBool)
	{
		if (textureBuildingType != null && enumButtonType != UI_Window_Map3D.EButtonType.LAND)
		{
			SharedUtils.SetActiveUI(textureBuildingType.parent.gameObject, inBool);
			SharedUtils.SetActiveUI(groupBuildingSelected, inBool);
		}
	}

	
	#region TAP IMPLEMENT
	public bool isSelected;
	public GameObject groupBuildingSelected;
	
	public GameObject groupTouchTimer;
	public UISprite spriteTimer;
	MeshRenderer[] childMeshRenderers;
	
	float touchTimer;
	/// <summary>
	/// Countdown length in seconds; the timer sprite drains from full to empty over this time.
	/// </summary>
	float touchTime = 1.75f;
	
	Color colorLabelSelected_Gradient = SharedUtils.SetColor(0, 181, 255);
	Color colorLabelSelected = SharedUtils.SetColor(0, 234, 255);
	
	Color colorLabelDefault_Gradient;
	Color colorLabelDefault;
	
	/// <summary>
	/// Acts only while a hold is active, so repeated calls play the bounce tween once.
	/// </summary>
	public void TapHoldCancel()
	{
		if (tapHold)
		{
			tapHold = false;
			UIUtils.PlayTweenGroup(gameObject, (int)UITweener.Method.BounceOut, true, true);
		}
	}
	
	void SetupClickScale()
	{
		_locationTransform = transform.parent;
	}
	#endregion
	
	public override void MUpdate()
	{
		base.MUpdate();
		TouchTimerUpdate();
	}

	/// <summary>
	/// Runs only while held and while the timer is non-negative; the -1 set by CancelTouchTimer
	/// keeps it idle. Fill is remaining over total, so 0.875 s left of 1.75 gives 0.5.
	/// </summary>
	void TouchTimerUpdate()
	{
		if (tapHold && touchTimer >= 0f)
		{
			touchTimer -= Time.deltaTime;
			
			float ratioTimeLeft = touchTimer / touchTime;
			spriteTimer.fillAmount = ratioTimeLeft;
			
			if (touchTimer <= 0f)
			{
				TouchTimerExecute();
			}
		}
	}
	
	void StartTouchTimer()
	{
		touchTimer = touchTime;
	}
	
	void CancelTouchTimer()
	{
		touchTimer = -1f;
	}
	
	/// <summary>
	/// The map window closes whether or not the availability check let the teleport happen.
	/// </summary>
	void TouchTimerExecute()
	{
		TelportToLevel();
		_mainWindow.Close();
	}
}
