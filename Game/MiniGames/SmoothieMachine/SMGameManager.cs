/*
 * Runs one Smoothie Machine round: GameFlow waits for a flavor pick from the UI, shows the
 * fill-your-cup prompt, then runs PlayGame, which moves the cup and spawns falling fruit until
 * five matching fruits are caught. Fruit entering the cup arrives through onFruitCatch, which adds
 * or removes one of five smoothie layers, and fruit entering the machine trigger goes to
 * onFruitLand. _flavor, _fruitsCaught and _gameFinished are shared between the coroutines and
 * those callbacks. RestartGame stops the coroutines, hides the previous round's visuals,
 * reinitialises and starts again.
 */
using UnityEngine;
using System.Collections;
using MiniGames;

namespace MiniGames.SmoothieMachine { 
[System.Serializable]
public class SmoothieData : MiniGames.MiniGameData
{
}

public class SMGameManager : MiniGameBase<SMGameManager, SmoothieData>
{
	/// <summary>
	/// Order matters: the first four values index _fruitNames and are the values that PlayGame's
	/// random roll maps onto, while SMFlavor_None (4) marks that no flavor has been picked yet.
	/// </summary>
	public enum SMFlavor
	{
		SMFlavor_Strawberry,
		SMFlavor_Orange,
		SMFlavor_Grape,
		SMFlavor_Banana,
		SMFlavor_None
	};
	
	public GameObject enjoyText;			// the Enjoy emote FX sprite
	public GameObject closeButton; 			// the close button at the top right corner
	public SMUIManager uiManager; 			// the smUIManager
	
	public GameObject smoothieMachineObject; // the smoothie machine parent root
	public GameObject fruitHighlight; 		// fruit highlights in the machine for when they pick the fruit they want
	public GameObject smoothieSplash; 		// the splash for when they catch the wrong fruit
	public GameObject smoothieCup; 			// the YOUR toon hands holding the cup
	public GameObject smGrape; 				// fruits falling from machine
	public GameObject smBanana;
	public GameObject smStrawberry;
	public GameObject smOrange;
	public Camera cam;
	
	/// <summary>
	/// Ring buffer of the last 32 spawned fruits; the oldest fruit is destroyed when its slot is
	/// reused.
	/// </summary>
	private GameObject[] _fallingFruits;			// array of fruits
	private int _fallingFruitsIndex;				// counter for Spawning fruits
	private int _fruitsCaught;						// counter for number of fruits caught
	private float _timer;
	private SMFlavor 	_flavor;					// selected flavor
	private bool 		_waitingForPickAFlavor;
	/// <summary>
	/// Same order as SMFlavor, so (int)_flavor selects the name that a caught object's name must
	/// contain.
	/// </summary>
	private string[]  	_fruitNames = {"SM_Strawberry", "SM_Orange", "SM_Grape", "SM_Banana"};
	/// <summary>
	/// Set when five matching fruits are caught; it ends PlayGame's loop and makes onFruitCatch
	/// ignore any further fruit.
	/// </summary>
	public 	bool 		_gameFinished;				// if we reach the end of the game
	public  float		keyboardCupMoveSpeed = 5.0f;
		
	//Init
	public override void MStart()
	{
		base.MStart();
		Init();
	}
	
