/*
 * Shows the finished story in a UI group. Open with text stores the title and body, then opens.
 * The parameterless Open does nothing while no story is stored, and closing clears the story, so a
 * later bare Open does nothing until new text arrives.
 */
using DG.DeInspektor.Attributes;
using UnityEngine;


namespace MiniGames.MadLibs
{	
	[DeComponentDescription("UI group responsible for displaying the finished MadLib Story")]
	public class MadLibs_UI_FinishedStoryDisplay : MiniGames.UI.MGUIGroup
	{
		public void Open(string inStoryTitle, string inStory)
		{
			// Null or empty story text is ignored, which leaves any earlier title and story in
			// place.
			if(string.IsNullOrEmpty(inStory))
				return;
			
			_title = inStoryTitle;
			_story = inStory;			
			Open();
		}
		
		public override void Open()
		{
			if(_story == null)
				return;

			SetStoryTitle();
			SetStoryContent();			
			base.Open();
		}
		
		protected override void OnCloseComplete()
		{
			base.OnCloseComplete();
			_story = null;
		}
		
		private void SetStoryTitle()
		{
			_storyTitleLabel.text = _title;
		}
		
		private void SetStoryContent()
		{
			_storyContentLabel.text = _story;
		}

		[SerializeField]
		private UILabel _storyTitleLabel = null;

		[SerializeField]
		private UILabel _storyContentLabel = null;
		
		private string _title;
		private string _story;
	}
}
