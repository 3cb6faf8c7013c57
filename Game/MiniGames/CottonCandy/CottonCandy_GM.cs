/*
 * Runs the cotton candy mini-game. Init greys the machine, restores the floss and, after a second,
 * brings in the cone stand. Clicking a sugar box colours and starts the floss, and collecting
 * floss pieces raises endSugar. LateUpdate watches endSugar and the three blob objects to advance
 * sugarBlob. It calls Reset after the first and second blobs and EndGame once after the third.
 * EndGame packs the cone, style and flavours into a persistent emote value, which
 * BuildCottonCandyEmote later decodes to load and tint the emote.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.CottonCandy
{
	/// <summary>
	/// Cotton candy GameManager.
	/// </summary>
	public class CottonCandy_GM : MiniGameBase<CottonCandy_GM, CottonCandyData> 
	{
		public GameObject cone;
		public GameObject[] cones;
		public GameObject coneStand;
		public GameObject sugar;
		public GameObject sugar2;
		public GameObject sugar3;
		public GameObject[] sugarBoxes;
		public GameObject flossCollision;
		public Camera mainCam;
		public GameObject floss;
		public GameObject animatedFloss;
		public Material flossMaterial;
		public Material sugarMaterial;
		public Material machineMat;
		public Material machineCenterMat;
		public GameObject machineCenter;
		public GameObject machineCollider;
		/// <summary>
		/// Counts finished bottom floss pieces for the current blob: Floss raises it, a sugar box
		/// click zeroes it, and LateUpdate treats exactly 4 as a completed blob.
		/// </summary>
		public int endSugar = 0;
		/// <summary>
		/// Index of the blob being made, 0 to 2 during play and set to 3 when the third blob
		/// completes. Floss and SugarBoxes branch on it to pick the blob object and the flavour
		/// slot.
		/// </summary>
		public int sugarBlob = 0;
		public float minRand = 0f;
		public float maxRand = 0.2f;
		/// <summary>
		/// Hold the (int)SugarColor values picked for the first, second and third blob; SugarType
		/// and EndGame read them.
		/// </summary>
		public int sugarFlavor1 = 0;
		public int sugarFlavor2 = 0;
		public int sugarFlavor3 = 0;
		public int sugarStyle = 0;
		public int coneStyle = 0;
		public Collider coneCollider;
		public GameObject[] flossModels;
		/// <summary>
		/// Floss disables all of these whenever the player touches a floss piece. Reset turns them
		/// back on, and EndGame turns them off for the rest of the round.
		/// </summary>
		public BoxCollider[] boxColliders;

		//Sugar Colors
		[Header("Sugar Colors")]
		public Color sugarBoxWhite;
		public Color sugarBoxBlack;
		public Color sugarBoxBlue;
		public Color sugarBoxGreen;
		public Color sugarBoxOrange;
		public Color sugarBoxRed;
		public Color sugarBoxYellow;
		public Color sugarBoxPurple;

		//UI
		[Header("UI")]
		public GameObject doneButton;
		public GameObject closeButton;
		public GameObject popup_QuitConfirmation;
		public GameObject coneText;
		public GameObject flavorText;
		public GameObject yummyText;

		/// <summary>
		/// Private variables.
		/// </summary>
		///
		private int _doneButtonPushed = 0;
		/// <summary>
		/// Makes LateUpdate call EndGame only once, since the third-blob condition stays true on
		/// later frames.
		/// </summary>
		private bool _finalCheck = false;

		/// <summary>
		/// Start the game
		/// </summary>
		public override void MStart() 
		{
			base.MStart();

			Init();
		}

		/// <summary>
		/// Init
		/// </summary>
		///
		private void Init()
		{
			coneText.SetActive(false);
			flavorText.SetActive(false);
			yummyText.SetActive(false);
			coneStand.SetActive(false);
			doneButton.SetActive(false);
			machineCollider.SetActive(false);
			Animator machineCamAnim = mainCam.GetComponent<Animator>();
			machineCamAnim.ResetTrigger("CameraTransition");
			// Grey marks the machine as idle; a sugar box click sets both colours back to white.
			// Changing a Material's colour affects every renderer that shares it.
			machineMat.color = new Color(0.5f,0.5f,0.5f);
			machineCenterMat.color = new Color(0.5f, 0.5f, 0.5f);

			//Enable all floss pieces
			for (int i = 0; i < floss.transform.childCount; i++)
			{
				// Every floss piece becomes active again, since Floss hides each piece as it is
				// collected.
				floss.transform.GetChild(i).gameObject.SetActive(true);
			}

			for (int i = 0; i < sugarBoxes.Length; i++)
			{
				sugarBoxes[i].GetComponent<Collider>().enabled = true;
			}
			cone.GetComponent<Animator>().ResetTrigger("Rotate_Down");
			cone.GetComponent<Animator>().SetTrigger("Rotate_Up");
			coneCollider.enabled = false;

			floss.SetActive(false);
			endSugar = 0;
			// Invoke looks the method up by name after one second, so renaming BoxEnter stops the
			// cone stand from appearing.
			Invoke("BoxEnter", 1f);
			ShowCloseButton();
		}

		/// <summary>
		/// Box/cone stand entry
		/// </summary>
		///
		public void BoxEnter()
		{
			if (coneStand != null)
			{
				coneStand.SetActive(true);
			}
			if (coneText != null)
			{
				coneText.SetActive(true);
			}
			CottonCandyAudio.PlayConeEnter();
		}

		/// <summary>
		/// Resetting the puzzle after the blob is taken away
		/// </summary>
		///
		void LateUpdate()
		{
			// A completed blob is identified by which blob object is showing: Floss shows sugar,
			// then sugar2 while hiding sugar, then sugar3 while hiding sugar2. Example: after the
			// first blob, endSugar is 4 and sugar is active, so sugarBlob becomes 1 and Reset
			// runs. Reset leaves endSugar alone, so this repeats every frame until a sugar box
			// click zeroes it, re-applying the same state each time.
			if (endSugar == 4 && sugar.activeSelf == true)
			{
				sugarBlob = 1;
				if (_doneButtonPushed != 1)
				{
					Reset();
				}
			}
			if (endSugar == 4 && sugar2.activeSelf == true)
			{
				sugarBlob = 2;
				if (_doneButtonPushed != 1)
				{
					Reset();
				}
			}
			// The third blob ends the game, and sugarBlob 3 tells EndGame to store three separate
			// flavours.
			if (endSugar == 4 && sugar3.activeSelf == true)
			{
				sugarBlob = 3;
				if (_finalCheck == false)
				{
					EndGame();
					_finalCheck = true;
				}
			}
		}

		/// <summary>
		/// Reset the game
		/// </summary>
		///
		public void Reset()
		{
			// Prepares for the next flavour without touching sugarBlob or endSugar. It hides the
			// floss, shows the done button, and re-enables the box colliders and floss models so a
			// new box can be picked.
			flossCollision.SetActive(false);
			floss.SetActive(false);
			doneButton.SetActive(true);
			machineCollider.SetActive(false);
			coneCollider.enabled = false;
			cone.GetComponent<Animator>().ResetTrigger("Rotate_Down");
			cone.GetComponent<Animator>().SetTrigger("Rotate_Up");

			foreach (BoxCollider col in boxColliders)
			{
				if (col != null)
				{
					col.enabled = true;
				}
			}

			foreach (GameObject go in flossModels)
			{
				if (go != null)
				{
					go.SetActive(true);
				}
			}
		}

		/// <summary>
		/// End the puzzle / complete playthrough and add emote to Stingray
		/// </summary>
		///
		public void EndGame()
		{
			_doneButtonPushed = 1;
			closeButton.SetActive(false);

			//Disable cone box colliders
			foreach (BoxCollider col in boxColliders)
			{
				if (col != null)
				{
					col.enabled = false;
				}
			}
			machineCollider.SetActive(false);
			cone.GetComponent<Animator>().ResetTrigger("Rotate_Down");
			cone.GetComponent<Animator>().SetTrigger("Rotate_Up");
			// Packs five slots: cone style, sugar style, then the flavours for the red, green and
			// blue channels, in the order BuildCottonCandyEmote reads them back.
			int[] tempIndices = new int[5];
			tempIndices[0] = coneStyle;
			tempIndices[1] = sugarStyle;
			// The slots follow how SugarBoxes paints channels, where each new blob overwrites only
			// the later channels. With two blobs of flavours 3 then 5, the slots become 3, 5, 5. A
			// sugarBlob outside 1 to 3 leaves all three flavour slots at 0.
			if (sugarBlob == 1)
			{
				tempIndices[2] = sugarFlavor1;
				tempIndices[3] = sugarFlavor1;
				tempIndices[4] = sugarFlavor1;
			}

			if (sugarBlob == 2)
			{
				tempIndices[2] = sugarFlavor1;
				tempIndices[3] = sugarFlavor2;
				tempIndices[4] = sugarFlavor2;
			}

			if (sugarBlob == 3)
			{
				tempIndices[2] = sugarFlavor1;
				tempIndices[3] = sugarFlavor2;
				tempIndices[4] = sugarFlavor3;
			}
			int actionInt = SharedUtils.GetIntFromPersistentEmoteIndices(tempIndices);
			// The packed int is stored as a string option for this emote definition.
			SetPersistentEmote("37896", "" + actionInt.ToString());

			yummyText.SetActive(true);
			doneButton.SetActive(false);
			CottonCandyAudio.PlayEnjoy();
			CottonCandyAudio.PlayStngrYummy();
			// The exit waits two seconds after the message and sounds start.
			Invoke("ExitGame", 2f);
		}

		/// <summary>
		/// Determine style based on player taps
		/// </summary>
		///
		public void SugarType()
		{
			// Only these exact flavour triples map to styles 0 to 5; anything else gives 6. This
			// runs after every box click, so slots not yet picked still hold their old value.
			// After a restart, picking 7 first gives (7, 0, 0) and style 6, and only three picks
			// of 7 give style 4.
			if (sugarFlavor1 == 0 && sugarFlavor2 == 3 && sugarFlavor3 == 0)
			{
				sugarStyle = 0;
			}
			else if (sugarFlavor1 == 3 && sugarFlavor2 == 5 && sugarFlavor3 == 7)
			{
				sugarStyle = 1;
			}
			else if (sugarFlavor1 == 5 && sugarFlavor2 == 6 && sugarFlavor3 == 6)
			{
				sugarStyle = 2;
			}
			else if (sugarFlavor1 == 1 && sugarFlavor2 == 0 && sugarFlavor3 == 1)
			{
				sugarStyle = 3;
			}
			else if (sugarFlavor1 == 7 && sugarFlavor2 == 7 && sugarFlavor3 == 7)
			{
				sugarStyle = 4;
			}
			else if (sugarFlavor1 == 5 && sugarFlavor2 == 5 && sugarFlavor3 == 5)
			{
				sugarStyle = 5;
			}
			else
			{
				sugarStyle = 6;
			}
		}

		protected override void StartGame()
		{
			base.StartGame();
		}

		public override void ExitGame()
		{
			base.ExitGame();
		}

		/// <summary>
		/// Close the game
		/// </summary>
		///
		public void BtnClicked_TryClose()
		{
			// Closing first asks for confirmation and pauses the game; the Yes, No and Restart
			// handlers below each unpause it.
			HideCloseButton();
			ShowQuitConfirmation();
			if(!IsPaused()) Pause();
		}

		/// <summary>
		/// Close/Open Functions
		/// </summary>
		///
		public void HideCloseButton()
		{
			if(closeButton) closeButton.SetActive(false);
		}

		public void ShowCloseButton()
		{
			if(closeButton) closeButton.SetActive(true);
		}

		/// <summary>
		/// Restart the game
		/// </summary>
		///
		public void RestartGame()
		{
			StopAllCoroutines();

			// Init runs first: it hides the cone stand and schedules BoxEnter one second later,
			// which brings the stand back after the resets below.
			Init();

			Animator machineCamAnim = mainCam.GetComponent<Animator>();
			machineCamAnim.SetTrigger("Reset");
			Animator coneStandAnim = coneStand.GetComponent<Animator>();
			coneStandAnim.SetTrigger("Reset");

			for (int i = 0; i < sugarBoxes.Length; i++)
			{
				// Hides every sugar box and cone object, then clears all picks, so the next round
				// starts at the first blob with all flavours at 0.
				sugarBoxes[i].SetActive(false);
			}

			for (int i = 0; i < cones.Length; i++)
			{
				cones[i].SetActive(false);
			}

			sugar.SetActive(false);
			sugar2.SetActive(false);
			sugar3.SetActive(false);

			sugarStyle = 0;
			coneStyle = 0;
			sugarBlob = 0;
			sugarFlavor1 = 0;
			sugarFlavor2 = 0;
			sugarFlavor3 = 0;
			
			for (int i = 0; i < coneStand.transform.childCount; i++)
			{
				coneStand.transform.GetChild(i).gameObject.SetActive(true);
			}

			StartGame();
		}

		#region QuitConfirmation
		/// <summary>
		/// Tween group indices passed to UIUtils.PlayTweenGroup to show and to hide the quit popup.
		/// </summary>
		public int popup_QuitConfirmationTweenIn = 3;
		public int popup_QuitConfirmationTweenOut = 4;
		public void ShowQuitConfirmation()
		{
			popup_QuitConfirmation.SetActive(true);
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn);
		}
		
		public void HideQuitConfirmation()
		{
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut);
		}

		public void BtnClicked_QuitConfirmationYes()
		{
			UnPause();
			ExitGame();
		}

		public void BtnClicked_QuitConfirmationNo()
		{
			UnPause();
			ShowCloseButton();
			HideQuitConfirmation();
		}

		public void BtnClicked_QuitConfirmationRestart()
		{
			UnPause();
			RestartGame();
			HideQuitConfirmation();
		}
		#endregion

		#region Cotton Candy Emote Functions
		/// <summary>
		/// One colour per SugarColor member in enum order, because it is indexed by the stored
		/// flavour values.
		/// </summary>
		private static Color[] cottonCandyColors = new Color[] { new Color32(251, 251, 251, 255), new Color32(50, 50, 50, 255), new Color32(132, 61, 206, 255), new Color32(73, 194, 244, 255), new Color32(93, 212, 95, 255), new Color32(251, 225, 57, 255), new Color32(255, 138, 58, 255), new Color32(240, 83, 171, 255) };

		/// <summary>
		/// Rebuilds a saved cotton candy emote. The option string is decoded back into the five
		/// slots packed by EndGame, and slot i picks an entry from the i-th bundle ID list. Each
		/// piece is then loaded, instantiated and parented under emoteParentObject in turn,
		/// skipping empty lists and unknown defs. The code assumes indicies has an entry for every
		/// list and at least five entries.
		/// </summary>
		public static IEnumerator BuildCottonCandyEmote(string emoteDefId, string emoteOptions, GameObject emoteParentObject)
		{
			List<List<string>> bundleIDLists = SharedUtils.GetPersistentEmoteBundleIDsWithEmoteDefID(emoteDefId);
			int[] indicies = SharedUtils.GetPersistentEmoteIndicesFromInt(emoteOptions);

			GameObject cottonCandyPiece = null;
			for(int i = 0; i < bundleIDLists.Count; i++)
			{
				List<string> manifestDefIDs = bundleIDLists[i];
				if(manifestDefIDs.Count <= 0) continue;

				BundleIDDef emotePieceDef = BundleIDChartData.GetDefWithDefID(manifestDefIDs[indicies[i]]);
				if(emotePieceDef == null) continue;

				GameObject emotePiece = null;
				// Each load is awaited through the GCR coroutine host before the next one starts,
				// so pieces are parented in list order.
				yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(emotePieceDef.path, (loadedAsset) => { emotePiece = loadedAsset; }, BundleLoadType.InstantiateAsset, BundleQueue.UI));
				if(emotePiece)
				{
					emotePiece.transform.parent = emoteParentObject.transform;
					// Slot 1 holds the sugar style, so its piece is the candy body that gets
					// tinted.
					if(i == 1)
					{
						cottonCandyPiece = emotePiece;
					}
				}
			}

			// Cotton candy
			if (cottonCandyPiece != null)
			{
				// Slots 2 to 4 hold the flavours for the red, green and blue channels, matching
				// EndGame.
				int currIndex = 2; 
				Renderer cottonCandyRenderer = cottonCandyPiece.GetComponentInChildren<Renderer>();
				// Renderer.material gives this renderer its own copy of the material, so tinting
				// one emote does not change the others.
				Material cottonCandyMat = cottonCandyRenderer.material;
				if (cottonCandyMat != null)
				{
					cottonCandyMat.SetColor("_RedColor", cottonCandyColors[indicies[currIndex++]]);
					cottonCandyMat.SetColor("_GreenColor", cottonCandyColors[indicies[currIndex++]]);
					cottonCandyMat.SetColor("_BlueColor", cottonCandyColors[indicies[currIndex++]]);
				}
			}
		}
		#endregion
	}
}
