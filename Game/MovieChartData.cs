/*
 * Chart data for movies, where each def holds a URL, a localized name, an icon bundle ID, an OS
 * restriction and two add/remove date windows, one for iOS and one general. IsAvailable combines
 * these to decide whether the movie should be offered right now on the running platform.
 */
using UnityEngine;


[System.Serializable]
public class MovieDef : BaseDef
{
    #region Member fields

    public string url;
    public string localizedNameID;
    public string iconBundleID;
    
    protected long _dateAdd;
    protected long _dateRemove;
    public long _dateAddiOS;
    public long _dateRemoveiOS;
    
    public SpecificOS specificOS;

    #endregion

    #region Getters / Setters
    public long DateAdd
    {
        get
        {
            return _dateAdd;
        }
    }
    public long DateRemove
    {
        get
        {
            return _dateRemove;
        }
    }

    public long DateAddiOS
    {
        get
        {
            return _dateAddiOS;
        }
    }
    public long DateRemoveiOS
    {
        get
        {
            return _dateRemoveiOS;
        }
    }

    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        url             = LoadString("URL");
        localizedNameID = LoadString("LocalizedName");
        iconBundleID    = LoadString("IconBundleID");

        _dateAddiOS     = LoadDate("DateAddIOS");
        _dateRemoveiOS  = LoadDate("DateRemoveIOS");
        // A positive remove date is pushed one day later (864000000000 ticks is 24 hours), so the
        // removal lands a full day after the charted date. A value of zero or below means the date
        // is unset and is left alone.
        if (_dateRemoveiOS > 0)
        {
            _dateRemoveiOS += 864000000000L;
        }
        
        _dateAdd    = LoadDate("DateAdd");
        _dateRemove = LoadDate("DateRemove");
        if (_dateRemove > 0)
        {
            _dateRemove += 864000000000L;
        }

        specificOS  = (SpecificOS)LoadInt("SpecificOS");
    }

    public bool IsAvailable
    {
        get
        {
            // In the Unity editor every movie is available, and the OS and date checks are
            // skipped.
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return true;
            }

            if (Application.platform != RuntimePlatform.Android && specificOS == SpecificOS.Android)
            {
                return false;
            }
            if (Application.platform != RuntimePlatform.IPhonePlayer && specificOS == SpecificOS.iOS)
            {
                return false;
            }


            long dateNow = DateUtils.Now.Ticks;

            // On iOS, if either iOS date is set, the iOS window decides and the general dates are
            // ignored, and an unset bound leaves that side of the window open. For example, with
            // only _dateRemoveiOS set, the movie shows until that moment.
            if (Application.platform == RuntimePlatform.IPhonePlayer && (_dateAddiOS > 0 || _dateRemoveiOS > 0))
            {
                if (_dateAddiOS <= 0)
                {
                    return dateNow < _dateRemoveiOS;
                }
                else if (_dateRemoveiOS <= 0)
                {
                    return dateNow >= _dateAddiOS;
                }
                else
                {
                    return dateNow >= _dateAddiOS && dateNow < _dateRemoveiOS;
                }
            }

            // The general window follows the same rules: with no dates the movie is always
            // available, the add date is inclusive and the remove date is exclusive.
            if (_dateAdd <= 0 && _dateRemove <= 0)
            {
                return true;
            }
            else if (_dateAdd <= 0)
            {
                return dateNow < _dateRemove;
            }
            else if (_dateRemove <= 0)
            {
                return dateNow >= _dateAdd;
            }
            else
            {
                return dateNow >= _dateAdd && dateNow < _dateRemove;
            }
        }
    }
    #endregion
}
public class MovieChartData : ChartDataObject<MovieDef, MovieChartData>
{
}
