// Stand-in for the PreciseLocale device-locale plug-in, not the plug-in itself. It answers from
// this machine's current culture and region as .NET reports them.
using System.Globalization;

public static class PreciseLocale
{
    private static RegionInfo Region()
    {
        // A machine whose culture is the invariant one has no region set ("IV"); the plug-in's
        // own fallback region, the United States, is used then.
        try
        {
            var r = RegionInfo.CurrentRegion;
            if (r.TwoLetterISORegionName != "IV") return r;
        }
        catch (System.ArgumentException) { }
        return new RegionInfo("US");
    }

    /// <summary>Two-letter ISO region code of this machine, e.g. "US".</summary>
    public static string GetRegion()
    {
        return Region().TwoLetterISORegionName;
    }

    /// <summary>ISO 4217 currency code of this machine's region, e.g. "USD".</summary>
    public static string GetCurrencyCode()
    {
        return Region().ISOCurrencySymbol;
    }
}
