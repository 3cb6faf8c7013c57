using System;
using System.Linq;
using MiniGames;
using MiniGames.CottonCandy;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// The running program for a minigame round: the program as the start runs it, offline in the
	/// hub (PvpTestBase: online), and the game launched from there (FromStart), with the gems the
	/// server paid since.
	/// </summary>
	public abstract class MiniGameTestBase : IDisposable
	{
		private int _startGems;
		private bool _booted;

		public virtual void Dispose()
		{
			if (_booted)
				Screens.ScreenWorld.Leave();
		}

		/// <summary>The program as the start runs it (offline, in the hub), once a test.</summary>
		internal virtual void Boot()
		{
			if (_booted)
				return;
			_booted = true;
			Screens.ScreenWorld.Boot();
		}

		/// <summary>Runs frames until the condition holds (about a minute of game time at most).</summary>
		internal virtual bool RunUntil(Func<bool> inCondition)
		{
			return Player.RunUntil(inCondition, 3000);
		}

		/// <summary>
		/// The program as the start runs it, in the hub; the game launched from there
		/// (SharedUtils.LoadMiniGame, a games list tile's call), its level made by the start's scene
		/// loader (Start/Scenes.cs). inClosePopups: the hub's first popups closed first, as the player
		/// does; inSettleFrames: the frames run once the game has started.
		/// </summary>
		internal T FromStart<T>(string inMiniGameID, bool inClosePopups = false, int inSettleFrames = 2) where T : MiniGameBase
		{
			Boot();
			for (int i = 0; inClosePopups && i < 5; i++)
			{
				Player.RunSeconds(1f);
				foreach (FENSANOR.NGUI.AJPWWindow window in UnityEngine.Object.FindObjectsOfType<FENSANOR.NGUI.AJPWWindow>())
				{
					if (window.IsOpen && !(window is UI_HUD))
						window.Close();
				}
			}
			_startGems = UserInfo.Me.Gems;
			SharedUtils.LoadMiniGame(inMiniGameID);
			Assert.True(RunUntil(() => MiniGameBase.baseInstance is T && MiniGameBase.baseInstance.IsManagedStarted && !LevelManager.IsLoading && !CoreLoadingManager.IsLoading));
			Player.Run(inSettleFrames);
			Assert.Equal(ELevelType.MINIGAME, RoomManager.instance.CurrentLevelDef.levelType);
			return (T)MiniGameBase.baseInstance;
		}

		/// <summary>The gems the server has added to the account since the game began.</summary>
		internal int GemsEarned()
		{
			Player.Run(6);
			return UserInfo.Me.Gems - _startGems;
		}
	}

	/// <summary>
	/// A PVP invite the offline server declines, as the server's answer comes in through the router.
	/// </summary>
	public class PvpInviteTests : MiniGameTestBase
	{
		[Fact]
		public void AnInviteNobodyCanTakeEndsAndAllowsTheNext()
		{
			Boot();
			string ended = null;
			CoreMessageManager.AddListener("Nework.mpic", m => ended = m.GetParam<string>("message"));

			MinigameXtHandler.sendMinigamePvpInvite("90113", "buddy");
			Assert.False(MinigameXtHandler.canSendPvpInvite());
			Assert.True(Player.RunUntil(() => ended != null, 30));
			Assert.Equal("1", ended);
			Assert.True(MinigameXtHandler.canSendPvpInvite());
		}
	}

	/// <summary>
	/// The framework's rules (gems, pause) and the games A–C.
	/// </summary>
	public class MiniGameRoundTests : MiniGameTestBase
	{
		private CottonCandy_GM NewCottonCandy()
		{
			return FromStart<CottonCandy_GM>("90109");
		}

		[Fact]
		public void GemsGoToTheServerOnceEachAndASecondGiftWaitsForTheNextSerial()
		{
			CottonCandy_GM game = NewCottonCandy();
			game.GiveGems(3);
			game.GiveGems(0);
			game.GiveGems(7);
			Assert.Equal(new[] { 7 }, MinigameXtHandler.gemQueue.Select(g => g.amount).ToArray());
			Assert.Equal(10, GemsEarned());
			Assert.Empty(MinigameXtHandler.gemQueue);
		}

		[Fact]
		public void PauseIsCountedAndStopsTime()
		{
			CottonCandy_GM game = NewCottonCandy();
			game.Pause();
			game.Pause();
			Assert.Equal(0f, Time.timeScale);
			game.UnPause();
			Assert.True(game.IsPaused());
			game.UnPause();
			Assert.False(game.IsPaused());
			Assert.Equal(1f, Time.timeScale);
		}

		[Theory]
		[InlineData(0, 3, 0, 0)]
		[InlineData(3, 5, 7, 1)]
		[InlineData(5, 6, 6, 2)]
		[InlineData(1, 0, 1, 3)]
		[InlineData(7, 7, 7, 4)]
		[InlineData(5, 5, 5, 5)]
		[InlineData(2, 2, 2, 6)]
		public void CottonCandyStyleComesFromTheThreeSugars(int inF1, int inF2, int inF3, int inStyle)
		{
			CottonCandy_GM game = NewCottonCandy();
			Player.RunSeconds(1.5f);
			RoundsAtoLTests.MakeCottonCandy(game, ConeType.Plain, (SugarColor)inF1, (SugarColor)inF2, (SugarColor)inF3);
			Assert.Equal(inStyle, game.sugarStyle);
		}
	}
}
