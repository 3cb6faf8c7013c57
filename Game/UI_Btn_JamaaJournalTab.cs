/*
 * One tab in the Jamaa journal window. Setup stores its URLs, movie flag, name and tint, refreshes
 * its new badge and starts SetupCoroutine on the GCR runner. That coroutine shows the title group
 * and today's date for the first tab, or loads the icon from buttonURL for any other tab.
 * Selection is owned by the window's selectedTab; MUpdate notices changes and shifts depthOrder
 * widgets by 10. Clicks are ignored while the window is loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_JamaaJournalTab : ManagedBehaviour
{
    public GameObject groupLoading;
    public UITexture textureIcon;
    public UITexture textureBG;
    public UILabel labelDate;
    public GameObject groupTitleTab;
    public UIWidget[] depthOrder;

    public GameObject groupNew;

    public string buttonURL { get; private set; }
    public string pageURL { get; private set; }
    public bool isMovie { get; private set; }
    public string movieURL { get; private set; }
    public string tabName { get; private set; }
    public bool isNew { get; private set; }

    /// <summary>
    /// False when no window instance exists.
    /// </summary>
    private bool _isSelected
    {
        get
        {
            if (UI_Window_JamaaJournal.instance == null)
                return false;

            return (UI_Window_JamaaJournal.instance.selectedTab == this);
        }
    }

    private int _index;
    /// <summary>
    /// Last selection state seen, so the depth shift happens once per change; each +10 is later
    /// matched by -10.
    /// </summary>
    private bool _wasSelected;

    public void Setup(string inTabName, int inIndex, string inButtonURL, string inPageURL, Color InColor, bool inIsMovie, string inMovieURL)
    {
        _index = inIndex;

        textureBG.color = InColor;
        buttonURL = inButtonURL;
        pageURL = inPageURL;
        isMovie = inIsMovie;
        movieURL = inMovieURL;
        tabName = inTabName;
        UpdateNewStatus();

        GCR.instance.StartCoroutine(SetupCoroutine());
    }

    /// <summary>
    /// Shows the badge only when the window marks this tab new, then colors the label with the tab
    /// tint.
    /// </summary>
    public void UpdateNewStatus()
    {
        isNew = UI_Window_JamaaJournal.instance.GetTabNew(this);

        SharedUtils.SetActiveUI(groupNew, isNew);
        if (!isNew)
            return;

        UILabel label = groupNew.GetComponentInChildren<UILabel>();
        if (label == null)
            return;

        UISprite bg = groupNew.GetComponentInChildren<UISprite>();
        if (bg == null)
            return;
        label.color = textureBG.color;
        // The badge background is the tab tint minus the SetColor(50, 50, 50, 0) offset.
        bg.color = textureBG.color - SharedUtils.SetColor(50, 50, 50, 0);

        UITweener newTweener = groupNew.GetComponentInChildren<UITweener>();
        if (newTweener == null)
            return;
        // Reseeds the global Random from the current millisecond, then picks a tween duration
        // between 0.3 and 0.5.
        UnityEngine.Random.InitState(System.DateTime.Now.Millisecond);
        newTweener.duration = UnityEngine.Random.Range(0.3f, 0.5f);     

    }
    private IEnumerator SetupCoroutine()
    {
        Loading(true);

        UpdateNewStatus();

        labelDate.text = string.Empty;
        SharedUtils.SetActiveUI(groupTitleTab, _index == 0);

        if (_index == 0)        
        {
            // "d" formats the date with the current thread culture's short date pattern.
            var ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            labelDate.text = DateUtils.Now.ToString("d", ci);
        }
        else
        {
            // Waits for the icon download to finish before hiding the loading group.
            yield return GCR.instance.StartCoroutine(SharedUtils.LoadURLTexture(buttonURL, textureIcon));
        }

        Loading(false);
    }

    public override void  MUpdate()
    {
 	    base.MUpdate();

        if (_wasSelected != _isSelected)
        {
            for (int i = 0; i < depthOrder.Length; i++)
            {
                if (_isSelected)
                    depthOrder[i].depth += 10;
                else
                    depthOrder[i].depth -= 10;
            }

            _wasSelected = _isSelected;
        }
    }


    public void BtnClicked()
    {
        if (!UI_Window_JamaaJournal.instance.isLoading)
        {
            UI_Window_JamaaJournal.instance.SetSelectedTab(this);
        }
    }

    public void ClearTexture()
    {
        textureIcon.mainTexture = null;
    }

    private void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
