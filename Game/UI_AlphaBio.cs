/*
 * Clickable that opens the alpha bio window, with the facts def for relicID when that is
 * non-empty, otherwise with the alpha field.
 */
using FENSANOR.NGUI;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AlphaBio : UI_InteractiveButton
{
    public PackAlpha alpha;

	[RootSelector("Relic", "FactsChartData", false, false)]
	public string relicID;
    
	public override void BtnClicked()
	{
		if (!string.IsNullOrEmpty(relicID))
        {
            FactsDef def = FactsChartData.GetDefWithDefID(relicID, true);
            UI_Window_AlphaBio.OpenWindow(def);
        }
        else
        {
            UI_Window_AlphaBio.OpenWindow(alpha);
        }
	}

}
