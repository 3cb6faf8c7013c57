/*
 * Chart data for the mini games, where each def carries localization IDs, the level it plays in,
 * player limits, reward settings, an image reference, fact IDs and a raw JSON string read from the
 * chart. The chart adds PVPList, a lazily built subset of those defs taken from a list def and
 * kept only when their level def exists.
 */
using UnityEngine;
using System.Collections.Generic;

/*********
 * Data for the available minigames
 *********/
[System.Serializable]
public class MiniGameDef : BaseDef
{
    #region Member fields

    [Header("Localization")]
    public string localizedNameID;
    public string localizedHintID;
    public string localizedHowToPlayID;

    [Header("Level Ref")]
    public string levelRef;

    [Header("Variables")]
    public string gameCountVar;
    public int minPlayers;
    public int maxPlayers;

    public string imageRef;

    public int maxGemsEarnedAtOnce;
    public CurrencyType currencyAwarded;

    [Header("Game Data")]
    public string gameDataJson;     // JSON data for the minigame

    [Header("Facts")]
    public List<string> factsIDs            = new List<string>();

    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        localizedNameID         = LoadString("LocalizedName");
        localizedHintID         = LoadString("LocalizedHintRef");
        localizedHowToPlayID    = LoadString("LocalizedHowToPlayRef");

        levelRef                = LoadString("LevelRef");

        factsIDs                = LoadStringList("FactRef");
        
        gameCountVar            = LoadString("GameCountVar");
        minPlayers              = LoadInt("MinPlayers");
        maxPlayers              = LoadInt("MaxPlayers");

        maxGemsEarnedAtOnce     = LoadInt("MaxGemsEarnedAtOnce");
        // The chart stores the currency as an int that is cast straight to CurrencyType, so its
        // value must match the enum's numbering.
        currencyAwarded         = (CurrencyType)LoadInt("CurrencyAwarded");

        imageRef                = LoadString("ImageRef");

        gameDataJson            = LoadString("GameDataJson");
    }

    #endregion
}


public class MiniGameChartData : ChartDataObject<MiniGameDef, MiniGameChartData>
{
    #region Member fields

    /// <summary>
    /// This field is not serialized, so the cache starts null after load and PVPList rebuilds it on
    /// first access.
    /// </summary>
    [System.NonSerialized]
    private List<MiniGameDef>   _pvpList;

    #endregion

    #region Public methods

    /// <summary>
    /// Built once from list def "22007". Each ref is resolved to a mini game and kept, in list
    /// order, only if its levelRef resolves to a level def. Nothing here clears the cache once it
    /// is built, so later chart changes do not show up.
    /// </summary>
    public List<MiniGameDef> PVPList
    {
        get
        {
            if (_pvpList == null)
            {
                _pvpList = new List<MiniGameDef>();
                ListDef list = ListChartData.GetDefWithDefID("22007");
                if (list != null)
                {
                    for (int i = 0; i < list.refs.Count; ++i)
                    {
                        MiniGameDef miniGame = GetDefWithDefID(list.refs[i]);
                        if (miniGame != null)
                        {
                            LevelDef level = LevelChartData.GetDefWithDefID(miniGame.levelRef);
                            if (level != null)
                            {
                                _pvpList.Add(miniGame);
                            }
                        }
                    }
                }
            }
            return _pvpList;
        }
    }

    #endregion
}
