/*
 * Stamp choice button: plays its sound and sends defId to the mail compose stamp handler.
 */
using UnityEngine;

public class UI_Btn_JagStamp : UI_Btn_JagOption
{
    public CoreAudioSource jagStampSound;

    public void BtnClicked_JagStamp()
    {
        CoreAudioManager.PlayUISound(jagStampSound);

        UI_Window_Mail_Compose.instance.BtnClicked_JagStamp(defId);
    }
}
