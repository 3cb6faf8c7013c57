using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// GemsSent reads the gems a game queued for the server; GetField reads a game's private state.
	/// </summary>
	internal static class MiniGameScene
	{
		/// <summary>The gems the game gave, queued for the server's "mg" (no gem serial offline yet).</summary>
		internal static int[] GemsSent()
		{
			return MinigameXtHandler.gemQueue.Select(g => g.amount).ToArray();
		}

		internal static object GetField(object inTarget, string inField)
		{
			FieldInfo f = null;
			for (Type t = inTarget.GetType(); f == null && t != null; t = t.BaseType)
			{
				f = t.GetField(inField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			}
			Assert.NotNull(f);
			return f.GetValue(inTarget);
		}
	}
}
