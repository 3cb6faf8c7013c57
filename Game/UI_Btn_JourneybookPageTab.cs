/*
 * Tab button for one journeybook region page: shows the page's region icon and asks the window to
 * go to that page when clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_JourneybookPageTab : ManagedBehaviour
{
    public UITexture icon;
    public UIButton button;
    public GameObject unselected;

    private UI_Window_Journeybook jbWindow;
    private UI_JourneybookPage jbPage;

    public void Setup(UI_Window_Journeybook window, UI_JourneybookRegionPage page)
    {
        jbWindow = window;

        icon.mainTexture = page.regionIcon;

        jbPage = page;
        // The unselected overlay follows the page's own shown and hidden events, so it updates
        // however the page is reached.
        jbPage.OnPageShown += PageShown;
        jbPage.OnPageHidden += PageHidden;
    }

    public void BtnClicked_GoToPage()
    {
        jbWindow.GoToPage(jbPage);
    }

    private void PageHidden()
    {
        unselected.SetActive(true);
    }

    private void PageShown()
    {
        unselected.SetActive(false);
    }
}
