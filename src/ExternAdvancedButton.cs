/*
 * Sets the maxTime of the sibling AdvancedButton from the SFX volume preference, and recomputes it
 * whenever that preference changes while the component is enabled. checkExternButton is invoked on
 * each enable so that listeners can set isExternButton before the value is applied.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class ExternAdvancedButton : MonoBehaviour
{
    private AdvancedButton btn;

    [Range(0, 100)]
    public int percentSound = 100;

    public bool isExternButton = true;
    public ScriptFieldPlayerPreferenceFloat prefVolumeSFX;

    public UnityEvent checkExternButton;

    void Start()
    {
        btn = GetComponent<AdvancedButton>();
        // Start runs after the first OnEnable, so btn is still null during that first callback;
        // this call applies the current volume once btn is set.
        volChange(prefVolumeSFX.f.val);
    }

    void OnEnable()
    {
        prefVolumeSFX.f.onchange += volChange;
        checkExternButton.Invoke();
    }

    void OnDisable()
    {
        if (prefVolumeSFX.f != null)
            prefVolumeSFX.f.onchange -= volChange;
    }

    void OnDestroy()
    {
        if (prefVolumeSFX.f != null)
            prefVolumeSFX.f.onchange -= volChange;
    }

    public void volChange(float vol)
    {
        if (btn != null)
        {
            // Muted sound, or a button flagged as not external, uses the fixed 0.3-second value.
            if (vol == 0 || !isExternButton)
            {
                btn.maxTime = 0.3f;
            }
            else
            {
                // Scales the click sound length by the percentage; for example, 50 percent of a
                // SoundLength of 0.8 gives 0.4.
                btn.maxTime = percentSound * btn.SoundLength / 100;
            }
        }
    }
}