	/// <summary>
	/// Called by the UI pick buttons, and setting _flavor releases GameFlow's wait. Tints all five
	/// smoothie layers and both splash particle systems with the flavor color, and lights the
	/// matching fruit highlight.
	/// </summary>
	public void setFlavor(SMFlavor flavor)
	{
		_flavor = flavor;
		
		Color newColor;
		switch (flavor)
		{
			case SMFlavor.SMFlavor_Banana:
			fruitHighlight.transform.Find("SM_Banana_Highlight").gameObject.SetActive(true);
			newColor = new Color(255/255.0f, 205/255.0f, 0/255.0f);
			
			break;
			
			case SMFlavor.SMFlavor_Grape:
			fruitHighlight.transform.Find("SM_Grape_Highlight").gameObject.SetActive(true);
			newColor = new Color(126/255.0f, 18/255.0f, 174/255.0f);
			
			break;
			
			case SMFlavor.SMFlavor_Orange:
			fruitHighlight.transform.Find("SM_Orange_Highlight").gameObject.SetActive(true);
			newColor = new Color(255/255.0f, 111/255.0f, 0/255.0f);
			break;
			
			case SMFlavor.SMFlavor_Strawberry:
			fruitHighlight.transform.Find("SM_Strawberry_Highlight").gameObject.SetActive(true);
			newColor = new Color(233/255.0f, 20/255.0f, 20/255.0f);
			break;
			// Covers SMFlavor_None with the strawberry highlight but pure red instead of the
			// strawberry tint.
			default:				// force strawberry
			fruitHighlight.transform.Find("SM_Strawberry_Highlight").gameObject.SetActive(true);
			newColor = new Color(255/255.0f, 0/255.0f, 0/255.0f);
			break;
		}
		
		// The layers are named Smoothie_01 to Smoothie_05, and the same names are shown and hidden
		// one by one as fruit is caught.
		for (int t=1; t<=5; t++)
		{
			var itemRenderer = smoothieCup.transform.Find("Smoothie/" + "Smoothie_0" + t).GetComponent<MeshRenderer>();
			itemRenderer.material.color = newColor;
		}
		
		var smoothieSplash_Renderer = smoothieSplash.GetComponent<ParticleSystem>();
		smoothieSplash_Renderer.SetStartColor(newColor);
		
		var smoothieSplash_Goop_Renderer = smoothieSplash.transform.Find("Goop").GetComponent<ParticleSystem>();
		smoothieSplash_Goop_Renderer.SetStartColor(newColor);
	}
	
	/// <summary>
	/// Clears the flavor so GameFlow waits for a new pick, zeroes the catch count and allocates a
	/// fresh, empty fruit ring buffer.
	/// </summary>
	private void Init()
	{	
		enjoyText.SetActive( false );
		
		_flavor = SMFlavor.SMFlavor_None;
		_fallingFruits = new GameObject[32];
		_fallingFruitsIndex = 0;
		_fruitsCaught = 0;
		
		ShowCloseButton();
	}

	protected override void StartGame()
	{
		base.StartGame();
		
		StartCoroutine(GameFlow());
	}

	private IEnumerator GameFlow()
	{
		// Holds the picked flavor so it can be packed into the persistent emote data at the end of
		// the round.
		int[] choicesForEmote = new int[1];
		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(0.5f);
		uiManager.showPickAFlavor();
		_waitingForPickAFlavor = true;
		// Polls once per frame until setFlavor is called from the UI.
		while( _flavor == SMFlavor.SMFlavor_None )
		{
			yield return null;
		}
		choicesForEmote[0] = (int)_flavor;
		_waitingForPickAFlavor = false;
		
		uiManager.hidePickAFlavor();
		
		// Turn on lights and spotlight
		smoothieMachineObject.transform.Find("Machine_Lights").gameObject.SetActive(true);
		smoothieMachineObject.transform.Find("Rays").gameObject.SetActive(true);
		
		yield return new WaitForSeconds(1.0f);
		
		uiManager.showFillYourCup(_flavor);
		SMAudio.PlayCupFillPopup();
		
		yield return new WaitForSeconds(3f);
		uiManager.hideFillYourCup();

		// Blocks until PlayGame ends, that is, until five matching fruits are caught.
		yield return StartCoroutine(PlayGame());

		yield return new WaitForSeconds(1f);
		
		HideCloseButton();

		GameOver(EWinCondition.NOT_AVAILABLE);
		SMAudio.PlayEnjoy();
		
		yield return new WaitForSeconds(0.25f);
		
		// play the enjoy text
		enjoyText.SetActive( true );
		
		// Packs the picked flavor index into the value passed to SetPersistentEmote.
		int emoteData = SharedUtils.GetIntFromPersistentEmoteIndices( choicesForEmote );
		SetPersistentEmote("21810", emoteData.ToString() );
		
		yield return new WaitForSeconds( 2.5f);
		ExitGame();
	}

	public override void ExitGame()
	{
		base.ExitGame();
	}
	
