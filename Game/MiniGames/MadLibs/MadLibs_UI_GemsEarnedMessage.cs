using DG.DeInspektor.Attributes;
using MiniGames.UI;
using UnityEngine;

namespace MiniGames.MadLibs
{
	/// <summary>
	/// Lets the player know that they earned gems, and for how many
	/// </summary>
	public class MadLibs_UI_GemsEarnedMessage : MGUITimedGroup
	{

#region PUBLIC METHODS
		/// <summary>
		/// Start a countdown telling the player they earned an amount of gems
		/// </summary>
		public void Open(int inGemAmount)
		{
			// The label reads, for example, "+5" for five gems.
			_gemsEarnedLabel.text = "+" + inGemAmount;
			// The timed base group closes the message on its own.
			base.Open();
		}
#endregion	
		
#region INSPECTOR FIELDS
		[SerializeField]
		private UILabel _gemsEarnedLabel;
#endregion
	}
}
