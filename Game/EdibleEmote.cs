/// <summary>
/// Tapping this object makes the local avatar perform one chart-defined action.
/// </summary>
public class EdibleEmote : ManagedBehaviour
{
	public void TouchTap(Touchable inTouchable)
	{
		Avatar_Local.instance.Action(ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID("38750", true), null, null);
	}
}