	public void onFruitLand(GameObject fruit)
	{
		CoreSharedUtils.SetActive( fruit, false );
	}
	
	/// <summary>
	/// Matches by substring, so any object whose name contains the chosen fruit's name counts. With
	/// SMFlavor_None the index check fails and every catch is treated as wrong.
	/// </summary>
	public void onFruitCatch(string name)
	{
		if (!_gameFinished)
		{
			int flavorIndex = (int)_flavor;
			if (flavorIndex < _fruitNames.Length && name.Contains(_fruitNames[flavorIndex]))
			{
				_fruitsCaught++;
				CoreSharedUtils.SetActive( smoothieCup.transform.Find("Smoothie/" + "Smoothie_0" + _fruitsCaught), true );
				SMAudio.PlayFruitCorrect();
				
				// There are five layers, so the fifth correct catch ends the round.
				if (_fruitsCaught == 5)
					_gameFinished = true;
			}
			else
			{
				GameObject smth = SharedUtils.Instance( smoothieSplash ) as GameObject;
				smth.SetActive(true);
				Vector3 pos = smth.transform.position;
				pos.x = smoothieCup.transform.position.x;
				smth.transform.position = pos;
				
				// A wrong fruit removes the top layer without going below zero: with 3 caught the
				// count becomes 2 and Smoothie_03 is hidden, and with 0 caught it stays 0 and
				// Smoothie_01, already hidden, is hidden again.
				_fruitsCaught = Mathf.Max(_fruitsCaught-1, 0);
				CoreSharedUtils.SetActive( smoothieCup.transform.Find("Smoothie/" + "Smoothie_0" + (_fruitsCaught + 1)), false );
				
				SMAudio.PlayFruitWrong();
			}
		}
	}
	
