/*
 * Plays its sound on a click, then runs onClick once the sound has played or maxTime has passed,
 * whichever comes first. Clicks are dropped while the UI panels slide in, or while the button is
 * inactive or not interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

// Bouton qui joue son son puis lance son onClick quand le son a (presque) fini
public class AdvancedButton : Button
{
    public RefAudioClip clipSound;
    public UI ui;
    public float maxTime = 0.3f;

    public float SoundLength
    {
        get
        {
            AudioClipConfig a = SoundEventManager.I.findcfg(clipSound);
            return a == null ? 0f : a.length;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (ui != null && ui.inAnim)
        {
            return;
        }
        if (!IsActive() || !IsInteractable())
        {
            return;
        }

        SoundEventManager.I.Play(clipSound);

        // A 0.8 s sound with maxTime 0.3 waits 0.3 s. A sound with no config counts as 0 s, so
        // onClick runs at once.
        float delay = Mathf.Min(SoundLength, maxTime);
        if (delay > 0f)
        {
            StartCoroutine(delayClick(delay));
        }
        else
        {
            onClick.Invoke();
        }
    }

    IEnumerator delayClick(float delay)
    {
        yield return new WaitForSeconds(delay);
        onClick.Invoke();
    }
}
