/*
 * On touch start, plays the optional UI sound and then selects the assigned pack allegiance.
 */
using UnityEngine;

public class Touchable_PackAllegiance : ManagedBehaviour
{
    public CoreAudioSource sfx    = null;
    public PackAlpha       packAllegiance;

    public void TouchStart(Touchable inTouchable)
    {
        // play sfx
        if(sfx != null) {
            CoreAudioManager.PlayUISound(sfx);
        }

        PackUtils.SelectPackAllegiance(packAllegiance);
    }
}
