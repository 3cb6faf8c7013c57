using System;

/// <summary>
/// URLDef is a chart data definition to store all web urls
/// </summary>
[Serializable]
public class URLDef : BaseDef
{
    // Store the URL for the following Server tiers
    /// <summary>
    /// Store URL for dev server usage
    /// </summary>
    public string dev;
    /// <summary>
    /// Store URL for stage server usage
    /// </summary>
    public string stage;
    /// <summary>
    /// Store URL for production server usage
    /// </summary>
    public string prod;

    /// <summary>
    /// Load the urls for every server tier
    /// </summary>
    public override void LoadEntry()
    {
        base.LoadEntry();
        // "Missing" is passed as the default for each tier column, so an unset tier is told apart
        // from an empty cell.
        dev = LoadString("Dev", "Missing");
        stage = LoadString("Stage", "Missing");
        prod = LoadString("Prod", "Missing");
    }
}

public class URLChartData : ChartDataObject<URLDef, URLChartData>
{
    /// <summary>
    /// Given the current server tier, return the url defiend given the unique def id
    /// </summary>
    public static string GetUrlForCurrTierWithDefID(string inDefID)
    {
        string url = string.Empty;
        URLDef tempDef = GetDefWithDefID(inDefID, suppressError: true);
        if (tempDef != null)
        {
            // Only PROD and STAGE are matched; every other tier value reads the dev URL.
            switch (CoreManagerBase<CoreGlobalSettingsManager>.coreInstance.serverTier)
            {
                case ServerTier.PROD:
                    url = tempDef.prod;
                    break;
                case ServerTier.STAGE:
                    url = tempDef.stage;
                    break;
                default:
                    url = tempDef.dev;
                    break;
            }
        }
        // An ID with no def returns string.Empty, not the "Missing" default stored per tier.
        return ServerSettings.Local(url);
    }
}
