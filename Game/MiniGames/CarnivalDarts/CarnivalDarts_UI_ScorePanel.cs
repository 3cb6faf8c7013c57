/*
 * Shows the current score and the high score, rewriting the score on each OnPointsEarned event and
 * the high score too when the event flags a new high. Reset removes both subscriptions, so
 * Initialize must be called again for the next round.
 */
namespace MiniGames.CarnivalDarts
{
	using UnityEngine;

	public class CarnivalDarts_UI_ScorePanel : MonoBehaviour
	{
		[SerializeField]
		private UILabel _scoreLabel;
		[SerializeField]
		private UILabel _highScoreLabel;

		public void Initialize(int inHighScore) {
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnPointsEarned += OnPointsEarned;
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayReset += OnReset;

			_scoreLabel.text = "0";
			_highScoreLabel.text = inHighScore.ToString();
		}

		private void OnPointsEarned(int inCurrentPoints, bool inIsHighScore) {
			_scoreLabel.text = inCurrentPoints.ToString();

			if (inIsHighScore) {
				_highScoreLabel.text = inCurrentPoints.ToString();
			}
		}

		private void OnReset() {
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnPointsEarned -= OnPointsEarned;
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayReset -= OnReset;
		}
	}
}
