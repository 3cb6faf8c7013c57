using DG.Tweening;
using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// One option in a radio group; the group script deselects all options, then this one marks itself
/// selected.
/// </summary>
[ManagedBehaviourManagerAttribute( "AJPWWindowManager" )]
public class UI_Btn_Radio : ManagedBehaviour
{
	/// <summary>
	/// The main radio button that controls this button
	/// </summary>
	public UI_RadioButtons radioButtonsScript = null;
	
	/// <summary>
	/// The label on this button
	/// </summary>
	public UILabel label = null;

	/// <summary>
	/// The label copy
	/// </summary>
	public GameObject groupLabel = null;

	/// <summary>
	/// The index of this button in the script
	/// </summary>
	public int index = 0;
	
	/// <summary>
	/// The texture on this button
	/// </summary>
	public UITexture texture = null;
	
	/// <summary>
	/// The selected group
	/// </summary>
	public GameObject groupSelected = null;
	
	/// <summary>
	/// The deselected group
	/// </summary>
	public GameObject groupUnselected = null;

	/// <summary>
	/// The audio source that sounds will be played through
	/// (For NGUI to play sameples)
	/// </summary>
	public CoreAudioSource buttonOneSound = null;

	/// <summary>
	/// Sets this button to selected
	/// </summary>
	public void BtnClicked_Select()
	{
		// Deselect all first, or this button's selected look would be undone afterwards.
		radioButtonsScript.DeselectAll();
		
		// update the text and icon
		label.color = SharedUtils.SetColor( 73, 103, 38 );
			
		// animation
		if( texture != null)
		{
			texture.transform.DOScale( new Vector3( .9f, .9f, 1.0f ), .7f ).ChangeStartValue( new Vector3( 1.1f, 1.1f, 1.0f ) ).SetEase( SingletonManagerBase<GameUIManager>.instance.squiggle );
		}

		// The label was already used above, so this null check cannot prevent a fault from a
		// missing label.
		if( label != null)
		{
			label.transform.DOScale( new Vector3( .9f, .9f, 1.0f ), .7f ).ChangeStartValue( new Vector3( 1.1f, 1.1f, 1.0f ) ).SetEase( SingletonManagerBase<GameUIManager>.instance.squiggle );
		}

		SharedUtils.SetActiveUI( groupSelected, true );
		SharedUtils.SetActiveUI( groupUnselected, false );
		
		// let the main panel know that this has been selected
		radioButtonsScript.SetSelected( index );

		// play a sound
		CoreAudioManager.PlayUISound( buttonOneSound );
	}


	/// <summary>
	/// Deselects this button
	/// </summary>
	public void Deselect()
	{
		// update the text and icon
		label.color = SharedUtils.SetColor( 103, 69, 38 );

		SharedUtils.SetActiveUI( groupSelected, false );
		SharedUtils.SetActiveUI( groupUnselected, true );
	}
}
