/// <summary>
/// The offline server's screen answers: the XP ("#pp", pack points) that an action earns (the XP
/// total is kept in the save; each level takes GlobalChartData's PointsPerLevel more points) and a
/// language change ("fl"), answered with the language asked for.
/// </summary>
public partial class FakeServerManager
{
	private const string POINTS_PER_LEVEL_ID = "45701";

	partial void HandleScreens(string inCmd, string[] inParams, ref bool ioHandled)
	{
		int language;
		if (!ioHandled && inCmd == "fl" && inParams.Length > 0 && int.TryParse(inParams[0], out language))
		{
			ioHandled = true;
			Reply("fl", FROM_SERVER, language.ToString());
		}
	}

	/// <summary>
	/// Adds the XP of the PackPointsChartData row named after the request that earned it (e.g.
	/// "mg", a game's gems) and pushes "#pp" level, total, points toward the next level, points
	/// needed, then the one earned row and its XP.
	/// </summary>
	private void AwardPoints(string inAction)
	{
		PackPointsDef def = ChartDataObject<PackPointsDef, PackPointsChartData>.instance.defList.Find(d => d.defName == inAction);
		int perLevel = GlobalChartData.GetIntWithDefID(POINTS_PER_LEVEL_ID, 0);
		if (def == null || def.userXp <= 0 || perLevel <= 0)
		{
			return;
		}
		int total = (Save.Keys.Contains("xp") ? (int)Save["xp"] : 0) + def.userXp;
		Save["xp"] = total;
		Store();
		Reply("#pp", FROM_SERVER, (total / perLevel).ToString(), total.ToString(), (total % perLevel).ToString(), perLevel.ToString(),
			"1", def.defID, def.userXp.ToString());
	}
}
