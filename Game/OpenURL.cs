/*
 * When clicked, opens the current tier's URL for the set id, with the current language added as a
 * lang query parameter.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class OpenURL : ManagedBehaviour
{
    [RootSelector("URL", "URLChartData", false, true)]
    public string urlDefID;

    public void OnClick()
    {
        string newURL = URLChartData.GetUrlForCurrTierWithDefID(urlDefID);
        string LANG_PARAM = "?lang=";
        string currLang = LocalizationChartData.GetCurrentLanguageAbbreviation();
        string paramLang = LANG_PARAM + currLang;
        string ruLanAbrv = LocalizationChartData.GetLanguageAbbreviation(SystemLanguage.Russian);

        // For example, when the language is Russian, the English abbreviation is sent instead.
        if (currLang == ruLanAbrv)
        {
            paramLang = LANG_PARAM + LocalizationChartData.GetLanguageAbbreviation(SystemLanguage.English);
        }
        
        newURL += paramLang;

        Application.OpenURL(newURL);
    }
}
