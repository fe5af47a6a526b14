/*
 * Binds a UI Slider to one or more float preferences. On enable it shows their average, and each
 * slider move writes the same value to all of them. On mouse release after a move, it plays a
 * click and reports a mute or unmute to analytics. The event sent depends on whether the single
 * bound preference is music or SFX, or whether several are bound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SliderPlayerPrefs:MonoBehaviour
{
    public List<ScriptFieldPlayerPreferenceFloat> preferences;
    bool clicked = false;
    float lastValue;
    Slider slider;
    bool isEnabled = true;

    void OnEnable()
    {
        // The flag is true only across the assignment below, so sliderChanged ignores the callback
        // that this assignment raises.
        isEnabled = true;
        if(slider == null)
            slider = GetComponent<Slider>();

        float newValue = 0;
        for(int i = 0; i < preferences.Count;i++)
        {
            newValue += preferences[i].f.val;
        }

        // The slider starts at the average; for example, SFX 1 and music 0.5 show 0.75.
        newValue /= preferences.Count;

        slider.value = newValue;
        lastValue = newValue;
        isEnabled = false;
    }

    public void sliderChanged(float f)
    {
        // Skips one call while the flag is set. Otherwise every bound preference takes f, and
        // clicked marks a release still to be handled.
        if (isEnabled == true)
        {
            isEnabled = false;
            return;
        }

        clicked = true;

        for (int i = 0; i < preferences.Count; i++)
        {
            if(f != preferences[i].f.val)
                preferences[i].f.val = f;
        }
    }

    void Update()
    {
        if(clicked && Input.GetMouseButtonUp(0))
        {
            SoundEventManager.I.Play(Sounds.Instance.sfx_click, 0);

            // A move from 0 to above 0 counts as turning sound on, and a move from above 0 to 0
            // counts as turning it off; other moves send no event.
            if(lastValue == 0 && slider != null && slider.value > 0)
            {
                if(preferences.Count == 1 && preferences[0].f == Prefs.Instance.pref_volumeMusic)
                {
                    CommonAnalytics.TrackSettingsMusicOn();
                }
                else if(preferences.Count == 1 && preferences[0].f == Prefs.Instance.pref_volumeSFX)
                {
                    CommonAnalytics.TrackSettingsSoundOn();
                }
                else if(preferences.Count > 1)
                {
                    CommonAnalytics.TrackPauseSoundOn();
                }

            }
            else if(lastValue > 0 && slider != null && slider.value == 0)
            {
                if(preferences.Count == 1 && preferences[0].f == Prefs.Instance.pref_volumeMusic)
                {
                    CommonAnalytics.TrackSettingsMusicOff();
                }
                else if(preferences.Count == 1 && preferences[0].f == Prefs.Instance.pref_volumeSFX)
                {
                    CommonAnalytics.TrackSettingsSoundOff();
                }
                else if(preferences.Count > 1)
                {
                    CommonAnalytics.TrackPauseSoundOff();
                }
            }

            // The slider value becomes the reference for the next release.
            lastValue = slider.value;

            clicked = false;
        }
    }
}
