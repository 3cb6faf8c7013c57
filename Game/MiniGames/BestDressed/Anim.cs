namespace MiniGames.BestDressed
{
	/// <summary>
	/// Tween group numbers of the BestDressed stage UI (the group set on each UITweener in the
	/// scene), passed to UIUtils.PlayTweenGroup.
	/// </summary>
	public enum Anim
	{
		newTheme_in = 100,
		dressedYourBestConfirmation_in,
		voteButton01_in,
		andtheWinnersAre_in,
		results_in,
		happyEmote_in,
		exitConfirmation_in,
	}
}
