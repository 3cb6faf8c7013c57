/*
 * Mini game balance values stored one per chart row, each row carrying an int and a float. The
 * chart's static getters look up a row by def ID and return one of the two.
 */
using UnityEngine;

/*********
 * Data for the mini games balance
 *********/
[System.Serializable]
public class MiniGameBalanceDef : BaseDef
{
    #region Member fields

    public int Int;
    public float Float;

    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        Float         = LoadFloat("Float");
        Int         = LoadInt("Int");
    }

    #endregion
}


public class MiniGameBalanceChartData : ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>
{
    #region Public methods
    /// <summary>
    /// When no def has this ID it returns defaultValueIfDefNotFound (0 unless given) instead of
    /// failing, and the float getter below works the same way.
    /// </summary>
    public static int GetIntWithDefID(string defID, int defaultValueIfDefNotFound = 0)
    {
        MiniGameBalanceDef def = GetDefWithDefID(defID);
        if (def == null)
        {
            return defaultValueIfDefNotFound;
        }
        return def.Int;
    }

    public static float GetFloatWithDefID(string defID, float defaultValueIfDefNotFound = 0f)
    {
        MiniGameBalanceDef def = GetDefWithDefID(defID);
        if (def == null)
        {
            return defaultValueIfDefNotFound;
        }
        return def.Float;
    }

    #endregion
}
