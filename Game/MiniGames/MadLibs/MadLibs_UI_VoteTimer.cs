/*
 * Sets the category label, then passes the time getter on to the base timer group's Open.
 */
using DG.DeInspektor.Attributes;
using MiniGames.UI;
using UnityEngine;

namespace MiniGames.MadLibs
{
	/// <summary>
	/// Container for timer visual representation 
	/// </summary>
	public class MadLibs_UI_VoteTimer : MGUITimerGroup
	{
		#region PUBLIC METHODS
		public void Open(string inWordCategoryText, TimeGetter inTimeGetter)
		{
			_categoryLabel.text = inWordCategoryText;
			Open(inTimeGetter);
		}
		#endregion
		
		
		#region INSPECTOR FIELDS
		[SerializeField]
		private UILabel _categoryLabel;
		#endregion
	}
}
