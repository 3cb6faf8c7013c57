/*
 * Abstract bundled def that adds a localized name ID, read from the LocalizedName column after the
 * base entry fields load.
 */
using UnityEngine;

[System.Serializable]
public abstract class LocalizedNameBundledDef : BundledDef
{
    #region Member fields

    [Header("Localization")]
    public string localizedNameID;

    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        localizedNameID     = LoadString("LocalizedName");
    }

    #endregion
}
