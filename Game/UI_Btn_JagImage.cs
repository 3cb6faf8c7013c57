/*
 * Image choice button that plays its select and wiggle sounds, then passes defId to the mail
 * compose window.
 */
using UnityEngine;

public class UI_Btn_JagImage : UI_Btn_JagOption
{
    public CoreAudioSource jagPicSelect;
    public CoreAudioSource jagPicWiggle;

    public void BtnClicked_JagImage()
    {
        CoreAudioManager.PlayUISound(jagPicSelect);
        CoreAudioManager.PlayUISound(jagPicWiggle);

        UI_Window_Mail_Compose.instance.BtnClicked_JagImage(defId);
    }
}
