/*
 * A row in an audio tuning tool that edits the volume of one AudioDef or, when that is null, one
 * AudioMusicDef. Slider and text edits write the volume to the definition and set
 * runtimeModifiedByTool. Both then refresh the label and slider from the stored value. Play and
 * Stop start or stop that definition through AudioManager.
 */
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_SoundSlider : ManagedBehaviour
{
    /// <summary>
    /// Assigned from code before MStart. When audioDef is null, every method uses audioMusicDef, so
    /// at least one of the two must be set.
    /// </summary>
    [System.NonSerialized]
    public AudioDef audioDef;
    [System.NonSerialized]
    public AudioMusicDef audioMusicDef;

    public UILabel labelSliderName;
    public UILabel labelSliderValue;
    public UISlider slider;
    public UIInput input;

    public override void MStart()
    {
        base.MStart();

        Setup ();
    }

    public void Setup()
    {
        if (audioDef != null)
        {
            labelSliderName.text = audioDef.defName;
        }
        else
        {
            labelSliderName.text = audioMusicDef.defName;
        }

        UpdateSliderAndValue();
    }

    void UpdateSliderAndValue ()
    {
        if (audioDef != null)
        {
            labelSliderValue.text = audioDef.volume.ToString();
            slider.value = audioDef.volume;
        }
        else
        {
            labelSliderValue.text = audioMusicDef.volume.ToString();
            slider.value = audioMusicDef.volume;
        }
    }

    public void OnSliderChangedValue()
    {
        if (audioDef != null)
        {
            audioDef.volume = slider.value;
            audioDef.runtimeModifiedByTool = true;
        }
        else
        {
            audioMusicDef.volume = slider.value;
            audioMusicDef.runtimeModifiedByTool = true;
        }

        // The label and slider are re-read from the definition, so they always show the stored
        // volume.
        UpdateSliderAndValue();
    }

    public void OnValueLabelChangedValue()
    {
        if (audioDef != null)
        {
            // float.TryParse sets its out value to 0 on failure, so non-numeric text such as "abc"
            // stores a volume of 0 rather than the slider value.
            float f = slider.value;
            float.TryParse(labelSliderValue.text, out f);
            audioDef.volume = f;
            audioDef.runtimeModifiedByTool = true;
        }
        else
        {
            float f = slider.value;
            float.TryParse(labelSliderValue.text, out f);
            audioMusicDef.volume = f;
            audioMusicDef.runtimeModifiedByTool = true;
        }

        UpdateSliderAndValue();
    }

    public void BtnClicked_Play()
    {
        if (audioDef != null)
        {
            // Plays the sound at the world point at the centre of the player camera's view.
            var viewCenter = PlayerCamera.instance.cachedCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0.0f));
            AudioManager.instance.PlaySound(audioDef.defID, viewCenter, null, 0.0f, true, null, null, true);
        }
        else
        {
            AudioManager.instance.PlayMusic(audioMusicDef.defID);
        }
    }

    public void BtnClicked_Stop()
    {
        if (audioDef != null)
        {
            // Stops every active instance of this definition, not just one started from this row.
            List<RuntimeAudioObject> runtimeAudios = AudioManager.instance.GetActiveAudioObjectsWithDefID(audioDef.defID);
            for (int i = 0; i < runtimeAudios.Count; ++i)
            {
                runtimeAudios[i].Stop(false);
            }
        }
        else
        {
            List<RuntimeMusicObject> runtimeAudios = AudioManager.instance.GetActiveMusicObjectsWithDefID(audioMusicDef.defID);

            for (int i = 0; i < runtimeAudios.Count; ++i)
            {
                runtimeAudios[i].Stop(true);
            }
        }
    }

}
