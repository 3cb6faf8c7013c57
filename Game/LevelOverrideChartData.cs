/// <summary>
/// Chart of override rows that LevelDef resolves from its levelOverrideRefs.
/// </summary>
public class LevelOverrideChartData : ChartDataObject<LevelOverrideDef, LevelOverrideChartData>
{
}
