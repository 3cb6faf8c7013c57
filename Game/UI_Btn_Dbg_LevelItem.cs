using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Dbg_LevelItem : ManagedBehaviour
{
	private string levelDefID;

	public UILabel label;

	/// <summary>
	/// Debug only: teleports straight to the level set in Setup.
	/// </summary>
	public void BtnClicked()
	{
		RoomManager.instance.TeleportToLevel(levelDefID, false, true);
	}

	public void Setup(string inLevelDefID)
	{
		levelDefID = inLevelDefID;
		LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(levelDefID);
		// Assumes the def exists; an unknown ID makes levelDef null here.
		label.text = levelDef.defName;
	}
}
