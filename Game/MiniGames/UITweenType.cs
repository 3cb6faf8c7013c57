namespace MiniGames
{
	/// <summary>
	/// Tween group numbers of the race minigames' UI (the group set on each UITweener in the
	/// scene), passed to UIUtils.PlayTweenGroup.
	/// </summary>
	public static class UITweenType
	{
		public const int MovingLayouts = 100;
		public const int LayoutsDone = 101;
		public const int WaitingTxtPanels = 102;
		public const int WaitingScreenBG = 103;
		public const int WaitingScreenEnd = 104;
		public const int ReadySetGo = 105;
		public const int QuitPopup = 106;
		public const int QuitPopupEnd = 107;
		public const int BoostGrowAnimate = 108;
		public const int SplashPerfectXp = 109;
		public const int SplashResultPerfectRace = 110;
		public const int SplashResultPosition1 = 111;
		public const int ResultScreen = 112;
		public const int ResultsScreenEnd = 113;
		public const int SplashResultPosition2 = 114;
		public const int SplashResultPosition3 = 115;
	}
}
