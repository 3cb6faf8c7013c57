/*
 * Lets the player pick a sugar colour by clicking a box. The click starts the machine spinning,
 * tints the floss, records the colour as the current blob's flavour and paints that blob's colour
 * channels. Clearing endSugar and recomputing the style on every click tie each click into
 * CottonCandy_GM's round logic.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Sugar Box colors
/// </summary>
///
public enum SugarColor
{
	/// <summary>
	/// Member values are stored as sugarFlavor values and later index the game manager's candy
	/// colour array, so their order matters.
	/// </summary>
	White,
	Black,
	Purple,
	Blue,
	Green,
	Yellow,
	Orange,
	Red
}

public class SugarBoxes : MonoBehaviour 
{
	public SugarColor mySugarColor;
	public MiniGames.CottonCandy.CottonCandy_GM cc;

	void OnMouseEnter()
	{
		MiniGames.CottonCandy.CottonCandyAudio.PlayCottonRollover();
	}

	private void OnMouseDown()
	{
		// A click is ignored when a UI element is under the pointer, that is, when the hovered
		// object is not the fall-through object.
		bool didHitObject = UICamera.hoveredObject != UICamera.fallThrough;
		if (didHitObject)
		// hide mouse over effect when clicking sound/grants
		{
			return;
		}

		MiniGames.CottonCandy.CottonCandyAudio.PlayCottonSelect();
		// The spin animation and its sound start only if the animated floss is not already
		// showing.
		if (!cc.animatedFloss.activeSelf)
		{
			cc.animatedFloss.SetActive(true);
			Animator machineAnimator = cc.machineCenter.GetComponent<Animator>();
			if (machineAnimator != null)
			{
				machineAnimator.SetTrigger("Machine_Spin");
				MiniGames.CottonCandy.CottonCandyAudio.PlayCottonSpun();
			}
			
		}
		if (cc.floss.activeSelf)
		{
			cc.floss.SetActive(false);
		}
		cc.machineMat.color = new Color(1, 1, 1);
		cc.machineCenterMat.color = new Color(1, 1, 1);

		cc.machineCollider.SetActive(true);

		// Stays null only for a value outside the enum, in which case no flavour is recorded.
		Color? color = null;
		switch (mySugarColor)
		{
			case SugarColor.White:
			{
				color = cc.sugarBoxWhite;
				break;
			}
			case SugarColor.Black:
			{
				color = cc.sugarBoxBlack;
				break;
			}
			case SugarColor.Purple:
			{
				color = cc.sugarBoxPurple;
				break;
			}
			case SugarColor.Blue:
			{
				color = cc.sugarBoxBlue;
				break;
			}
			case SugarColor.Green:
			{
				color = cc.sugarBoxGreen;
				break;
			}
			case SugarColor.Yellow:
			{
				color = cc.sugarBoxYellow;
				break;
			}
			case SugarColor.Orange:
			{
				color = cc.sugarBoxOrange;
				break;
			}
			case SugarColor.Red:
			{
				color = cc.sugarBoxRed;
				break;
			}
		}

		if (color.HasValue)
		{
			cc.flossMaterial.color = color.Value;
			// Each pick overwrites the current and later channels: the first pick paints all
			// three, the second green and blue, the third only blue. Picking Blue, then Red, then
			// Red leaves red as Blue and green and blue as Red, matching the slots EndGame stores.
			if (cc.sugarBlob == 0)
			{
				cc.sugarFlavor1 = (int)mySugarColor;
				SetCottonCandyColors(color, color, color);
			}
			else if (cc.sugarBlob == 1)
			{
				cc.sugarFlavor2 = (int)mySugarColor;
				SetCottonCandyColors(null, color, color);
			}
			else if (cc.sugarBlob == 2)
			{
				cc.sugarFlavor3 = (int)mySugarColor;
				SetCottonCandyColors(null, null, color);
			}
		}
		
		cc.SugarType();
		// Zeroing endSugar starts a fresh floss count for this blob and stops LateUpdate from
		// re-running Reset.
		cc.endSugar = 0;
		cc.flavorText.SetActive(false);
	}

	/// <summary>
	/// Sets the cotton candy colors.
	/// </summary>
	///
	private void SetCottonCandyColors(Color? color1, Color? color2, Color? color3)
	{
		// Null channels keep their current colour, and every write goes to the children of
		// cc.sugar.
		if (cc.sugarMaterial != null)
		{
			if (color1 != null)
			{
				cc.sugar.transform.SetAllChildColors("_RedColor", (Color)color1);
			}

			if (color2 != null)
			{
				cc.sugar.transform.SetAllChildColors("_GreenColor", (Color)color2);
			}

			if (color3 != null)
			{
				cc.sugar.transform.SetAllChildColors("_BlueColor", (Color)color3);
			}
		}
	}
}