	/// <summary>
	/// Clears the finish flag and sets the spawn timer to 0, so the first fruit spawns on the first
	/// frame.
	/// </summary>
	private IEnumerator PlayGame()
	{
		_gameFinished = false;
		_timer = 0.0f;
	
		while( !_gameFinished )
		{
			Vector3 temp = smoothieCup.transform.position;
			if (Input.GetMouseButton( 0 ) )
			{
				// Mouse or touch input takes priority over the keyboard. The cup's screen depth is
				// reused so ScreenToWorldPoint returns a point in the cup's plane, and only its x
				// is used.
				Vector3 p = Input.mousePosition; 
				p.z = cam.WorldToScreenPoint(temp).z;
				p = cam.ScreenToWorldPoint(p);
				
				temp.x = p.x;
			}
			else if (Input.GetAxisRaw("Horizontal") != 0) 
			{
				temp.x += Input.GetAxisRaw("Horizontal") * Time.deltaTime * keyboardCupMoveSpeed ;
			}
						
			// Need 'temp' varriable because Unity's transform.position is a get only property.
			temp.x = Mathf.Clamp(temp.x, -1.5f, 1.5f);
			// The cup's x is clamped to ±1.5, the same range in which spawnFruit drops fruit.
			smoothieCup.transform.position = temp;
			
			_timer -= Time.deltaTime;
			if( _timer <= 0.0f )
			{
				// Random.value lies in [0,1], so r is 0 to 4, and very rarely 5. Values 0 to 3
				// pick that fruit and anything above 3 becomes the chosen flavor, which gives the
				// chosen fruit about a 2 in 5 chance per spawn against 1 in 5 for each of the
				// others.
				int r = (int)(Random.value * 5);
				if (r > 3)	// Weight favorite fruit a little so the end is easier.
					r = (int)_flavor;
				spawnFruit( (SMFlavor) r );
				// The next spawn comes after 0.5 to 1.0 seconds.
				_timer = 0.5f + Random.value * 0.5f;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Any value outside the four fruits falls back to strawberry.
	/// </summary>
	private void spawnFruit(SMFlavor flavor)
	{
		GameObject temp;
		
		switch (flavor)
		{
			case SMFlavor.SMFlavor_Banana:
			temp = SharedUtils.Instance( smBanana ) as GameObject;
			break;
			
			case SMFlavor.SMFlavor_Grape:
			temp = SharedUtils.Instance( smGrape ) as GameObject;
			break;
			
			case SMFlavor.SMFlavor_Orange:
			temp = SharedUtils.Instance( smOrange ) as GameObject;
			break;
			
			case SMFlavor.SMFlavor_Strawberry:
			temp = SharedUtils.Instance( smStrawberry ) as GameObject;
			break;
			default:
			temp = SharedUtils.Instance( smStrawberry ) as GameObject;

			break;
		}
		
		Vector3 pos = temp.transform.position;
		pos.y = 4f;
		// Random x in [-1.5, 1.5], matching the cup's clamped range.
		pos.x = Random.value * 3.0f - 1.5f;
		temp.transform.position = pos;
	
		temp.SetActive( true );
		
		// Once 32 fruits have been spawned, each new fruit deactivates and destroys the fruit that
		// held its slot.
		GameObject previous = _fallingFruits[ _fallingFruitsIndex ];
		if( previous != null )
		{
			previous.SetActive( false );
			Destroy( previous );
		}
		_fallingFruits[ _fallingFruitsIndex++ ] = temp;
		if( _fallingFruitsIndex >= _fallingFruits.Length )
		{
			_fallingFruitsIndex = 0;
		}
	
		SMAudio.PlayFruitAppear();
	}	 
	
	/// <summary>
	/// Pauses only if the game is not already paused, then hides the close button and in-game
	/// popups while the quit confirmation is shown.
	/// </summary>
	public void BtnClicked_TryClose()
	{
		if (!IsPaused())
			Pause();
			
		HideCloseButton();
		uiManager.ShowQuitConfirmation();
	}

	public void HideCloseButton()
	{
		if ( closeButton )
			closeButton.SetActive(false);
		
		uiManager.hideFillYourCup();
		uiManager.hidePickAFlavor();
		SharedUtils.SetActiveUI(uiManager.grp_currentFruitIcon, false );
	}
	
	public void ShowCloseButton()
	{
		if ( closeButton )
			closeButton.SetActive(true);
		
		// Reopens the flavor picker closed by HideCloseButton if the player has not picked yet.
		if (_waitingForPickAFlavor)
			uiManager.showPickAFlavor();
	}
	
	/// <summary>
	/// StopAllCoroutines ends GameFlow and PlayGame. ResetGame must run before Init because it
	/// hides layers 1 to _fruitsCaught, and Init sets that count to 0. _waitingForPickAFlavor is
	/// cleared first so the ShowCloseButton call inside Init does not reopen the picker.
	/// </summary>
	public void RestartGame()
	{
		StopAllCoroutines();
		_waitingForPickAFlavor = false;
		
		ResetGame();
		Init();
		
		StartGame();
	}

	public void ResetGame()
	{
		SharedUtils.SetActiveUI(uiManager.grp_currentFruitIcon, false );
		CoreSharedUtils.SetActive( uiManager.spr_banana, false );
		CoreSharedUtils.SetActive( uiManager.icn_banana, false );
		CoreSharedUtils.SetActive( uiManager.spr_grape, false );
		CoreSharedUtils.SetActive( uiManager.icn_grape, false );
		CoreSharedUtils.SetActive( uiManager.spr_strawberry, false );
		CoreSharedUtils.SetActive( uiManager.icn_strawberry, false );
		CoreSharedUtils.SetActive( uiManager.spr_orange, false );
		CoreSharedUtils.SetActive( uiManager.icn_orange, false );
		
		fruitHighlight.transform.Find("SM_Banana_Highlight").gameObject.SetActive(false);
		fruitHighlight.transform.Find("SM_Grape_Highlight").gameObject.SetActive(false);
		fruitHighlight.transform.Find("SM_Orange_Highlight").gameObject.SetActive(false);
		fruitHighlight.transform.Find("SM_Strawberry_Highlight").gameObject.SetActive(false);
		
		// Hides only the layers currently counted as caught.
		for (int i=1; i<=_fruitsCaught; i++)
		{
			CoreSharedUtils.SetActive( smoothieCup.transform.Find("Smoothie/" +"Smoothie_0" + i), false );
		}
	}
}
}
