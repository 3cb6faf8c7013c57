using LitJson;

/// <summary>
/// The offline server's social answers: achievement progress ("qpr", "qpsp" → "qu" for each
/// achievement of the Achievements chart that the request's tags trigger) and collecting a
/// completed one ("qc"), kept in the local save as def id → [progress, status].
/// </summary>
public partial class FakeServerManager
{
	partial void HandleSocial(string inCmd, string[] inParams, ref bool ioHandled)
	{
		if (ioHandled)
		{
			return;
		}
		switch (inCmd)
		{
			case "qpr":
			case "qpsp":
				HandleAchievementProgress(inParams, inCmd == "qpsp");
				ioHandled = true;
				break;
			case "qc":
				HandleAchievementCollect(Param(inParams, 0));
				ioHandled = true;
				break;
		}
	}

	private JsonData Achievements
	{
		get
		{
			if (!Save.Keys.Contains("achievements"))
			{
				JsonData achievements = new JsonData();
				achievements.SetJsonType(JsonType.Object);
				Save["achievements"] = achievements;
			}
			return Save["achievements"];
		}
	}

	/// <summary>
	/// qpr: tag count, tags, amount, def id ("-1": every achievement with one of the tags, else only
	/// that def or those naming it among their triggers). qpsp sets the progress instead of adding.
	/// </summary>
	private void HandleAchievementProgress(string[] inParams, bool inSetProgress)
	{
		int count;
		int.TryParse(Param(inParams, 0), out count);
		System.Collections.Generic.List<string> tags = new System.Collections.Generic.List<string>();
		for (int i = 0; i < count; i++)
		{
			tags.Add(Param(inParams, 1 + i));
		}
		int amount;
		int.TryParse(Param(inParams, count + 1), out amount);
		string defId = Param(inParams, count + 2);
		foreach (AchievementsDef def in ChartDataObject<AchievementsDef, AchievementsChartData>.instance.defList)
		{
			if (!def.triggerDefIDs.Exists(tags.Contains) || (defId != "-1" && def.defID != defId && !def.triggerDefIDs.Contains(defId)))
			{
				continue;
			}
			if (!Achievements.Keys.Contains(def.defID))
			{
				JsonData fresh = new JsonData();
				fresh.Add(0);
				fresh.Add(0);
				Achievements[def.defID] = fresh;
			}
			JsonData state = Achievements[def.defID];
			if ((int)state[1] != 0)
			{
				continue;
			}
			int progress = inSetProgress ? System.Math.Max((int)state[0], amount) : (int)state[0] + amount;
			state[0] = System.Math.Min(progress, def.targetValueInt);
			state[1] = (int)state[0] >= def.targetValueInt ? 1 : 0;
			Reply("qu", FROM_SERVER, def.defID, state[0].ToString(), def.targetValueInt.ToString(), state[1].ToString());
		}
		Store();
	}

	private void HandleAchievementCollect(string inDefId)
	{
		bool completed = Achievements.Keys.Contains(inDefId) && (int)Achievements[inDefId][1] == 1;
		if (completed)
		{
			Achievements[inDefId][1] = 2;
			Store();
		}
		Reply("qc", FROM_SERVER, inDefId, completed ? "1" : "0");
	}
}
